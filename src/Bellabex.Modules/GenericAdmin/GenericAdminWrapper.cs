/*
 * Sends the two back-office update GETs with the caller's client and API key, and turns error
 * codes into messages.
 */
using RestSharp;

namespace Bellabex.Modules.GenericAdmin
{
    /// <summary>
    /// Asks the back office for catalogue updates, identified by the customer's API key.
    /// </summary>
    public class GenericAdminWrapper
    {
        /// <summary>
        /// No answer counts as no update.
        /// </summary>
        public CheckUpdateResponse CheckUpdate(RestClient client, long timestamp, string apiKey)
        {
            // A missing or unreadable answer gives null Data, which becomes a response with
            // HasUpdates false.
            return client.Execute<CheckUpdateResponse>(BackOfficeApi.CreateRequest(BackOfficeApi.CheckUpdatesResource, timestamp, BackOfficeApi.ApiKeyParameter, apiKey)).Data ?? new CheckUpdateResponse();
        }

        public IRestResponse<GenericResponse> UpdateDatas(RestClient client, long timestamp, string apiKey)
        {
            // The whole response is returned, so the caller can check the status as well as Data.
            return client.Execute<GenericResponse>(BackOfficeApi.CreateRequest(BackOfficeApi.UpdatesResource, timestamp, BackOfficeApi.ApiKeyParameter, apiKey));
        }

        public string ManageCodeError(EErrorCodes code)
        {
            switch (code)
            {
                case EErrorCodes.NoNetwork:
                    return "The back office can't be reached.";
                case EErrorCodes.InvalidKey:
                    return "The back office refused the API key.";
                // Any other code, and any value the two cases don't name, gets the generic
                // message.
                default:
                    return "The back office could not give the update.";
            }
        }
    }
}
