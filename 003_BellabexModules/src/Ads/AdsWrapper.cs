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
            return new RestClient(BackOfficeApi.Url).Execute<CheckUpdateResponse>(CreateRequest(BackOfficeApi.CheckAdsResource, pubTimestamp, licenceKey)).Data ?? new CheckUpdateResponse();
        }

        public static GenericResponse UpdateAds(long pubTimestamp, string licenceKey)
        {
            return new RestClient(BackOfficeApi.Url).Execute<GenericResponse>(CreateRequest(BackOfficeApi.AdsResource, pubTimestamp, licenceKey)).Data;
        }

        private static RestRequest CreateRequest(string resource, long pubTimestamp, string licenceKey)
        {
            var request = new RestRequest(resource, Method.GET);
            request.AddQueryParameter(BackOfficeApi.TimestampParameter, pubTimestamp.ToString());
            request.AddQueryParameter(BackOfficeApi.LicenceKeyParameter, licenceKey ?? "");
            return request;
        }
    }
}
