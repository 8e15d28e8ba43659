/*
 * Drives one register-based logger through a shared request list. The constructor queues reads,
 * and each read's completion callback decodes its byte buffer into the wr, s, dr and cal
 * structures, which Get and Command then expose. Live readings and settings are read in blocks
 * that alternate, and each callback queues the next block itself; the clock, alarm-flag and
 * calibration reads are created with repeat set. Setters pack a value into a write buffer at the
 * field's byte offset and insert a write request. Their callbacks adjust _WritePending and raise
 * post-write flags that the matching read callbacks later clear, and data_valid is recomputed from
 * per-block validity flags after reads.
 */
using System;
using Lormemex.Models;

namespace RalsaRo
{
    /// <summary>
    /// Each enum pair below describes one register block: the _address_t enum gives the register
    /// address sent with a request, and the _index_t enum gives the byte offset of the same field
    /// inside that block's buffer, so within a block index = 2 × (address − block start).
    /// </summary>
    internal class PrinorixTalrebex6 : GenericModbusDevice
    {
        /// <summary>
        /// Byte offsets into _WRReadData. Each field's size is the gap to the next entry: T_IN
        /// takes 0..23 for six 4-byte floats, T_CJ takes 72..87 for four, R_IN takes 152..159 for
        /// two, and ChannelSetNo ends the 324-byte buffer at 323.
        /// </summary>
        public enum talrebex6_wr_index_t
        {
            iT_IN = 0,
            iT_n_1 = 24,
            iT_MATHS = 48,
            iT_CJ = 72,
            iV_CJ = 88,
            iV_IN = 104,
            iV_IN_CAL = 120,
            iV_IN_COMP = 136,
            iR_IN = 152,
            iR_IN_CAL = 160,
            iT_MAX = 168,
            iT_MIN = 192,
            iT_AVG = 216,
            iQ = 240,
            iT_STD = 264,
            iT_DISP = 288,
            iV_BATT = 312,
            iChannelNo = 316,
            iChannelSetNo = 320
        };

        /// <summary>
        /// Each register is 2 bytes, so a float takes two registers and the index enum below is
        /// twice the offset from 0x0200. For example, aQ at +120 maps to byte index 240.
        /// </summary>
        public enum talrebex6_wr_address_t // Start of Read memory is 0x0200
        {
            /// <summary>
            /// Offsets below count registers, two per float, so six floats span 12 registers and
            /// aT_n_1 sits 12 registers after aT_IN.
            /// </summary>
            aT_IN = 0x0200, // 6 floats
            aT_n_1 = 0x0200 + 12, // 6 floats
            aT_MATHS = 0x0200 + 24, // 6 floats
            aT_CJ = 0x0200 + 36,// 4 floats
            aV_CJ = 0x0200 + 44,// 4 floats
            aV_IN = 0x0200 + 52,// 4 floats
            aV_IN_CAL = 0x0200 + 60,// 4 floats
            aV_IN_COMP = 0x0200 + 68,// 4 floats
            aR_IN = 0x0200 + 76,// 2 floats
            aR_IN_CAL = 0x0200 + 80,// 2 floats
            aT_MAX = 0x0200 + 84,// 6 floats
            aT_MIN = 0x0200 + 96,// 6 floats
            aT_AVG = 0x0200 + 108,// 6 floats
            aQ = 0x0200 + 120,// 6 floats
            aT_STD = 0x0200 + 132,// 6 floats
            aT_DISP = 0x0200 + 144,// 6 floats
            aV_BATT = 0x0200 + 156,// 1 floats
            /// <summary>
            /// aChannelNo and aChannelSetNo each span two registers and are decoded as 32-bit
            /// unsigned values at byte offsets 316 and 320.
            /// </summary>
            aChannelNo = 0x0200 + 158,// unsigned
            aChannelSetNo = 0x0200 + 160// unsigned
        };

        /// <summary>
        /// Byte offsets into _SReadData and _SWriteData, each twice the matching
        /// talrebex6_s_address_t register. The first settings half covers offsets 0..83 and the
        /// second covers 84..275, and the split falls exactly at iChannelType.
        /// </summary>
        public enum talrebex6_s_index_t
        {
            iSamplePeriod = 0,
            iNoOfSamples = 4,
            idaPrimed = 8,
            idaHours = 10,
            idaMins = 12,
            idaSecs = 14,
            idaDay = 16,
            idaMonth = 18,
            idaYear = 20,
            iAlarmLog = 22,
            /// <summary>
            /// DisplayTemp, DisplayInterval, ChannelType, ChannelMaths and both alarm status arrays
            /// hold six 16-bit values (12 bytes) each; ColdJunction reserves eight bytes and only
            /// four values are decoded from it.
            /// </summary>
            iDisplayTemp = 24,
            iDisplayInterval = 36,
            iColdJunction = 48,
            iGraphData1 = 56,
            iGraphData2 = 58,
            /// <summary>
            /// GraphInterval is decoded as a 32-bit value, which is why it spans 60..63 and
            /// PowerSavingEnable starts at 64.
            /// </summary>
            iGraphInterval = 60,
            iPowerSavingEnable = 64,
            iMaxTimeSinceTouch = 66,
            iDegC = 68,
            iLanguageSetting = 70,
            iHours = 72,
            iMins = 74,
            iSecs = 76,
            iDay = 78,
            iMonth = 80,
            iYear = 82,
            iChannelType = 84,
            iChannelMaths = 96,
            /// <summary>
            /// Setpoints, hystereses, user gains and user offsets are six 4-byte floats, 24 bytes
            /// each, so iSetpoint2 = 108 + 24 = 132.
            /// </summary>
            iSetpoint1 = 108,
            iSetpoint2 = 132,
            iHysteresis1 = 156,
            iHysteresis2 = 180,
            iAlarmStatus1 = 204,
            iAlarmStatus2 = 216,
            iUserGain = 228,
            iUserOffset = 252
        };
        /// <summary>
        /// Register addresses start at 0. The matching talrebex6_s_index_t byte offsets are twice
        /// these values; for example, aUserGain 114 maps to iUserGain 228.
        /// </summary>
        public enum talrebex6_s_address_t // Start of Read memory is 0x0000
        {
            /// <summary>
            /// The 32-bit fields here take two registers each, which is why adaPrimed starts at 4;
            /// from adaPrimed up to the per-channel arrays, each field is one 16-bit register.
            /// </summary>
            aSamplePeriod = 0, // unsigned 32 bit
            aNoOfSamples = 2, // unsigned 32 bit
            adaPrimed = 4, // unsigned 16 bit
            adaHours = 5,
            adaMins = 6,
            adaSecs = 7,
            adaDay = 8,
            adaMonth = 9,
            adaYear = 10,
            aAlarmLog = 11,
            aDisplayTemp = 12,
            aDisplayInterval = 18,
            aColdJunction = 24,
            aGraphData1 = 28,
            aGraphData2 = 29,
            aGraphInterval = 30,
            aPowerSavingEnable = 32,
            aMaxTimeSinceTouch = 33,
            aDegC = 34,
            aLanguageSetting = 35,
            aHours = 36,
            aMins = 37,
            aSecs = 38,
            aDay = 39,
            aMonth = 40,
            aYear = 41,
            aChannelType = 42,
            aChannelMaths = 48,
            aSetpoint1 = 54,
            aSetpoint2 = 66,
            aHysteresis1 = 78,
            aHysteresis2 = 90,
            aAlarmStatus1 = 102,
            aAlarmStatus2 = 108,
            aUserGain = 114,// 24 float bytes 228 to 251
            aUserOffset = 126 // 24 float bytes 252 to 275
        };

        /// <summary>
        /// Byte offsets into _DRReadData; the alarm-2 flags start after six 2-byte alarm-1 flags,
        /// hence 6 * 2 = 12.
        /// </summary>
        public enum talrebex6_dr_index_t
        {
            iAlarm1Triggered = 0,
            iAlarm2Triggered = 6 * 2
        };

        /// <summary>
        /// Alarm-2 flags begin six registers after alarm-1, the register counterpart of the 12-byte
        /// offset above.
        /// </summary>
        public enum talrebex6_dr_address_t // Start of Read memory is 0x105C
        {
            aAlarm1Triggered = 0x105C + 0,
            aAlarm2Triggered = 0x105C + 6
        };
        /// <summary>
        /// Byte offsets into _CalReadData and _CalWriteData: four leading floats at 0, 4, 8 and 12,
        /// then four six-float arrays of 24 bytes each starting at 16, 40, 64 and 88, then the
        /// 32-bit serial number at 112..115.
        /// </summary>
        public enum talrebex6_cal_index_t
        {
            ittGainx = 4 * 0,
            ittOffsetx = 4 * 1,
            ittGainy = 4 * 2,
            ittOffsety = 4 * 3,
            iGain = 16,
            iOffset = 40,
            iGain32 = 64,
            iOffset32 = 88,
            iSerialNo = 112
        };

        /// <summary>
        /// Each address is 0x90 plus half the matching byte offset; for example aGain32 at +32
        /// pairs with iGain32 at 64, and aSerialNo at +56 pairs with iSerialNo at 112.
        /// </summary>
        public enum talrebex6_cal_address_t // Start of Read memory is 0x0090
        {
            attGainx = 0x90 + 0,
            attOffsetx = 0x90 + 2,
            attGainy = 0x90 + 4,
            attOffsety = 0x90 + 6,
            aGain = 0x90 + 8,
            aOffset = 0x90 + 20,
            aGain32 = 0x90 + 32,
            aOffset32 = 0x90 + 44,
            aSerialNo = 0x90 + 56
        };

