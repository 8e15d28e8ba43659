/*
 * Serialises Modbus RTU traffic to one logger over an FTDI serial link. Callers on any thread add
 * requests to _Requests under its lock and pulse it, and the single worker started by Open waits
 * on that monitor and takes the front request. Transact builds the frame, sends it, checks the
 * reply and copies read registers into the request's buffer. Count then updates Diagnostics, and
 * Run calls onfinish and decides whether the request goes back on the queue. Open must succeed
 * before any request is worked, and Close stops the worker before it closes the device.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using FTD2XX_NET;
using Lormemex.Models;

namespace RalsaRo
{
    /// <summary>
    /// The Modbus RTU master. One background thread takes the requests off the front in turn,
    /// sends each over the FTDI link and calls its onfinish with 0 on success or its fail count on
    /// failure. A repeat request goes back at the end after a success; a failed one goes back at the
    /// end unless its onfinish returns non-zero. Every member may be called from any thread.
    /// </summary>
    public class InterfaceRequestList
    {
        /// <summary>
        /// Applied to the port in Open. A reply that has not arrived within the read timeout leaves
        /// read below the expected length, which Transact reports as Timeout.
        /// </summary>
        private const UInt32 BaudRate = 115200;
        private const UInt32 ReadTimeout = 100;  // ms
        private const UInt32 WriteTimeout = 100; // ms

        private enum Result
        {
            OK,
            Timeout,
            CRCMismatch,
            ReplyMismatch,
            Exception,
            UnknownError
        }

        /// <summary>
        /// The queue and also the lock and monitor object, so every access and every Wait or Pulse
        /// goes through lock (_Requests).
        /// </summary>
        private readonly List<InterfaceRequest> _Requests = new List<InterfaceRequest>();
        private FTDI _Device;
        private Thread _Thread;
        private bool _Running;
        private UInt32 _FailCount;

        public Diagnostics Diagnostics { get; } = new Diagnostics();

        public void InsertAtEnd(InterfaceRequest r)
        {
            lock (_Requests)
            {
                _Requests.Add(r);
                Monitor.Pulse(_Requests);
            }
        }

        public void InsertNext(InterfaceRequest r)
        {
            lock (_Requests)
            {
                // Goes ahead of everything queued, but not ahead of a request the worker has
                // already taken off the list.
                _Requests.Insert(0, r);
                Monitor.Pulse(_Requests);
            }
        }

        public void RemoveSlave(byte slave)
        {
            lock (_Requests)
            {
                // Only queued requests are removed. A request the worker is transacting is no
                // longer in the list, and if it is a repeat request it is queued again when it
                // finishes.
                _Requests.RemoveAll(r => r.slave == slave);
            }
        }

        /// <summary>
        /// The fail count of the request whose onfinish is running: 0 after a success.
        /// </summary>
        public UInt32 FailCount()
        {
            return _FailCount;
        }

        /// <summary>
        /// Opens the first FTDI device that names itself a Talrebex 6 and starts working the queue.
        /// False when there is none.
        /// </summary>
        public bool Open()
        {
            FTDI device = new FTDI();
            UInt32 count = 0;
            // Any status other than FT_OK, or a count of zero, ends here with nothing opened and
            // no worker started.
            if (device.GetNumberOfDevices(ref count) != FTDI.FT_STATUS.FT_OK || count == 0)
            {
                return false;
            }
            FTDI.FT_DEVICE_INFO_NODE[] nodes = new FTDI.FT_DEVICE_INFO_NODE[count];
            if (device.GetDeviceList(nodes) != FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }
            // Array.Find returns the first match or null; the n != null test skips any entry
            // GetDeviceList did not fill.
            FTDI.FT_DEVICE_INFO_NODE logger = Array.Find(nodes, n => n != null &&
                (n.Description == OEM.Instance.Talrebex6_USBName || n.Description == OEM.Instance.Talrebex6_AltUSBName));
            if (logger == null || device.OpenBySerialNumber(logger.SerialNumber) != FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }
            device.SetBaudRate(BaudRate);
            device.SetTimeouts(ReadTimeout, WriteTimeout);
            _Device = device;
            _Running = true;
            _Thread = new Thread(Run);
            _Thread.IsBackground = true;
            _Thread.Start();
            return true;
        }

        public void Close()
        {
            lock (_Requests)
            {
                // Cleared under the lock while PulseAll wakes the worker, so a worker waiting on
                // an empty queue sees the flag and returns.
                _Running = false;
                Monitor.PulseAll(_Requests);
            }
            if (_Thread != null)
            {
                // Join waits for a transaction in progress to finish, so the device is closed only
                // after the worker has stopped using it; closing it first would pull the port out
                // from under Transact. Requests still queued stay in the list, unsent.
                _Thread.Join();
                _Thread = null;
            }
            if (_Device != null)
            {
                _Device.Close();
                _Device = null;
            }
        }

        private void Run()
        {
            while (true)
            {
                InterfaceRequest r;
                lock (_Requests)
                {
                    while (_Running && _Requests.Count == 0)
                    {
                        Monitor.Wait(_Requests);
                    }
                    if (!_Running)
                    {
                        return;
                    }
                    r = _Requests[0];
                    _Requests.RemoveAt(0);
                }

                Result result = Transact(r);
                Count(result);
                if (result == Result.OK)
                {
                    r.attempt = 0;
                    _FailCount = 0;
                    r.onfinish(0);
                    if (r.repeat)
                    {
                        // Repeat requests cycle: after each success a repeat request goes to the
                        // back, behind everything queued meanwhile. A non-repeat request is
                        // dropped once its onfinish has run.
                        InsertAtEnd(r);
                    }
                }
                else
                {
                    r.attempt++;
                    _FailCount = r.attempt;
                    // onfinish returning 0 asks for a retry at the back of the queue, and any
                    // other value gives up. For example, three failures in a row call onfinish
                    // with 1, 2 and 3; if the third call returns non-zero, the request is dropped.
                    if (r.onfinish(r.attempt) == 0)
                    {
                        InsertAtEnd(r);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the request's frame and reads the reply; a read's registers go into data1.
        /// </summary>
        private Result Transact(InterfaceRequest r)
        {
            byte[] frame;
            int length;
            if (r.command == (UInt16)InterfaceRequestCommand.ReadMFHolding)
            {
                // The function 3 request is 8 bytes: slave, function, start address, register
                // count and CRC. The reply is slave, function, byte count, two bytes per register
                // and CRC, so 4 registers expect 5 + 8 = 13 bytes.
                frame = new byte[8];
                SetWord(frame, 2, r.address1);
                SetWord(frame, 4, r.quantity1);
                length = 5 + r.quantity1 * 2;
            }
            else if (r.command == (UInt16)InterfaceRequestCommand.WriteSingleRegister)
            {
                frame = new byte[8];
                SetWord(frame, 2, r.address2);
                // Function 6 sends register 0 of data2 as the value, and the reply echoes the
                // 8-byte request.
                SetWord(frame, 4, Register(r.data2, r.index2, 0));
                length = 8;
            }
            else
            {
                // Every other command code is built as function 16: slave, function, address,
                // count, byte count, data and CRC. For example, 3 registers make 9 + 6 = 15 bytes,
                // with frame[6] = 6. The reply is 8 bytes.
                frame = new byte[9 + r.quantity2 * 2];
                SetWord(frame, 2, r.address2);
                SetWord(frame, 4, r.quantity2);
                frame[6] = (byte)(r.quantity2 * 2);
                for (int k = 0; k < r.quantity2; k++)
                {
                    SetWord(frame, 7 + k * 2, Register(r.data2, r.index2, k));
                }
                length = 8;
            }
            frame[0] = r.slave;
            frame[1] = (byte)r.command;
            // The CRC covers everything before the last two bytes and is stored low byte first,
            // unlike the register words.
            UInt16 crc = Crc(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);

            UInt32 written = 0;
            if (_Device.Write(frame, frame.Length, ref written) != FTDI.FT_STATUS.FT_OK)
            {
                return Result.UnknownError;
            }
            byte[] reply = new byte[length];
            UInt32 read = 0;
            if (_Device.Read(reply, (UInt32)length, ref read) != FTDI.FT_STATUS.FT_OK)
            {
                return Result.UnknownError;
            }

            // An exception reply is 5 bytes (slave, function with the top bit set, code, CRC),
            // shorter than any expected length. It is therefore tested before the length check, or
            // it would be counted as a Timeout.
            if (read >= 5 && reply[0] == r.slave && reply[1] == (r.command | 0x80) && CrcMatches(reply, 5))
            {
                return Result.Exception;
            }
            if (read < length)
            {
                return Result.Timeout;
            }
            if (!CrcMatches(reply, length))
            {
                return Result.CRCMismatch;
            }
            if (reply[0] != r.slave || reply[1] != r.command)
            {
                return Result.ReplyMismatch;
            }
            if (r.command == (UInt16)InterfaceRequestCommand.ReadMFHolding)
            {
                // The byte count must equal twice the registers asked for, or the copy below would
                // misplace data.
                if (reply[2] != r.quantity1 * 2)
                {
                    return Result.ReplyMismatch;
                }
                for (int k = 0; k < r.quantity1; k++)
                {
                    // Modbus sends each register high byte first, and the swap stores it low byte
                    // first as the request layout needs. For example, register 0x1234 arrives as
                    // 0x12, 0x34 at reply[3] and reply[4], and lands as 0x34, 0x12 in data1.
                    r.data1[r.index1 + k * 2] = reply[4 + k * 2];
                    r.data1[r.index1 + k * 2 + 1] = reply[3 + k * 2];
                }
            }
            return Result.OK;
        }

        private void Count(Result result)
        {
            if (result == Result.OK)
            {
                Diagnostics.GoodCommCount++;
                Diagnostics.BadInARowCount = 0;
                return;
            }
            Diagnostics.BadCommCount++;
            Diagnostics.BadInARowCount++;
            // Exactly one detail counter grows per failure, so the detail counters sum to
            // BadCommCount since the last Reset.
            if (result == Result.Timeout)
                Diagnostics.TimeoutCount++;
            else if (result == Result.CRCMismatch)
                Diagnostics.CRCMismatchCount++;
            else if (result == Result.ReplyMismatch)
                Diagnostics.ReplyMismatchCount++;
            else if (result == Result.Exception)
                Diagnostics.ExceptionCount++;
            else
                Diagnostics.UnknownErrorCount++;
        }

        /// <summary>
        /// Register k of a buffer: data[index + 2k] is its low byte, data[index + 2k + 1] its high.
        /// </summary>
        private static UInt16 Register(byte[] data, int index, int k)
        {
            return (UInt16)(data[index + k * 2] | (data[index + k * 2 + 1] << 8));
        }

        /// <summary>
        /// Modbus sends a register high byte first.
        /// </summary>
        private static void SetWord(byte[] frame, int offset, UInt16 value)
        {
            frame[offset] = (byte)(value >> 8);
            frame[offset + 1] = (byte)value;
        }

        /// <summary>
        /// True when the last two bytes of the frame's first length bytes hold the CRC of the rest,
        /// low byte first.
        /// </summary>
        private static bool CrcMatches(byte[] frame, int length)
        {
            UInt16 crc = Crc(frame, length - 2);
            return frame[length - 2] == (byte)crc && frame[length - 1] == (byte)(crc >> 8);
        }

        /// <summary>
        /// Modbus CRC-16: polynomial 0xA001 (reflected 0x8005), starting from 0xFFFF.
        /// </summary>
        private static UInt16 Crc(byte[] frame, int length)
        {
            UInt16 crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= frame[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 1) != 0)
                    {
                        crc = (UInt16)((crc >> 1) ^ 0xA001);
                    }
                    else
                    {
                        crc = (UInt16)(crc >> 1);
                    }
                }
            }
            return crc;
        }
    }
}
