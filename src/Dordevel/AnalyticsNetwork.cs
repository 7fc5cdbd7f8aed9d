/*
 * Target network for the SendEvent overloads, which default to Amplitude.
 */
namespace Dordevel
{
    public enum AnalyticsNetwork
    {
        Amplitude,
        Dordevel,
        Kochava
    }
}