        /// <summary>
        /// Offset 0 into _UnlockWriteData; the whole two-byte buffer is a single register.
        /// </summary>
        public enum talrebex6_unlock_index_t
        {
            iMode = 0,
        };

        /// <summary>
        /// 0x088 + 2 evaluates to 0x8A, the single register that the constructor's unlock request
        /// writes.
        /// </summary>
        public enum talrebex6_unlock_address_t // Start of Read memory is 0x008A
        {
            aMode = 0x088 + 2
        };
        /// <summary>
        /// Byte offsets into _TimeReadData and _TimeWriteData: six 32-bit integers in the order
        /// seconds, minutes, hours, day, month, year, filling 24 bytes or 12 registers.
        /// </summary>
        public enum talrebex6_time_index_t
        {
            iSeconds = 0,
            iMinutes = 4,
            iHours = 8,
            iDays = 12,
            iMonth = 16,
            iYear = 20,
        };

        /// <summary>
        /// Only the block start is named; the clock read in the constructor and the write in
        /// SynchroniseTime both cover all 12 registers from here.
        /// </summary>
        public enum talrebex6_time_address_t // Start of Read memory is 0x1100
        {
            aSeconds = 0x1100 + 0,
        };
        /// <summary>
        /// Buffer sizes are in bytes; the requests built from them divide by two to get a register
        /// count, so each must stay even.
        /// </summary>
        private const int talrebex6_memory_size = 24;
        private const int talrebex6_time_memory_size = 24;
        /// <summary>
        /// 324 bytes = 162 registers, the sum of the three live-reading blocks of 60, 60 and 42
        /// registers.
        /// </summary>
        private const int talrebex6_wr_memory_size = 162 * 2;
        /// <summary>
        /// 276 bytes = 138 registers, the two settings halves of 42 and 96 registers.
        /// </summary>
        private const int talrebex6_s_memory_size = 138 * 2;
        private const int talrebex6_dr_memory_size = 24;
        private const int talrebex6_unlock_memory_size = 2;
        /// <summary>
        /// 116 bytes = 58 registers, the whole calibration block from 0x90.
        /// </summary>
        private const int talrebex6_cal_memory_size = 58 * 2;
        /// <summary>
        /// Per-input-type limits indexed by the channel type taken from s.ChannelType. Both tables
        /// have 15 entries, matching the 0 to 14 range that Command accepts for SetInputType.
        /// Get("ChannelStatus") tests T_IN against them and GetTemperatureString tests T_DISP.
        /// </summary>
        public static readonly float[] InputMin = { -200, -200, -200, 0, -200, 0, 0, -200, -200, -200, -200, -200, -200, -200, -200 };
        public static readonly float[] InputMax = { 1372, 1200, 400, 1300, 1000, 1768, 1768, 850, 850, 850, 850, 850, 850, 850, 850 };
        /// <summary>
        /// Raw register buffers. Read callbacks decode from the *Read buffers, and setters stage
        /// bytes in the *Write buffers at the same offsets the read side uses, so a field keeps one
        /// byte offset in both directions.
        /// </summary>
        protected byte[] _ReadData;
        protected byte[] _WriteData;
        protected byte[] _TimeReadData;
        protected byte[] _TimeWriteData;
        protected byte[] _WRReadData;
        protected byte[] _SReadData;
        protected byte[] _SWriteData;
        protected byte[] _DRReadData;
        protected byte[] _UnlockWriteData;
        protected byte[] _CalReadData;
        protected byte[] _CalWriteData;
        /// <summary>
        /// Logger clock as decoded by ProcessTime; it holds the default DateTime when the stored
        /// fields are out of range or after ten failed reads.
        /// </summary>
        public DateTime loggertime;
        /// <summary>
        /// Decoded copies of the live readings, settings, alarm flags and calibration. The read
        /// callbacks replace them block by block, so between blocks they can mix values from
        /// different read cycles.
        /// </summary>
        public talrebex6_wr_t wr;
        public talrebex6_s_t s;
        public talrebex6_dr_t dr;
        public talrebex6_cal_t cal;
        /// <summary>
        /// One flag per read block. The live-reading and settings flags become true on a successful
        /// decode and false after ten failures; data_valid is the AND of these five flags and
        /// dr_valid, while cal_valid is kept apart and does not feed data_valid.
        /// </summary>
        bool wr1_valid;
        bool wr2_valid;
        bool wr3_valid;
        bool s1_valid;
        bool s2_valid;
        bool dr_valid;
        bool cal_valid;

        /// <summary>
        /// Count of queued writes whose callbacks have not finished; each setter increments it, and
        /// each write callback decrements it on success or after five failures.
        /// </summary>
        protected int _WritePending;
        /// <summary>
        /// Post-write flags: raised when a write completes, or by Refresh, and lowered by the
        /// corresponding read callback after a successful read, so WritePending stays true until
        /// the device has been read back.
        /// </summary>
        protected bool _PostWritePending;
        protected bool _TimePostWritePending;
        protected bool _SettingsPostWritePending;
        /// <summary>
        /// Marks that one settings half has been decoded since the last settings write;
        /// ProcessSettings uses it to require two halves before confirming.
        /// </summary>
        protected bool _SettingsPostWriteHalfRead;
        protected bool _ModePostWritePending;
        protected bool _CalPostWritePending;
        /// <summary>
        /// Latched by a write callback after five failures; WriteError returns it once and clears
        /// it.
        /// </summary>
        protected bool _WriteError;

        /// <summary>
        /// wr_index selects which of the three live-reading blocks (0, 1, 2) is requested and
        /// decoded next, and s_index does the same for the two settings halves. Both start at 0 and
        /// change in the success branches of Process and ProcessSettings, plus the reset in
        /// SetupWRRead.
        /// </summary>
        int wr_index;
        int s_index;

        /// <summary>
        /// Allocates all buffers, then queues the first settings half and the first live-reading
        /// block, followed by repeating reads of the clock and the alarm flags, a one-shot unlock
        /// write and a repeating calibration read. The settings and live-reading requests are
        /// one-shot; their callbacks queue the next block, so those two reads chain themselves
        /// instead of repeating.
        /// </summary>
        public PrinorixTalrebex6(byte SlaveAddress, InterfaceRequestList RequestList)
        {
            id = Lormemex.Models.OEM.Instance.Talrebex6_Name;
            // Stays false until both settings halves, all three live-reading blocks and the alarm
            // flags have decoded successfully.
            data_valid = false;
            wr = new talrebex6_wr_t();
            s = new talrebex6_s_t();
            dr = new talrebex6_dr_t();
            cal = new talrebex6_cal_t();
            _SlaveAddress = SlaveAddress;
            _RequestList = RequestList;
            _ReadData = new byte[talrebex6_memory_size];
            _WriteData = new byte[talrebex6_memory_size];
            _TimeReadData = new byte[talrebex6_time_memory_size];
            _TimeWriteData = new byte[talrebex6_time_memory_size];
            _WRReadData = new byte[talrebex6_wr_memory_size];
            _SReadData = new byte[talrebex6_s_memory_size];
            _SWriteData = new byte[talrebex6_s_memory_size];
            _DRReadData = new byte[talrebex6_dr_memory_size];
            // Fixed two-byte payload written as one register to the unlock address; nothing
            // changes it after construction.
            _UnlockWriteData = new byte[] { 0xD2, 0x04 };
            _CalReadData = new byte[talrebex6_cal_memory_size];
            _CalWriteData = new byte[talrebex6_cal_memory_size];

            // With s_index and wr_index both still 0, these calls queue the first settings half
            // and live-reading block 0.
            SetupSRead();

            SetupWRRead();

            // Clock read: 12 registers from 0x1100 into _TimeReadData, decoded by ProcessTime on
            // each completion.
            InterfaceRequest rt = new InterfaceRequest();
            rt.command = (ushort)InterfaceRequestCommand.ReadMFHolding;
            rt.slave = SlaveAddress;
            rt.address1 = (ushort)talrebex6_time_address_t.aSeconds;
            rt.data1 = _TimeReadData;
            rt.index1 = 0;
            rt.quantity1 = talrebex6_time_memory_size / 2;
            rt.onfinish = ProcessTime;
            rt.repeat = true;
            rt.attempt = 0;
            _RequestList.InsertAtEnd(rt);

            InterfaceRequest rAlarmTriggers = new InterfaceRequest();
            rAlarmTriggers.command = (ushort)InterfaceRequestCommand.ReadMFHolding;
            rAlarmTriggers.slave = SlaveAddress;
            rAlarmTriggers.address1 = (ushort)talrebex6_dr_address_t.aAlarm1Triggered;
            rAlarmTriggers.data1 = _DRReadData;
            rAlarmTriggers.index1 = 0;
            // 12 registers: six alarm-1 flags followed by six alarm-2 flags, filling the
            // 24-byte buffer.
            rAlarmTriggers.quantity1 = talrebex6_dr_memory_size / 2;
            rAlarmTriggers.onfinish = ProcessDR;
            rAlarmTriggers.repeat = true;
            rAlarmTriggers.attempt = 0;
            _RequestList.InsertAtEnd(rAlarmTriggers);

            // The unlock write uses the write-side fields (address2, data2, index2, quantity2)
            // like the setters, and it is placed with InsertNext rather than appended;
            // ProcessUnlock handles its completion.
            InterfaceRequest wu1 = new InterfaceRequest();
            wu1.command = (ushort)InterfaceRequestCommand.WriteSingleRegister;
            wu1.slave = SlaveAddress;
            wu1.address2 = (ushort)talrebex6_unlock_address_t.aMode;
            wu1.data2 = _UnlockWriteData;
            wu1.index2 = 0;
            wu1.quantity2 = 1;
            wu1.onfinish = ProcessUnlock;
            wu1.repeat = false;
            wu1.attempt = 0;
            _RequestList.InsertNext(wu1);


            // Calibration read from 0x90 into _CalReadData, decoded by ProcessCal.
            InterfaceRequest rCal = new InterfaceRequest();
            rCal.command = (ushort)InterfaceRequestCommand.ReadMFHolding;
            rCal.slave = SlaveAddress;
            rCal.address1 = (ushort)talrebex6_cal_address_t.attGainx;
            rCal.data1 = _CalReadData;
            rCal.index1 = 0;
            // 58 registers = 116 bytes, which matches talrebex6_cal_memory_size.
            rCal.quantity1 = talrebex6_cal_memory_size / 2;
            rCal.onfinish = ProcessCal;
            rCal.repeat = true;
            rCal.attempt = 0;
            _RequestList.InsertAtEnd(rCal);


        }

