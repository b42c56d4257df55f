using Bellabex.Modules.GenericAdmin;
using RestSharp;

namespace Bellabex.Modules.Ads
{
    /// <summary>
    /// Asks the back office for ads, identified by the licence key.
    /// </summary>
    public static class AdsWrapper
    {
        /// <summary>
        /// No answer counts as no update.
        /// </summary>
        public static CheckUpdateResponse CheckUpdateAds(long pubTimestamp, string licenceKey)
        {
            return new RestClient(BackOfficeApi.Url).Execute<CheckUpdateResponse>(BackOfficeApi.CreateRequest(BackOfficeApi.CheckAdsResource, pubTimestamp, BackOfficeApi.LicenceKeyParameter, licenceKey)).Data ?? new CheckUpdateResponse();
        }

        public static GenericResponse UpdateAds(long pubTimestamp, string licenceKey)
        {
            return new RestClient(BackOfficeApi.Url).Execute<GenericResponse>(BackOfficeApi.CreateRequest(BackOfficeApi.AdsResource, pubTimestamp, BackOfficeApi.LicenceKeyParameter, licenceKey)).Data;
        }
    }
}
