/*
 * Hands out one lazily created wrapper per ad network, DordevelAds or Mopub, and maps any other
 * value to a shared DummyNetwork. Repeated calls return the same instance, so flags and event
 * subscriptions held by a wrapper persist between lookups.
 */
namespace Dordevel
{
    public static class NetworksFactory
    {
        private static DummyNetwork instanceDummyNetwork;
        private static DordevelNetwork instanceDordevelAds;
        private static MopubNetwork instanceMopubNetwork;

        public static NetworkSingleton GetWrapperFor(AdNetwork network)
        {
            switch (network)
            {
                case AdNetwork.DordevelAds:
                    return instanceDordevelAds ?? (instanceDordevelAds = new DordevelNetwork());
                case AdNetwork.Mopub:
                    return instanceMopubNetwork ?? (instanceMopubNetwork = new MopubNetwork());
                default:
                    return GetDummy();
            }
        }

        public static NetworkSingleton GetDummy()
        {
            return instanceDummyNetwork ?? (instanceDummyNetwork = new DummyNetwork());
        }

    }
}
