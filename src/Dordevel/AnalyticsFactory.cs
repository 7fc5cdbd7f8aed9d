/*
 * Maps an analytics network to a lazily created, process-wide wrapper, so repeated lookups for
 * Amplitude or Dordevel return the same object and share its isInited state.
 */
namespace Dordevel
{
    using UnityEngine;

    public class AnalyticsFactory : MonoBehaviour
    {
        private static DummyNetwork instanceDummyNetwork;
        private static AmplitudeAnalytics instanceAmplitudeAnalytics;
        private static DordevelAnalytics instanceDordevelAnalytics;

        public static AbstractAnalytics GetWrapperFor(AnalyticsNetwork network)
        {
            switch (network)
            {
                case AnalyticsNetwork.Amplitude:
                    return instanceAmplitudeAnalytics ?? (instanceAmplitudeAnalytics = new AmplitudeAnalytics());
                case AnalyticsNetwork.Dordevel:
                    return instanceDordevelAnalytics ?? (instanceDordevelAnalytics = new DordevelAnalytics());
                // Any other network, Kochava included, falls back to GetDummy, which returns null.
                default:
                    return GetDummy();
            }
        }

        public static AbstractAnalytics GetDummy()
        {
            return null;
        }
    }
}
