using obvenor.Config;

namespace obvenor.AdsNetworks
{
    /// <summary>
    /// Decides which of one ad type's networks is asked next, and hears how each ask went.
    /// </summary>
    public interface IAdsShowBehaviour
    {
        void Initialize(AdsNetworkInfo[] networks);
        void ReportNetworkSuccess(AdsNetworkInfo network);
        void ReportNetworkFail(AdsNetworkInfo network);
        AdsNetworkInfo Next();
    }
}
