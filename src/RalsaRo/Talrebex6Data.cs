/*
 * Plain holders for the logger's memory blocks, one class per block at the address in its summary,
 * with no behaviour of their own. Width matters: each UInt16 field matches one 16-bit Modbus
 * register, while float and UInt32 fields are 32 bits wide, twice that. Every array is created at
 * its fixed length, so a reader can index it without a null check.
 */
using System;

namespace RalsaRo
{
    /// <summary>
    /// Live readings of the Talrebex 6, from the read memory at 0x0200.
    /// </summary>
    public class talrebex6_wr_t
    {
        /// <summary>
        /// Six entries, one per channel index 0 to 5.
        /// </summary>
        public float[] T_IN = new float[6];
        public float[] T_n_1 = new float[6];
        public float[] T_MATHS = new float[6];
        /// <summary>
        /// Four entries, not six, so valid indexes are 0 to 3; a loop over six channels must not
        /// use its index here.
        /// </summary>
        public float[] T_CJ = new float[4];
        public float[] V_CJ = new float[4];
        public float[] V_IN = new float[4];
        public float[] V_IN_CAL = new float[4];
        public float[] V_IN_COMP = new float[4];
        /// <summary>
        /// Two entries, indexes 0 and 1.
        /// </summary>
        public float[] R_IN = new float[2];
        public float[] R_IN_CAL = new float[2];
        public float[] T_MAX = new float[6];
        public float[] T_MIN = new float[6];
        public float[] T_AVG = new float[6];
        public float[] Q = new float[6];
        public float[] T_STD = new float[6];
        public float[] T_DISP = new float[6];
        /// <summary>
        /// Single values for the whole logger rather than per channel.
        /// </summary>
        public float V_BATT;
        public UInt32 ChannelNo;
        public UInt32 ChannelSetNo;
    }

    /// <summary>
    /// Settings of the Talrebex 6, from 0x0000.
    /// </summary>
    public class talrebex6_s_t
    {
        /// <summary>
        /// 32-bit, unlike the UInt16 fields that follow.
        /// </summary>
        public UInt32 SamplePeriod;
        public UInt32 NoOfSamples;
        public UInt16 daPrimed;
        public UInt16 daHours;
        public UInt16 daMins;
        public UInt16 daSecs;
        public UInt16 daDay;
        public UInt16 daMonth;
        public UInt16 daYear;
        public UInt16 AlarmLog;
        /// <summary>
        /// Per-channel settings, six entries each like the float arrays below.
        /// </summary>
        public UInt16[] DisplayTemp = new UInt16[6];
        public UInt16[] DisplayInterval = new UInt16[6];
        public UInt16[] ColdJunction = new UInt16[6];
        public UInt16 GraphData1;
        public UInt16 GraphData2;
        public UInt32 GraphInterval;
        public UInt16 PowerSavingEnable;
        public UInt16 MaxTimeSinceTouch;
        public UInt16 DegC;
        public UInt16 LanguageSetting;
        public UInt16 Hours;
        public UInt16 Mins;
        public UInt16 Secs;
        public UInt16 Day;
        public UInt16 Month;
        public UInt16 Year;
        public UInt16[] ChannelType = new UInt16[6];
        public UInt16[] ChannelMaths = new UInt16[6];
        public float[] Setpoint1 = new float[6];
        public float[] Setpoint2 = new float[6];
        public float[] Hysteresis1 = new float[6];
        public float[] Hysteresis2 = new float[6];
        public UInt16[] AlarmStatus1 = new UInt16[6];
        public UInt16[] AlarmStatus2 = new UInt16[6];
        public float[] UserGain = new float[6];
        public float[] UserOffset = new float[6];
    }

    /// <summary>
    /// Alarm trigger flags of the Talrebex 6, from 0x105C.
    /// </summary>
    public class talrebex6_dr_t
    {
        /// <summary>
        /// Six flags per array, indexed by channel.
        /// </summary>
        public UInt16[] Alarm1Triggered = new UInt16[6];
        public UInt16[] Alarm2Triggered = new UInt16[6];
    }

    /// <summary>
    /// Calibration and serial number of the Talrebex 6, from 0x0090.
    /// </summary>
    public class talrebex6_cal_t
    {
        /// <summary>
        /// Four single floats, followed by four six-entry arrays.
        /// </summary>
        public float ttGainx;
        public float ttOffsetx;
        public float ttGainy;
        public float ttOffsety;
        public float[] Gain = new float[6];
        public float[] Offset = new float[6];
        public float[] Gain32 = new float[6];
        public float[] Offset32 = new float[6];
        /// <summary>
        /// The only integer in the block; every other field is a float.
        /// </summary>
        public UInt32 SerialNo;
    }
}
