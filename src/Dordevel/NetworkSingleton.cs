/*
 * Base for ad network wrappers. Each getter returns the wrapper itself when it implements that ad
 * kind, otherwise the shared DummyNetwork's, so MopubNetwork.GetNative() yields the dummy and
 * never null.
 */
namespace Dordevel
{
public class NetworkSingleton
{
    public INetworkInterstitial GetInterstitial()
    {
        return this as INetworkInterstitial ?? NetworksFactory.GetDummy().GetInterstitial();
    }

    public INetworkRewarded GetRewarded()
    {
        return this as INetworkRewarded ?? NetworksFactory.GetDummy().GetRewarded();
    }

    public INetworkNative GetNative()
    {
        return this as INetworkNative ?? NetworksFactory.GetDummy().GetNative();
    }
}
}