        /// <summary>
        /// Live readings are too large for one read, so they are split into three requests that
        /// cycle through wr_index 0, then 1, then 2. Byte index = 2 * (register address - 0x0200).
        /// Block 0 reads 60 registers (120 bytes) into index 0..119, covering T_IN to V_IN. Block 1
        /// reads 60 registers (120 bytes) into 120..239, covering V_IN_CAL to T_AVG. Block 2 reads
        /// 42 registers (84 bytes) into 240..323, which is exactly talrebex6_wr_memory_size.
        /// </summary>
        void SetupWRRead()
        {
            if (wr_index == 1)
            {
                InterfaceRequest r1 = new InterfaceRequest();
                r1.command = (ushort)InterfaceRequestCommand.ReadMFHolding;
                r1.slave = _SlaveAddress;
                r1.address1 = (ushort)talrebex6_wr_address_t.aV_IN_CAL;
                // All three blocks share _WRReadData, and each fills only its own byte range, so
                // the other blocks' bytes stay as they were last read.
                r1.data1 = _WRReadData;
                r1.index1 = (ushort)talrebex6_wr_index_t.iV_IN_CAL;
                r1.quantity1 = 60;
                r1.onfinish = Process;
                // One-shot request: Process queues the following block after a successful decode.
                r1.repeat = false;
                r1.attempt = 0;
                _RequestList.InsertAtEnd(r1);
            }
            else if (wr_index == 2)
            {
                InterfaceRequest r1 = new InterfaceRequest();
                r1.command = (ushort)InterfaceRequestCommand.ReadMFHolding;
                r1.slave = _SlaveAddress;
                r1.address1 = (ushort)talrebex6_wr_address_t.aQ;
                r1.data1 = _WRReadData;
                r1.index1 = (ushort)talrebex6_wr_index_t.iQ;
                r1.quantity1 = 42;
                r1.onfinish = Process;
                r1.repeat = false;
                r1.attempt = 0;
                _RequestList.InsertAtEnd(r1);
            }
            else
            {
                // Any value other than 1 or 2 is treated as block 0 and reset, so the cycle
                // restarts from T_IN.
                wr_index = 0;
                InterfaceRequest r1 = new InterfaceRequest();
                r1.command = (ushort)InterfaceRequestCommand.ReadMFHolding;
                r1.slave = _SlaveAddress;
                r1.address1 = (ushort)talrebex6_wr_address_t.aT_IN;
                r1.data1 = _WRReadData;
                r1.index1 = (ushort)talrebex6_wr_index_t.iT_IN;
                r1.quantity1 = 60;
                r1.onfinish = Process;
                r1.repeat = false;
                r1.attempt = 0;
                _RequestList.InsertAtEnd(r1);

            }
        }
        /// <summary>
        /// Settings are also read in two one-shot halves that alternate. Half 0 reads 42 registers
        /// into bytes 0..83, from SamplePeriod to Year. Half 1 starts at register 42 and reads 96
        /// registers into bytes 84..275, which fills talrebex6_s_memory_size = 276. For each field,
        /// register address = byte index / 2.
        /// </summary>
        void SetupSRead()
        {
            // s_index 1 selects the second half, starting at register 42 (byte 84); any other
            // value reads the first half from register 0.
            if (s_index == 1)
            {
                InterfaceRequest rs2 = new InterfaceRequest();
                rs2.command = (ushort)InterfaceRequestCommand.ReadMFHolding;
                rs2.slave = _SlaveAddress;
                rs2.address1 = (ushort)talrebex6_s_address_t.aChannelType;
                rs2.data1 = _SReadData;
                rs2.index1 = (ushort)talrebex6_s_index_t.iChannelType;
                rs2.quantity1 = 96;
                rs2.onfinish = ProcessSettings;
                rs2.repeat = false;
                rs2.attempt = 0;
                _RequestList.InsertAtEnd(rs2);
            }
            else
            {
                InterfaceRequest rs1 = new InterfaceRequest();
                rs1.command = (ushort)InterfaceRequestCommand.ReadMFHolding;
                rs1.slave = _SlaveAddress;
                rs1.address1 = (ushort)talrebex6_s_address_t.aSamplePeriod;
                rs1.data1 = _SReadData;
                rs1.index1 = (ushort)talrebex6_s_index_t.iSamplePeriod;
                rs1.quantity1 = 42;
                rs1.onfinish = ProcessSettings;
                rs1.repeat = false;
                rs1.attempt = 0;
                _RequestList.InsertAtEnd(rs1);
            }

        }

        /// <summary>
        /// Finalizer: asks the request list to drop requests for this slave address, then releases
        /// the buffers.
        /// </summary>
        ~PrinorixTalrebex6()
        {
            _RequestList.RemoveSlave(_SlaveAddress);
            _ReadData = null;
            _WriteData = null;
            _TimeReadData = null;
            _TimeWriteData = null;
            _WRReadData = null;
            _SReadData = null;
            _SWriteData = null;
            _DRReadData = null;
        }

        // exposed to clients
        public byte[] GetReadDataAddress()
        {
            // Returns the 24-byte _ReadData array itself, so a caller sees and can change the same
            // bytes.
            return _ReadData;
        }

