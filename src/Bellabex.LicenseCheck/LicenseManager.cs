/*
 * All the public overloads funnel into Send with a request path, an optional app id and the
 * unlimited-devices flag. The overloads without a key read the stored launcher key first. Send
 * creates the rights object with its defaults and posts key, app and device to the configured
 * server. It fills the object from the JSON body only on HTTP 200, so any other answer returns the
 * constructor's refused state.
 */
using System;
using System.Configuration;
using System.Net;
using Bellabex.LicenseCheck.Rights;
using Newtonsoft.Json;
using RestSharp;

namespace Bellabex.LicenseCheck
{
    /// <summary>
    /// Subscribes, checks and unsubscribes a licence key on the licence server and fills its answer
    /// (Success, ErrorNumber, ApiToken, RightDetail) into the rights object. Without an answer the
    /// rights stay refused with ErrorNumber -1 (online) or -2 (offline). The forms without a key use
    /// the launcher key stored by <see cref="Utils"/>.
    /// </summary>
    public static class LicenseManager
    {
        // Licence server address (setting LicenceServerUrl), request paths and parameter names.
        private const string ServerUrlSetting = "LicenceServerUrl";
        private const string DefaultServerUrl = "http://licences.bellabex.example/api";
        private const string SubscribePath = "subscribe";
        private const string CheckPath = "check";
        private const string UnSubscribePath = "unsubscribe";
        private const string KeyParameter = "key";
        private const string AppParameter = "app";
        private const string DeviceParameter = "device";
        private const string UnlimitedParameter = "unlimited";

        /// <summary>
        /// Without an app id, the app parameter comes from the rights type's own Id, for example
        /// Dysplay for DysplayRights.
        /// </summary>
        public static T SubscribeTo<T>(string key) where T : GenericRights, new() => Send<T>(SubscribePath, key, null, false);

        public static T SubscribeTo<T>(string key, AppId appId) where T : GenericRights, new() => Send<T>(SubscribePath, key, appId, false);

        public static T SubscribeToUnlimitedDevices<T>(string key) where T : GenericRights, new() => Send<T>(SubscribePath, key, null, true);

        public static T CheckRights<T>(string key) where T : GenericRights, new() => Send<T>(CheckPath, key, null, false);

        /// <summary>
        /// The key comes from the encrypted key file. When none can be read, the empty string is
        /// sent as the key.
        /// </summary>
        public static T CheckRights<T>() where T : GenericRights, new() => Send<T>(CheckPath, Utils.DecryptAndGetLauncherV2Key(), null, false);

        public static T CheckRights<T>(AppId appId) where T : GenericRights, new() => Send<T>(CheckPath, Utils.DecryptAndGetLauncherV2Key(), appId, false);

        public static T UnSubscribeTo<T>(string key) where T : GenericRights, new() => Send<T>(UnSubscribePath, key, null, false);

        public static T UnSubscribeTo<T>() where T : GenericRights, new() => Send<T>(UnSubscribePath, Utils.DecryptAndGetLauncherV2Key(), null, false);

        public static T UnSubscribeTo<T>(AppId appId) where T : GenericRights, new() => Send<T>(UnSubscribePath, Utils.DecryptAndGetLauncherV2Key(), appId, false);

        private static T Send<T>(string path, string key, AppId? appId, bool unlimitedDevices) where T : GenericRights, new()
        {
            // For the shown rights classes, the constructor sets Id, sets ErrorNumber to -1 or -2
            // and sets Success to false. These values remain when no usable answer arrives.
            var rights = new T();
            if (appId.HasValue)
            {
                // An explicit app id replaces the type's default Id, so both the app parameter and
                // the returned object carry it.
                rights.Id = appId.Value;
            }

            var request = new RestRequest(path, Method.POST);
            // A null key is sent as an empty string.
            request.AddParameter(KeyParameter, key ?? string.Empty);
            // The app is sent as the enum name, such as LauncherV2.
            request.AddParameter(AppParameter, rights.Id.ToString());
            // The device is identified by the machine name.
            request.AddParameter(DeviceParameter, Environment.MachineName);
            if (unlimitedDevices)
            {
                request.AddParameter(UnlimitedParameter, "true");
            }

            // The setting is read on every call; without it the built-in default address is used.
            var response = new RestClient(ConfigurationManager.AppSettings[ServerUrlSetting] ?? DefaultServerUrl).Execute(request);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // PopulateObject sets only the properties present in the answer. Missing ones keep
                // their constructor values, such as the demo launcher limits.
                JsonConvert.PopulateObject(response.Content, rights);
            }

            return rights;
        }
    }
}
