// Stand-in for the vendor SDK ten_lira_sdk_cs and the hardware behind it: only the calls that src/ makes.

namespace ten_lira_sdk_cs
{
    /// <summary>
    /// Hands out proxies; every proxy reaches SimulatedHost.Current.
    /// </summary>
    public static class TenLiraSDKInterface
    {
        public static ITenLiraLibSDKProxy GetTLSDKInterfaceProxy()
        {
            return new TenLiraLibSDKProxy();
        }
    }
}
