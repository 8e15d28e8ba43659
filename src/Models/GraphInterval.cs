namespace Lormemex.Models
{
    /// <summary>
    /// The graph intervals, in the order of L_GraphIntervals.
    /// </summary>
    public enum GraphInterval
    {
        OneSecond,
        TenSeconds,
        ThirtySeconds,
        OneMinute,
        TenMinutes,
        ThirtyMinutes,
        OneHour
    }
}
