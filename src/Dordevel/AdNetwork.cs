namespace Dordevel
{
    public enum AdNetwork
    {
        Admob,
        Mopub,
        HyperMX,
        DordevelAds
    }
}
