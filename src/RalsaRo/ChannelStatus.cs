/*
 * Per-channel reading state; its ToString name goes into GraphPoint.Status.
 */
namespace RalsaRo
{
    public enum ChannelStatus
    {
        OK,
        Error,
        OverRange,
        UnderRange
    }
}
