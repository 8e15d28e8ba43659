using System;

namespace Lormemex.Models
{
    /// <summary>
    /// One sample of the six channels: the time in seconds since 1970, each channel's reading in
    /// °C and its ChannelStatus name ("OK" is drawn).
    /// </summary>
    public class GraphPoint
    {
        public UInt32 PointTime;
        public float[] PointValue = new float[6];
        public string[] Status = new string[6];
    }
}