        /// <summary>
        /// Raises every post-write flag so WritePending reports true until reads lower them:
        /// Process lowers _PostWritePending once all three live blocks are valid, and ProcessTime,
        /// ProcessSettings and ProcessCal lower their own flags after successful reads.
        /// </summary>
        protected void Refresh()
        {
            _PostWritePending = true;
            _TimePostWritePending = true;
            _SettingsPostWritePending = true;
            _ModePostWritePending = true;
            _CalPostWritePending = true;
        }
        /// <summary>
        /// True while any write is still queued or any post-write flag is set, which lasts until
        /// the written values have been read back.
        /// </summary>
        protected bool WritePending()
        {
            return (_WritePending > 0) ||
                _PostWritePending ||
                _TimePostWritePending ||
                _SettingsPostWritePending ||
                _ModePostWritePending ||
                _CalPostWritePending;
        }
        /// <summary>
        /// Read-and-clear: the first call after a failed write returns true, and later calls return
        /// false until another write fails.
        /// </summary>
        protected bool WriteError()
        {
            if (_WriteError == true)
            {
                _WriteError = false;
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Seconds land at byte 0 and the year at byte 20, matching the talrebex6_time_index_t
        /// offsets that ProcessTime reads back.
        /// </summary>
        protected void SynchroniseTime()
        {
            // Each value becomes a 32-bit unsigned integer in BitConverter's host byte order; for
            // example the month 12 is sent as 11, the inverse of the +1 that ProcessTime applies.
            byte[] Years = BitConverter.GetBytes((UInt32)DateTime.Now.Year - 1900);
            byte[] Months = BitConverter.GetBytes((UInt32)DateTime.Now.Month - 1);
            byte[] Days = BitConverter.GetBytes((UInt32)DateTime.Now.Day);
            byte[] Hours = BitConverter.GetBytes((UInt32)DateTime.Now.Hour);
            byte[] Minutes = BitConverter.GetBytes((UInt32)DateTime.Now.Minute);
            byte[] Seconds = BitConverter.GetBytes((UInt32)DateTime.Now.Second);

            // Each field's four bytes are copied into its 4-byte slot; ProcessTime reads the same
            // slots back with BitConverter.ToInt32.
            _TimeWriteData[(int)talrebex6_time_index_t.iYear] = Years[0];
            _TimeWriteData[(int)talrebex6_time_index_t.iYear + 1] = Years[1];
            _TimeWriteData[(int)talrebex6_time_index_t.iYear + 2] = Years[2];
            _TimeWriteData[(int)talrebex6_time_index_t.iYear + 3] = Years[3];

            _TimeWriteData[(int)talrebex6_time_index_t.iMonth] = Months[0];
            _TimeWriteData[(int)talrebex6_time_index_t.iMonth + 1] = Months[1];
            _TimeWriteData[(int)talrebex6_time_index_t.iMonth + 2] = Months[2];
            _TimeWriteData[(int)talrebex6_time_index_t.iMonth + 3] = Months[3];

            _TimeWriteData[(int)talrebex6_time_index_t.iDays] = Days[0];
            _TimeWriteData[(int)talrebex6_time_index_t.iDays + 1] = Days[1];
            _TimeWriteData[(int)talrebex6_time_index_t.iDays + 2] = Days[2];
            _TimeWriteData[(int)talrebex6_time_index_t.iDays + 3] = Days[3];

            _TimeWriteData[(int)talrebex6_time_index_t.iHours] = Hours[0];
            _TimeWriteData[(int)talrebex6_time_index_t.iHours + 1] = Hours[1];
            _TimeWriteData[(int)talrebex6_time_index_t.iHours + 2] = Hours[2];
            _TimeWriteData[(int)talrebex6_time_index_t.iHours + 3] = Hours[3];

            _TimeWriteData[(int)talrebex6_time_index_t.iMinutes] = Minutes[0];
            _TimeWriteData[(int)talrebex6_time_index_t.iMinutes + 1] = Minutes[1];
            _TimeWriteData[(int)talrebex6_time_index_t.iMinutes + 2] = Minutes[2];
            _TimeWriteData[(int)talrebex6_time_index_t.iMinutes + 3] = Minutes[3];

            _TimeWriteData[(int)talrebex6_time_index_t.iSeconds] = Seconds[0];
            _TimeWriteData[(int)talrebex6_time_index_t.iSeconds + 1] = Seconds[1];
            _TimeWriteData[(int)talrebex6_time_index_t.iSeconds + 2] = Seconds[2];
            _TimeWriteData[(int)talrebex6_time_index_t.iSeconds + 3] = Seconds[3];

            // Writes all 12 clock registers in one request; _WritePending rises here,
            // ProcessTimeWrite lowers it, and the next successful ProcessTime read clears
            // _TimePostWritePending.
            InterfaceRequest rt = new InterfaceRequest();
            rt.slave = _SlaveAddress;
            rt.command = (ushort)InterfaceRequestCommand.WriteMultipleRegisters;
            rt.data2 = _TimeWriteData;
            rt.index2 = 0;
            rt.address2 = (ushort)talrebex6_time_address_t.aSeconds;
            rt.quantity2 = talrebex6_time_memory_size / 2;
            rt.repeat = false;
            rt.attempt = 0;
            rt.onfinish = ProcessTimeWrite;
            _WritePending++;
            // The setters queue writes with InsertNext, while the polling reads are appended with
            // InsertAtEnd.
            _RequestList.InsertNext(rt);
        }
        /// <summary>
        /// Stages the 16-bit type in _SWriteData at the channel's ChannelType slot and writes that
        /// single register. For channel 3 the byte index is 84 + 3 × 2 = 90 and the register is 42
        /// + 3 = 45. Range checks are done in Command, not here.
        /// </summary>
        protected void SetInputType(int channel, int inputtype)
        {
            // The value is truncated to 16 bits; Command limits it to 0..14 before calling.
            byte[] iInputType = BitConverter.GetBytes((UInt16)inputtype);

            int iIndex = (int)talrebex6_s_index_t.iChannelType + (channel * 2);
            int aAddress = (int)talrebex6_s_address_t.aChannelType + channel;
            _SWriteData[iIndex] = iInputType[0];
            _SWriteData[iIndex + 1] = iInputType[1];

            InterfaceRequest rt = new InterfaceRequest();
            rt.slave = _SlaveAddress;
            rt.command = (ushort)InterfaceRequestCommand.WriteSingleRegister;
            // The request points at the shared _SWriteData buffer, with index2 selecting the slot,
            // so only this field's bytes are sent; s.ChannelType changes only when the settings
            // poll reads the register back.
            rt.data2 = _SWriteData;
            rt.index2 = (UInt16)iIndex;
            rt.address2 = (UInt16)aAddress;
            rt.quantity2 = 1; // 1 x 1 unsigned
            rt.repeat = false;
            rt.attempt = 0;
            rt.onfinish = ProcessSettingsWrite;
            _WritePending++;
            _RequestList.InsertNext(rt);
        }
        /// <summary>
        /// Same pattern as SetInputType for a channel's DisplayTemp register: byte 24 + 2 ×
        /// channel, register 12 + channel. GetChannelString labels value 1 as average and uses
        /// difference formats for value 2.
        /// </summary>
        protected void SetDisplayTemp(int channel, int displaytemp)
        {
            byte[] iDisplayTemp = BitConverter.GetBytes((UInt16)displaytemp);

            int iIndex = (int)talrebex6_s_index_t.iDisplayTemp + (channel * 2);
            int aAddress = (int)talrebex6_s_address_t.aDisplayTemp + channel;
            _SWriteData[iIndex] = iDisplayTemp[0];
            _SWriteData[iIndex + 1] = iDisplayTemp[1];

            InterfaceRequest rt = new InterfaceRequest();
            rt.slave = _SlaveAddress;
            rt.command = (ushort)InterfaceRequestCommand.WriteSingleRegister;
            rt.data2 = _SWriteData;
            rt.index2 = (UInt16)iIndex;
            rt.address2 = (UInt16)aAddress;
            rt.quantity2 = 1; // 1 x 1 unsigned
            rt.repeat = false;
            rt.attempt = 0;
            rt.onfinish = ProcessSettingsWrite;
            _WritePending++;
            _RequestList.InsertNext(rt);
        }
        /// <summary>
        /// Writes one channel's cold-junction register at byte 48 + 2 × channel, register 24 +
        /// channel; the settings block decodes four of these.
        /// </summary>
        protected void SetColdJunction(int channel, int coldjunction)
        {
            byte[] iColdJunction = BitConverter.GetBytes((UInt16)coldjunction);

            int iIndex = (int)talrebex6_s_index_t.iColdJunction + (channel * 2);
            int aAddress = (int)talrebex6_s_address_t.aColdJunction + channel;
            _SWriteData[iIndex] = iColdJunction[0];
            _SWriteData[iIndex + 1] = iColdJunction[1];

            InterfaceRequest rt = new InterfaceRequest();
            rt.slave = _SlaveAddress;
            rt.command = (ushort)InterfaceRequestCommand.WriteSingleRegister;
            rt.data2 = _SWriteData;
            rt.index2 = (UInt16)iIndex;
            rt.address2 = (UInt16)aAddress;
            rt.quantity2 = 1; // 1 x 1 unsigned
            rt.repeat = false;
            rt.attempt = 0;
            rt.onfinish = ProcessSettingsWrite;
            _WritePending++;
            _RequestList.InsertNext(rt);
        }
        /// <summary>
        /// Writes the channel that this one is paired with for maths: byte 96 + 2 × channel,
        /// register 48 + channel. GetChannelString shows a value equal to the channel itself as
        /// ΔT/t, and any other value as a difference against that channel.
        /// </summary>
        protected void SetChannelMaths(int channel, int maths)
        {
            byte[] iChannelMaths = BitConverter.GetBytes((UInt16)maths);

            int iIndex = (int)talrebex6_s_index_t.iChannelMaths + (channel * 2);
            int aAddress = (int)talrebex6_s_address_t.aChannelMaths + channel;
            _SWriteData[iIndex] = iChannelMaths[0];
            _SWriteData[iIndex + 1] = iChannelMaths[1];

            InterfaceRequest rt = new InterfaceRequest();
            rt.slave = _SlaveAddress;
            rt.command = (ushort)InterfaceRequestCommand.WriteSingleRegister;
            rt.data2 = _SWriteData;
            rt.index2 = (UInt16)iIndex;
            rt.address2 = (UInt16)aAddress;
            rt.quantity2 = 1; // 1 x 1 unsigned
            rt.repeat = false;
            rt.attempt = 0;
            rt.onfinish = ProcessSettingsWrite;
            _WritePending++;
            _RequestList.InsertNext(rt);
        }
        /// <summary>
        /// Writes one channel's display interval at byte 36 + 2 × channel, register 18 + channel;
        /// Command restricts the value to 1..60.
        /// </summary>
        protected void SetDisplayInterval(int channel, int interval)
        {
            byte[] iDispInterval = BitConverter.GetBytes((UInt16)interval);

            int iIndex = (int)talrebex6_s_index_t.iDisplayInterval + (channel * 2);
            int aAddress = (int)talrebex6_s_address_t.aDisplayInterval + channel;
            _SWriteData[iIndex] = iDispInterval[0];
            _SWriteData[iIndex + 1] = iDispInterval[1];

            InterfaceRequest rt = new InterfaceRequest();
            rt.slave = _SlaveAddress;
            rt.command = (ushort)InterfaceRequestCommand.WriteSingleRegister;
            rt.data2 = _SWriteData;
            rt.index2 = (UInt16)iIndex;
            rt.address2 = (UInt16)aAddress;
            rt.quantity2 = 1; // 1 x 1 unsigned
            rt.repeat = false;
            rt.attempt = 0;
            rt.onfinish = ProcessSettingsWrite;
            _WritePending++;
            _RequestList.InsertNext(rt);
        }
        /// <summary>
        /// Floats take four bytes and two registers, so both offsets scale with the channel: for
        /// channel 2 the byte index is 228 + 8 = 236 and the register is 114 + 4 = 118, and the
        /// write covers two registers.
        /// </summary>
        protected void SetUserGain(int channel, float gain)
        {
            // BitConverter gives the float's bytes in host order, the same order ProcessSettings
            // decodes with ToSingle.
            byte[] iGain = BitConverter.GetBytes(gain);

            int iIndex = (int)talrebex6_s_index_t.iUserGain + (channel * 4);
            int aAddress = (int)talrebex6_s_address_t.aUserGain + (channel * 2);
            _SWriteData[iIndex] = iGain[0];
            _SWriteData[iIndex + 1] = iGain[1];
            _SWriteData[iIndex + 2] = iGain[2];
            _SWriteData[iIndex + 3] = iGain[3];

            InterfaceRequest rt = new InterfaceRequest();
            rt.slave = _SlaveAddress;
            rt.command = (ushort)InterfaceRequestCommand.WriteMultipleRegisters;
            rt.data2 = _SWriteData;
            rt.index2 = (UInt16)iIndex;
            rt.address2 = (UInt16)aAddress;
            rt.quantity2 = 2; // 2 x 1 single =  4 bytes
            rt.repeat = false;
            rt.attempt = 0;
            rt.onfinish = ProcessSettingsWrite;
            _WritePending++;
            _RequestList.InsertNext(rt);
        }
        /// <summary>
        /// Same layout as SetUserGain, from byte 252 and register 126; channel 5 occupies bytes
        /// 272..275, the last four bytes of the settings buffer.
        /// </summary>
        protected void SetUserOffset(int channel, float offset)
        {
            byte[] iOffset = BitConverter.GetBytes(offset);

            int iIndex = (int)talrebex6_s_index_t.iUserOffset + (channel * 4);
            int aAddress = (int)talrebex6_s_address_t.aUserOffset + (channel * 2);
            _SWriteData[iIndex] = iOffset[0];
            _SWriteData[iIndex + 1] = iOffset[1];
            _SWriteData[iIndex + 2] = iOffset[2];
            _SWriteData[iIndex + 3] = iOffset[3];

            InterfaceRequest rt = new InterfaceRequest();
            rt.slave = _SlaveAddress;
            rt.command = (ushort)InterfaceRequestCommand.WriteMultipleRegisters;
            rt.data2 = _SWriteData;
            rt.index2 = (UInt16)iIndex;
            rt.address2 = (UInt16)aAddress;
            rt.quantity2 = 2; // 2 x 1 single
            rt.repeat = false;
            rt.attempt = 0;
            rt.onfinish = ProcessSettingsWrite;
            _WritePending++;
            _RequestList.InsertNext(rt);
        }
        /// <summary>
        /// Writes two adjacent registers in one request: PowerSavingEnable at register 32 and
        /// MaxTimeSinceTouch at register 33. Byte 64 carries 1 or 0 with byte 65 zero, and bytes
        /// 66..67 carry the idle time, matching the ToUInt16 decodes at 64 and 66.
        /// </summary>
        protected void WritePowerOptions(UInt16 idle_time, bool enable)
        {
            byte[] iIdleTime = BitConverter.GetBytes(idle_time);

            int iIndex = (int)talrebex6_s_index_t.iPowerSavingEnable;
            int aAddress = (int)talrebex6_s_address_t.aPowerSavingEnable;
            if (enable) _SWriteData[iIndex] = 1; else _SWriteData[iIndex] = 0;
            _SWriteData[iIndex + 1] = 0;
            _SWriteData[iIndex + 2] = iIdleTime[0];
            _SWriteData[iIndex + 3] = iIdleTime[1];

            InterfaceRequest rt = new InterfaceRequest();
            rt.slave = _SlaveAddress;
            rt.command = (ushort)InterfaceRequestCommand.WriteMultipleRegisters;
            rt.data2 = _SWriteData;
            rt.index2 = (UInt16)iIndex;
            rt.address2 = (UInt16)aAddress;
            rt.quantity2 = 2; // 2 x 1 unsigned
            rt.repeat = false;
            rt.attempt = 0;
            rt.onfinish = ProcessSettingsWrite;
            _WritePending++;
            _RequestList.InsertNext(rt);
        }
        /// <summary>
        /// Writes the 32-bit serial number into the calibration block at register 0x90 + 56 from
        /// _CalWriteData bytes 112..115. ProcessCalWrite raises _CalPostWritePending, and the next
        /// calibration read lowers it.
        /// </summary>
        protected void WriteSerialNo(UInt32 serialno)
        {
            byte[] iSerial = BitConverter.GetBytes(serialno);

            int iIndex = (int)talrebex6_cal_index_t.iSerialNo;
            int aAddress = (int)talrebex6_cal_address_t.aSerialNo;

            _CalWriteData[iIndex] = iSerial[0];
            _CalWriteData[iIndex + 1] = iSerial[1];
            _CalWriteData[iIndex + 2] = iSerial[2];
            _CalWriteData[iIndex + 3] = iSerial[3];

            InterfaceRequest rt = new InterfaceRequest();
            rt.slave = _SlaveAddress;
            rt.command = (ushort)InterfaceRequestCommand.WriteMultipleRegisters;
            rt.data2 = _CalWriteData;
            rt.index2 = (UInt16)iIndex;
            rt.address2 = (UInt16)aAddress;
            rt.quantity2 = 2; // 2 registers = 1 unsigned 32 bit
            rt.repeat = false;
            rt.attempt = 0;
            rt.onfinish = ProcessCalWrite;
            _WritePending++;
            _RequestList.InsertNext(rt);
        }
        /// <summary>
        /// Writes the single LanguageSetting register, at byte 70 and register 35.
        /// </summary>
        protected void WriteLanguage(UInt16 language)
        {
            byte[] iLanguage = BitConverter.GetBytes(language);

            int iIndex = (int)talrebex6_s_index_t.iLanguageSetting;
            int aAddress = (int)talrebex6_s_address_t.aLanguageSetting;

            _SWriteData[iIndex] = iLanguage[0];
            _SWriteData[iIndex + 1] = iLanguage[1];

            InterfaceRequest rt = new InterfaceRequest();
            rt.slave = _SlaveAddress;
            rt.command = (ushort)InterfaceRequestCommand.WriteSingleRegister;
            rt.data2 = _SWriteData;
            rt.index2 = (UInt16)iIndex;
            rt.address2 = (UInt16)aAddress;
            rt.quantity2 = 1; // 1 x 1 unsigned
            rt.repeat = false;
            rt.attempt = 0;
            rt.onfinish = ProcessSettingsWrite;
            _WritePending++;
            _RequestList.InsertNext(rt);
        }

        protected void StartUpdate(string Filename)
        {
        }
        /// <summary>
        /// Completion callback for the clock write. With no failures it releases one pending write
        /// and raises _TimePostWritePending, so WritePending stays true until ProcessTime reads the
        /// clock. At five or more failures it does the same, also latches _WriteError, and returns
        /// 1. With one to four failures it changes nothing and returns 0, leaving _WritePending
        /// raised.
        /// </summary>
        protected UInt32 ProcessTimeWrite(UInt32 arg)
        {

            if (_RequestList.FailCount() == 0)
            {
                _WritePending--;
                _TimePostWritePending = true;
            }
            else if (_RequestList.FailCount() >= 5)
            {
                _WriteError = true;
                _WritePending--;
                _TimePostWritePending = true;
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Same thresholds as ProcessTimeWrite. It also resets _SettingsPostWriteHalfRead, so two
        /// further successful settings halves must be decoded after this callback before
        /// _SettingsPostWritePending clears.
        /// </summary>
        protected UInt32 ProcessSettingsWrite(UInt32 arg)
        {

            if (_RequestList.FailCount() == 0)
            {
                _WritePending--;
                _SettingsPostWritePending = true;
                _SettingsPostWriteHalfRead = false;
            }
            else if (_RequestList.FailCount() >= 5)
            {
                _WriteError = true;
                _WritePending--;
                _SettingsPostWritePending = true;
                _SettingsPostWriteHalfRead = false;
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Same thresholds as the other write callbacks; the raised _CalPostWritePending is cleared
        /// by the next successful ProcessCal.
        /// </summary>
        protected UInt32 ProcessCalWrite(UInt32 arg)
        {

            if (_RequestList.FailCount() == 0)
            {
                _WritePending--;
                _CalPostWritePending = true;
            }
            else if (_RequestList.FailCount() >= 5)
            {
                _WriteError = true;
                _WritePending--;
                _CalPostWritePending = true;
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Looks up a value by exact name and returns it boxed. Readings come from the last decoded
        /// wr, s and cal contents whatever their validity, except ChannelStatus, which depends on
        /// data_valid. An unknown name throws ArgumentException.
        /// </summary>
        public override object Get(string Name)
        {
            if (Name.Equals("LoggerTime"))
            {
                return loggertime;
            }
            else if (Name.Equals("T_IN[0]"))
            {
                return wr.T_IN[0];
            }
            else if (Name.Equals("T_IN[1]"))
            {
                return wr.T_IN[1];
            }
            else if (Name.Equals("T_IN[2]"))
            {
                return wr.T_IN[2];
            }
            else if (Name.Equals("T_IN[3]"))
            {
                return wr.T_IN[3];
            }
            else if (Name.Equals("T_IN[4]"))
            {
                return wr.T_IN[4];
            }
            else if (Name.Equals("T_IN[5]"))
            {
                return wr.T_IN[5];
            }
            else if (Name.Equals("T_CJ[0]"))
            {
                return wr.T_CJ[0];
            }
            else if (Name.Equals("T_CJ[1]"))
            {
                return wr.T_CJ[1];
            }
            else if (Name.Equals("T_CJ[2]"))
            {
                return wr.T_CJ[2];
            }
            else if (Name.Equals("T_CJ[3]"))
            {
                return wr.T_CJ[3];
            }
            else if (Name.Equals("Units"))
            {
                // Units returns the raw DegC setting value, not a unit string.
                return s.DegC;
            }
            else if (Name.Equals("IdleTime"))
            {
                return s.MaxTimeSinceTouch;
            }
            else if (Name.Equals("PowerSavingEnable"))
            {
                return s.PowerSavingEnable;
            }
            else if (Name.Equals("SerialNo"))
            {
                return cal.SerialNo;
            }
            else if (Name.Equals("ChannelStatus"))
            {
                // Until every read block is valid, all six channels report Error and no range
                // check is made.
                if (data_valid == false)
                {
                    return new ChannelStatus[] {ChannelStatus.Error,
                                ChannelStatus.Error,
                                ChannelStatus.Error,
                                ChannelStatus.Error,
                                ChannelStatus.Error,
                                ChannelStatus.Error
                                };
                }
                else
                {
                    ChannelStatus[] cs = new ChannelStatus[6];
                    for (int i = 0; i < 6; i++)
                    {
                        // The channel's type selects the limit pair from InputMin and InputMax; a
                        // reading exactly at a limit counts as OK.
                        ushort ct = s.ChannelType[i];

                        if (wr.T_IN[i] > InputMax[ct])
                            cs[i] = ChannelStatus.OverRange;
                        else if (wr.T_IN[i] < InputMin[ct])
                            cs[i] = ChannelStatus.UnderRange;
                        else
                            cs[i] = ChannelStatus.OK;

                    }
                    return cs;
                }
                
            }
            else
            {
                throw new System.ArgumentException("Parameter does not exist", "Name");
            }
        }

        /// <summary>
        /// Dispatches by exact command name. Arguments are unboxed with direct casts, so each must
        /// be boxed as exactly the expected type: int for channels and integer settings, float for
        /// gain and offset, bool for flags, UInt16 for idle time and language, and UInt32 for the
        /// serial number. Any other boxed type throws InvalidCastException. Setters validate
        /// ranges, return null, and leave the actual write to the request list.
        /// </summary>
        public override object Command(string command, params object[] args)
        {
            if (String.Equals(command, "WriteError"))
            {
                // Consumes the error latch, so of two callers polling this, only the first sees a
                // given failure.
                return (WriteError());
            }
            else if (String.Equals(command, "WritePending"))
            {
                return (WritePending());
            }
            else if (String.Equals(command, "Get_T_DISP"))
            {
                // Channel indexes are 0-based, 0 to 5.
                int ch = (int)args[0];
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid index", command);
                }
                else
                {
                    return (wr.T_DISP[ch]);
                }
            }
            else if (String.Equals(command, "GetInputType"))
            {
                int ch = (int)args[0];
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid index", command);
                }
                else
                {
                    return (s.ChannelType[ch]);
                }
            }
            else if (String.Equals(command, "SetInputType"))
            {
                int ch = (int)args[0];
                // The 0..14 range accepted below matches the 15 entries of InputMin and InputMax,
                // which this type later indexes.
                int inputtype = (int)args[1];
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid channel", command);
                }
                else if ((inputtype < 0) || (inputtype > 14))
                {
                    throw new System.ArgumentException("Invalid input type", command);
                }
                else
                {
                    SetInputType(ch, inputtype);
                    return (null);
                }
            }
            else if(String.Equals(command, "GetDisplayTemp"))
            {
                int ch = (int)args[0];
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid channel", command);
                }
                else
                {
                    return (s.DisplayTemp[ch]);
                }
            }
            else if (String.Equals(command, "SetDisplayTemp"))
            {
                int ch = (int)args[0];
                int DispTemp = (int)args[1];
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid channel", command);
                }
                else if ((DispTemp < 0) || (DispTemp > 2))
                {
                    throw new System.ArgumentException("Invalid display temp", command);
                }
                else
                {
                    SetDisplayTemp(ch, DispTemp);
                    return (null);
                }
            }
            else if (String.Equals(command, "GetColdJunction"))
            {
                int ch = (int)args[0];
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid channel", command);
                }
                else
                {
                    return (s.ColdJunction[ch]);
                }
            }
            else if (String.Equals(command, "SetColdJunction"))
            {
                int ch = (int)args[0];
                int ColdJunct = (int)args[1];
                // ProcessSettings decodes only four cold-junction values, and this command accepts
                // channels 0 to 3.
                if ((ch < 0) || (ch > 3))
                {
                    throw new System.ArgumentException("Invalid channel", command);
                }
                else if ((ColdJunct < 0) || (ColdJunct > 1))
                {
                    throw new System.ArgumentException("Invalid cold junction", command);
                }
                else
                {
                    SetColdJunction(ch, ColdJunct);
                    return (null);
                }
            }
            else if (String.Equals(command, "GetDisplayInterval"))
            {
                int ch = (int)args[0];
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid channel", command);
                }
                else
                {
                    return (s.DisplayInterval[ch]);
                }
            }
            else if (String.Equals(command, "SetDisplayInterval"))
            {
                int ch = (int)args[0];
                // Intervals run from 1 to 60, so 0 is rejected.
                int Interval = (int)args[1];
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid channel", command);
                }
                else if ((Interval < 1) || (Interval > 60))
                {
                    throw new System.ArgumentException("Invalid interval", command);
                }
                else
                {
                    SetDisplayInterval(ch, Interval);
                    return (null);
                }
            }
            else if (String.Equals(command, "GetChannelMaths"))
            {
                int ch = (int)args[0];
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid channel", command);
                }
                else
                {
                    return (s.ChannelMaths[ch]);
                }
            }
            else if (String.Equals(command, "SetChannelMaths"))
            {
                int ch = (int)args[0];
                // The maths value is itself a channel index 0..5; choosing the channel's own index
                // gives the ΔT/t label in GetChannelString.
                int ChannelMaths = (int)args[1];
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid channel", command);
                }
                else if ((ChannelMaths < 0) || (ChannelMaths > 5))
                {
                    throw new System.ArgumentException("Invalid differential channel", command);
                }
                else
                {
                    SetChannelMaths(ch, ChannelMaths);
                    return (null);
                }
            }
            else if (String.Equals(command, "GetUserGain"))
            {
                int ch = (int)args[0];
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid channel", command);
                }
                else
                {
                    return (s.UserGain[ch]);
                }
            }
            else if (String.Equals(command, "SetUserGain"))
            {
                int ch = (int)args[0];
                // Gain must lie within 0.5 to 2.0 inclusive, and the argument must be a boxed
                // float.
                float gain = (float)args[1];
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid channel", command);
                }
                else if ((gain < 0.5) || (gain > 2.0))
                {
                    throw new System.ArgumentException("Invalid gain", command);
                }
                else
                {
                    SetUserGain(ch, gain);
                    return (null);
                }
            }
            else if (String.Equals(command, "GetUserOffset"))
            {
                int ch = (int)args[0];
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid channel", command);
                }
                else
                {
                    return (s.UserOffset[ch]);
                }
            }
            else if (String.Equals(command, "SetUserOffset"))
            {
                int ch = (int)args[0];
                // Offset must lie within −10 to 10 inclusive, and the argument must be a boxed
                // Single.
                Single offset = (Single)args[1];
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid channel", command);
                }
                else if ((offset < -10) || (offset > 10))
                {
                    throw new System.ArgumentException("Invalid offset", command);
                }
                else
                {
                    SetUserOffset(ch, offset);
                    return (null);
                }
            }
            else if (String.Equals(command, "GetChannelString"))
            {
                // Builds a label from the settings. For channel 0 with DisplayTemp 2 and
                // ChannelMaths 3, the result is "CH1-CH4"; with ChannelMaths 0 it is "CH1 ΔT/t"
                // plus the units text. DisplayTemp 1 gives "CH1 " plus the translated average
                // label and units, and any other value gives "CH1" with units.
                int ch = (int)args[0];
                bool Units = (bool)args[1];
                UInt16 Maths;
                UInt16 type;
                string str;
                string units;
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid index", command);
                }
                else
                {
                    Maths = s.ChannelMaths[ch];
                    type = s.ChannelType[ch];
                    units = "";

                    // When requested, the units text is the translated L_Types entry for the
                    // channel's type, in parentheses; otherwise it stays empty.
                    if (Units)
                    {
                        if (ch < 4)
                            units = " (" + Lormemex.Models.Translation.Instance.L_Types[type] + ")";
                        else
                        {
                            units = " (" + Lormemex.Models.Translation.Instance.L_Types[type] + ")";
                        }

                    }
                    if (s.DisplayTemp[ch] == 1)
                        str = "CH" + (ch + 1) + " " + Lormemex.Models.Translation.Instance.L_Avg + units;
                    else if (s.DisplayTemp[ch] == 2)
                    {
                        // The channel-difference label carries no units text.
                        if (Maths != (ushort)ch)
                            str = "CH" + (ch+1) + "-CH" + (Maths+1);
                        else
                            str = "CH" + (ch + 1) + " ΔT/t" + units;
                    }
                    else
                        str = "CH" + (ch + 1) + units;

                    return (str);
                }
            }
            else if (String.Equals(command, "GetTemperatureString"))
            {
                // Returns "-----" while data_valid is false, arrow strings when T_DISP is outside
                // the type's limits, and otherwise the value with one decimal place. The value
                // goes through Units.Instance.FormatDiff for difference displays (DisplayTemp 2)
                // and through Format for the rest.
                int ch = (int)args[0];
                if ((ch < 0) || (ch > 5))
                {
                    throw new System.ArgumentException("Invalid index", command);
                }
                else
                {

                    string temp;

                    if (data_valid == false)
                        temp = "-----";
                    else
                    {
                        ushort ct = s.ChannelType[ch];

                        // The limit check uses the raw T_DISP before any unit formatting.
                        if (wr.T_DISP[ch] > InputMax[ct] )
                            temp = "˄˄˄˄˄";
                        else if (wr.T_DISP[ch] < InputMin[ct] )
                            temp = "˅˅˅˅˅";
                        else if(s.DisplayTemp[ch] == 2)
                        {
                            temp = string.Format("{0:F1}", Units.Instance.FormatDiff(wr.T_DISP[ch]));
                        }
                        else
                            temp = string.Format("{0:F1}", Units.Instance.Format(wr.T_DISP[ch])); 
                    }
                    return (temp);
                }
            }
            else if (String.Equals(command, "GetAlarm1Triggered"))
            {
                int ch = (int)args[0];
                // Only a stored value of exactly 1 counts as triggered; 0 or any other value
                // returns false.
                if (dr.Alarm1Triggered[ch] == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (String.Equals(command, "GetAlarm2Triggered"))
            {
                int ch = (int)args[0];
                if (dr.Alarm2Triggered[ch] == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (String.Equals(command, "SynchroniseTime"))
            {
                // Queues the clock write; callers can watch WritePending to see it confirmed by a
                // later clock read.
                SynchroniseTime();
                return null;
            }
            else if (String.Equals(command, "WritePowerOptions"))
            {
                // Idle time and the enable flag go straight to WritePowerOptions; the idle time
                // must be boxed as UInt16.
                UInt16 idle_time = (UInt16)args[0];
                bool enable = (bool)args[1];
                WritePowerOptions(idle_time, enable);
                return null;
            }
            else if (String.Equals(command, "WriteSerialNo"))
            {
                UInt32 serial = (UInt32)args[0];
                WriteSerialNo(serial);
                return null;
            }
            else if (String.Equals(command, "WriteLanguage"))
            {
                UInt16 lang = (UInt16)args[0];
                WriteLanguage(lang);
                return null;
            }
            else
            {
                // Unknown commands throw, with the command text given as the parameter name.
                throw new System.ArgumentException("Invalid command", command);
            }
        }

        /// <summary>
        /// Same completion pattern as the other write callbacks, raising _ModePostWritePending.
        /// </summary>
        protected UInt32 ProcessModeWrite(UInt32 arg)
        {
            if (_RequestList.FailCount() == 0)
            {

                _WritePending--;
                _ModePostWritePending = true;
            }
            else if (_RequestList.FailCount() >= 5)
            {
                _WriteError = true;
                _WritePending--;
                _ModePostWritePending = true;
                return 1;
            }
            return 0;
        }


        /// <summary>
        /// Same completion pattern, raising _PostWritePending, which Process lowers once all three
        /// live blocks are valid.
        /// </summary>
        protected UInt32 ProcessWrite(UInt32 arg)
        {
            if (_RequestList.FailCount() == 0)
            {
                _WritePending--;
                _PostWritePending = true;
            }
            else if (_RequestList.FailCount() >= 5)
            {
                _WriteError = true;
                _WritePending--;
                _PostWritePending = true;
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Decodes whichever live-reading block wr_index says was requested, advances the index 0 →
        /// 1 → 2 → 0, and queues the next block. At ten or more failures every reading becomes NaN,
        /// the counters become 0 and all three block flags clear, so data_valid drops. With one to
        /// nine failures nothing is stored.
        /// </summary>
        protected override UInt32 Process(UInt32 arg)
        {

            if (_RequestList.FailCount() == 0)
            {
                if (wr_index == 0)
                {
                    for (int ch = 0; ch < 6; ch++)
                    {
                        // Each float for channel ch sits at its field's base offset plus 4 × ch;
                        // for T_n_1 of channel 2 that is 24 + 8 = 32.
                        wr.T_IN[ch] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iT_IN + ch * 4);
                        wr.T_n_1[ch] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iT_n_1 + ch * 4);
                        wr.T_MATHS[ch] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iT_MATHS + ch * 4);
                    }
                    // Cold-junction and voltage fields have four entries each, at 4-byte steps.
                    for (int i = 0; i < 4; i++)
                    {
                        wr.T_CJ[i] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iT_CJ + i * 4);
                        wr.V_CJ[i] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iV_CJ + i * 4);
                        wr.V_IN[i] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iV_IN + i * 4);

                    }
                    wr1_valid = true;
                    wr_index = 1;
                }
                else if (wr_index == 1)
                {
                    for (int ch = 0; ch < 6; ch++)
                    {
                        
                        wr.T_MAX[ch] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iT_MAX + ch * 4);
                        wr.T_MIN[ch] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iT_MIN + ch * 4);
                        wr.T_AVG[ch] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iT_AVG + ch * 4);

                    }
                    for (int i = 0; i < 4; i++)
                    {

                        wr.V_IN_CAL[i] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iV_IN_CAL + i * 4);
                        wr.V_IN_COMP[i] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iV_IN_COMP + i * 4);

                    }
                    // R_IN and R_IN_CAL have two entries each.
                    for (int i = 0; i < 2; i++)
                    {
                        wr.R_IN[i] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iR_IN + i * 4);
                        wr.R_IN_CAL[i] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iR_IN_CAL + i * 4);

                    }
                    wr2_valid = true;
                    wr_index = 2;
                }
                else if (wr_index == 2)
                {
                    for (int ch = 0; ch < 6; ch++)
                    {

                        
                        wr.Q[ch] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iQ + ch * 4);
                        wr.T_STD[ch] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iT_STD + ch * 4);
                        wr.T_DISP[ch] = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iT_DISP + ch * 4);

                    }
                    // ChannelNo and ChannelSetNo are unsigned 32-bit values in bytes 316..319 and
                    // 320..323.
                    wr.V_BATT = BitConverter.ToSingle(_WRReadData, (int)talrebex6_wr_index_t.iV_BATT);
                    wr.ChannelNo = BitConverter.ToUInt32(_WRReadData, (int)talrebex6_wr_index_t.iChannelNo);
                    wr.ChannelSetNo = BitConverter.ToUInt32(_WRReadData, (int)talrebex6_wr_index_t.iChannelSetNo);

                    wr3_valid = true;
                    wr_index = 0;
                }
                else
                {
                    wr_index = 0;
                }
                // The next block is queued after wr_index has advanced, so SetupWRRead requests
                // the block that follows the one just decoded.
                SetupWRRead();
                // Once all three block flags are true, any successful block clears
                // _PostWritePending.
                if (wr1_valid && wr2_valid && wr3_valid)
                {
                    _PostWritePending = false;
                }
                // data_valid needs both settings halves, all three live blocks and the alarm
                // flags; while that holds, Temperatures is raised after every successful block.
                data_valid = s1_valid && s2_valid && wr1_valid && wr2_valid && wr3_valid && dr_valid;
                if (data_valid == true) OnPropertyChanged("Temperatures");
            }
            else if (_RequestList.FailCount() >= 10)
            {
                for (int ch = 0; ch < 6; ch++)
                {
                    wr.T_IN[ch] = float.NaN;
                    wr.T_n_1[ch] = float.NaN;
                    wr.T_MATHS[ch] = float.NaN;
                    wr.T_MAX[ch] = float.NaN;
                    wr.T_MIN[ch] = float.NaN;
                    wr.T_AVG[ch] = float.NaN;
                    wr.Q[ch] = float.NaN;
                    wr.T_STD[ch] = float.NaN;
                    wr.T_DISP[ch] = float.NaN;

                }
                for (int i = 0; i < 4; i++)
                {
                    wr.T_CJ[i] = float.NaN;
                    wr.V_CJ[i] = float.NaN;
                    wr.V_IN[i] = float.NaN;
                    wr.V_IN_CAL[i] = float.NaN;
                    wr.V_IN_COMP[i] = float.NaN;

                }
                for (int i = 0; i < 2; i++)
                {
                    wr.R_IN[i] = float.NaN;
                    wr.R_IN_CAL[i] = float.NaN;

                }
                wr.V_BATT = float.NaN;
                wr.ChannelNo = 0;
                wr.ChannelSetNo = 0;

                wr1_valid = false;
                wr2_valid = false;
                wr3_valid = false;

                // Temperatures is raised only on the change from valid to invalid, not on each
                // further failure.
                if (data_valid == true)
                {
                    data_valid = false;
                    OnPropertyChanged("Temperatures");
                }
            }
            return 0;
        }
        /// <summary>
        /// Decodes six 32-bit integers from the clock buffer into loggertime and raises Time; a
        /// successful read also confirms any pending clock write. Ten or more failures reset
        /// loggertime to the default value and raise Time again.
        /// </summary>
        protected UInt32 ProcessTime(UInt32 arg)
        {
            if (_RequestList.FailCount() == 0)
            {
                int Seconds = BitConverter.ToInt32(_TimeReadData, (int)talrebex6_time_index_t.iSeconds);
                int Min = BitConverter.ToInt32(_TimeReadData, (int)talrebex6_time_index_t.iMinutes);
                int Hours = BitConverter.ToInt32(_TimeReadData, (int)talrebex6_time_index_t.iHours);
                int Days = BitConverter.ToInt32(_TimeReadData, (int)talrebex6_time_index_t.iDays);
                // The logger stores the month zero-based and the year as an offset from 1900. A
                // stored month of 0 becomes 1 here. A field out of range, for example day 0 before
                // the clock has been set, marks the clock as unknown with a default DateTime.
                int Months = BitConverter.ToInt32(_TimeReadData, (int)talrebex6_time_index_t.iMonth) + 1;
                int Years = BitConverter.ToInt32(_TimeReadData, (int)talrebex6_time_index_t.iYear) + 1900;

                try
                {
                    loggertime = new DateTime(Years, Months, Days, Hours, Min, Seconds);
                }
                catch (ArgumentOutOfRangeException)
                {
                    loggertime = new DateTime();
                }

                OnPropertyChanged("Time");
                _TimePostWritePending = false;
            }
            else if (_RequestList.FailCount() >= 10)
            {
                loggertime = new DateTime();
                OnPropertyChanged("Time");
            }
            return 0;
        }
        /// <summary>
        /// Decodes the half named by s_index, switches s_index to the other half, and queues that
        /// half, so the two halves alternate while reads succeed. Ten or more failures clear both
        /// half flags and data_valid without raising Settings.
        /// </summary>
        protected UInt32 ProcessSettings(UInt32 arg)
        {
            if (_RequestList.FailCount() == 0)
            {
                if (s_index == 0)
                {
                    s.SamplePeriod = BitConverter.ToUInt32(_SReadData, (int)talrebex6_s_index_t.iSamplePeriod);
                    s.NoOfSamples = BitConverter.ToUInt32(_SReadData, (int)talrebex6_s_index_t.iNoOfSamples);
                    s.daPrimed = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.idaPrimed);
                    s.daHours = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.idaHours);
                    s.daMins = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.idaMins);
                    s.daSecs = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.idaSecs);
                    s.daDay = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.idaDay);
                    s.daMonth = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.idaMonth);
                    s.daYear = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.idaYear);
                    s.AlarmLog = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iAlarmLog);
                    for (int ch = 0; ch < 6; ch++)
                    {
                        s.DisplayTemp[ch] = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iDisplayTemp + ch * 2);
                        s.DisplayInterval[ch] = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iDisplayInterval + ch * 2);
                
                        // Only four cold-junction values are decoded, so channels 4 and 5 are
                        // skipped.
                        if (ch < 4)
                        {
                            s.ColdJunction[ch] = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iColdJunction + ch * 2);
                
                        }
                    }
                    s.GraphData1 = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iGraphData1);
                    s.GraphData2 = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iGraphData2);
                    s.GraphInterval = BitConverter.ToUInt32(_SReadData, (int)talrebex6_s_index_t.iGraphInterval);
                    s.PowerSavingEnable = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iPowerSavingEnable);
                    s.MaxTimeSinceTouch = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iMaxTimeSinceTouch);
                    s.DegC = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iDegC);
                    s.LanguageSetting = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iLanguageSetting);
                    s.Hours = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iHours);
                    s.Mins = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iMins);
                    s.Secs = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iSecs);
                    s.Day = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iDay);
                    s.Month = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iMonth);
                    s.Year = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iYear);

                    s1_valid = true;
                    s_index = 1;
                }
                else if (s_index == 1)
                {
                    for (int ch = 0; ch < 6; ch++)
                    {
                
                        // In the second half every per-channel field uses the same
                        // base-plus-stride rule: 2 × ch for 16-bit fields and 4 × ch for floats,
                        // so Setpoint1 of channel 5 is at 108 + 20 = 128.
                        s.ChannelType[ch] = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iChannelType + ch * 2);
                
                        s.ChannelMaths[ch] = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iChannelMaths + ch * 2);
                        s.Setpoint1[ch] = BitConverter.ToSingle(_SReadData, (int)talrebex6_s_index_t.iSetpoint1 + ch * 4);
                        s.Setpoint2[ch] = BitConverter.ToSingle(_SReadData, (int)talrebex6_s_index_t.iSetpoint2 + ch * 4);
                        s.Hysteresis1[ch] = BitConverter.ToSingle(_SReadData, (int)talrebex6_s_index_t.iHysteresis1 + ch * 4);
                        s.Hysteresis2[ch] = BitConverter.ToSingle(_SReadData, (int)talrebex6_s_index_t.iHysteresis2 + ch * 4);
                        s.AlarmStatus1[ch] = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iAlarmStatus1 + ch * 2);
                        s.AlarmStatus2[ch] = BitConverter.ToUInt16(_SReadData, (int)talrebex6_s_index_t.iAlarmStatus2 + ch * 2);
                        s.UserGain[ch] = BitConverter.ToSingle(_SReadData, (int)talrebex6_s_index_t.iUserGain + ch * 4);
                        s.UserOffset[ch] = BitConverter.ToSingle(_SReadData, (int)talrebex6_s_index_t.iUserOffset + ch * 4);
                    }
                    s2_valid = true;
                    s_index = 0;
                }
                else
                {
                    // An unexpected s_index is reset to 0 without decoding, and the first half is
                    // queued next.
                    s_index = 0;

                }
                SetupSRead();

                // A write has been read back once both halves have arrived after it, so the flag
                // clears on the second successful half.
                if (s1_valid && s2_valid && _SettingsPostWriteHalfRead)
                {
                    _SettingsPostWritePending = false;
                }
                // The marker copies the pending flag. After a write, the next successful half sets
                // it, and the half after that clears the pending flag, which in turn resets the
                // marker to false. A write that finishes between the two halves resets the marker,
                // so the count of two starts again.
                _SettingsPostWriteHalfRead = _SettingsPostWritePending;
                data_valid = s1_valid && s2_valid && wr1_valid && wr2_valid && wr3_valid && dr_valid;
                // Settings is raised after every successful half, even when data_valid stays
                // false.
                OnPropertyChanged("Settings");
            }
            else if (_RequestList.FailCount() >= 10)
            {
                s1_valid = false;
                s2_valid = false;
                data_valid = false;
            }
            return 0;
        }
        /// <summary>
        /// Decodes six alarm-1 and six alarm-2 flags, 16 bits each, from the repeating alarm read,
        /// then recomputes data_valid and raises AlarmTriggers. Ten or more failures clear dr_valid
        /// and data_valid without a notification.
        /// </summary>
        private UInt32 ProcessDR(UInt32 arg)
        {
            if (_RequestList.FailCount() == 0)
            {
                for (int ch = 0; ch < 6; ch++)
                {

                    dr.Alarm1Triggered[ch] = BitConverter.ToUInt16(_DRReadData, (int)talrebex6_dr_index_t.iAlarm1Triggered + ch * 2);
                    // Alarm-2 flags start at byte 12, so channel 5's flag is at 12 + 10 = 22.
                    dr.Alarm2Triggered[ch] = BitConverter.ToUInt16(_DRReadData, (int)talrebex6_dr_index_t.iAlarm2Triggered + ch * 2);

                }
                dr_valid = true;
                data_valid = s1_valid && s2_valid && wr1_valid && wr2_valid && wr3_valid && dr_valid;
                OnPropertyChanged("AlarmTriggers");
            }
            else if (_RequestList.FailCount() >= 10)
            {
                dr_valid = false;
                data_valid = false;
            }
            return 0;
        }
        /// <summary>
        /// Decodes the four leading calibration floats, the serial number and the four six-channel
        /// arrays, then sets cal_valid, clears _CalPostWritePending and raises Calibration.
        /// cal_valid does not feed data_valid, and ten or more failures clear only cal_valid.
        /// </summary>
        private UInt32 ProcessCal(UInt32 arg)
        {
            if (_RequestList.FailCount() == 0)
            {

                cal.ttGainx = BitConverter.ToSingle(_CalReadData, (int)talrebex6_cal_index_t.ittGainx);
                cal.ttOffsetx = BitConverter.ToSingle(_CalReadData, (int)talrebex6_cal_index_t.ittOffsetx);
                cal.ttGainy = BitConverter.ToSingle(_CalReadData, (int)talrebex6_cal_index_t.ittGainy);
                cal.ttOffsety = BitConverter.ToSingle(_CalReadData, (int)talrebex6_cal_index_t.ittOffsety);
                cal.SerialNo = BitConverter.ToUInt32(_CalReadData, (int)talrebex6_cal_index_t.iSerialNo);

                for (int ch = 0; ch < 6; ch++)
                {
                    // Channel ch of each array is at the array base plus 4 × ch; Offset for
                    // channel 1 is at 40 + 4 = 44.
                    cal.Gain[ch] = BitConverter.ToSingle(_CalReadData, (int)talrebex6_cal_index_t.iGain + ch * 4);
                    cal.Offset[ch] = BitConverter.ToSingle(_CalReadData, (int)talrebex6_cal_index_t.iOffset + ch * 4);
                    cal.Gain32[ch] = BitConverter.ToSingle(_CalReadData, (int)talrebex6_cal_index_t.iGain32 + ch * 4);
                    cal.Offset32[ch] = BitConverter.ToSingle(_CalReadData, (int)talrebex6_cal_index_t.iOffset32 + ch * 4);

                }
                cal_valid = true;
                data_valid = s1_valid && s2_valid && wr1_valid && wr2_valid && wr3_valid && dr_valid;
                _CalPostWritePending = false;
                OnPropertyChanged("Calibration");
            }
            else if (_RequestList.FailCount() >= 10)
            {
                cal_valid = false;
            }
            return 0;
        }
        /// <summary>
        /// Completion callback for the unlock write: it queries the failure count, discards the
        /// result and returns 0, so the unlock's outcome changes no state in this class.
        /// </summary>
        private UInt32 ProcessUnlock(UInt32 arg)
        {
            _RequestList.FailCount();
            return 0;
        }
    }
}
