using System.Configuration;
using RestSharp;

namespace Bellabex.Modules.GenericAdmin
{
    /// <summary>
    /// Where the back office is and how its requests are named: every request is a GET with the
    /// last update timestamp and a key as query parameters.
    /// </summary>
    public static class BackOfficeApi
    {
        /// <summary>
        /// The appSettings key that points the program at another back office.
        /// </summary>
        public const string UrlSetting = "BackOfficeUrl";
        public const string DefaultUrl = "https://service.example/api/";

        public const string CheckUpdatesResource = "updates/check";
        public const string UpdatesResource = "updates";
        public const string CheckAdsResource = "ads/check";
        public const string AdsResource = "ads";

        public const string TimestampParameter = "timestamp";
        public const string ApiKeyParameter = "apiKey";
        public const string LicenceKeyParameter = "licenceKey";

        public static string Url => ConfigurationManager.AppSettings[UrlSetting] ?? DefaultUrl;

        public static RestRequest CreateRequest(string resource, long timestamp, string keyParameter, string key)
        {
            var request = new RestRequest(resource, Method.GET);
            request.AddQueryParameter(TimestampParameter, timestamp.ToString());
            request.AddQueryParameter(keyParameter, key ?? "");
            return request;
        }
    }
}
