/*
 * Drives the update of catalogue data and ads on top of GenericAdminWrapper. At construction it
 * creates a RestClient for the back-office API URL with a JSON deserializer, plus an UpdateManager
 * that installs fetched updates and records a status. UpdateModule fetches data changed since the
 * stored timestamp. On success it also fetches ads since their own timestamp and installs both;
 * otherwise it returns the server's error code.
 */
using System;
using System.Linq;
using Selrolio.Data.Configuration.Context;
using Selrolio.Data.Configuration.Domain;
using Selrolio.Data.Configuration.Services;
using Selrolio.Data.Updates.Requests;
using Selrolio.Data.Updates.UpdateModel;
using Bellabex.Modules;
using Bellabex.Modules.GenericAdmin;
using Bellabex.Modules.GenericAdmin.UpdateModel;
using RestSharp;
using RestSharp.Serialization.Json;

namespace Selrolio.Data.Updates
{
#pragma warning disable CS1591 // Code non documenté

    public class UpdateWrapper : GenericAdminWrapper
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the URL is already set when
        /// RestClient is created.
        /// </summary>
        private string _apiUrl = BackOfficeApi.Url;

        public RestClient RestClient { get; }

        private UpdateManager _manager;
        public UpdateManager Manager { 
            get { return this._manager; }
            set { this._manager = value; }
        }

        public UpdateWrapper()
        {
            RestClient = new RestClient(_apiUrl);
            RestClient.AddHandler("application/json", new JsonDeserializer());

            _manager = new UpdateManager();
            
        }

        /// <summary>
        /// Ensures a Settings row exists, inserting one with timestamp 0 when the table is empty,
        /// and returns true whatever it finds. More than one row makes SingleOrDefault throw.
        /// </summary>
        public bool HasUpdates()
        {

            var settings = new Settings() { LastUpdateTimeStamp = 0 };
            using (var context = new SelrolioContext())
            {
                if (context.Settings.SingleOrDefault() == null)
                    context.Settings.Add(settings);
                context.SaveChanges();
            }

            return true;
        }

        public UpdateError UpdateModule(SelrolioUpdateParameters args, string licenceKey, string apiKey)
        {
            try
            {
                var genericResponse = base.UpdateDatas(RestClient, SettingsService.GetTimestamp(), apiKey);

                if (genericResponse.Data.Success)
                {
                    // Ads are requested only after the data call succeeds, and both results are
                    // installed together.
                    var adsResponse = Bellabex.Modules.Ads.AdsWrapper.UpdateAds(SettingsService.GetPubTimestamp(),licenceKey);
                    _manager.InstallUpdates(genericResponse.Data, adsResponse, licenceKey, apiKey);

                    return new UpdateError();
                }

                // On a reported failure, the status is set to error and the base class turns the
                // code into a message.
                _manager.UpdateStatus = EUpdateStatus.UpdateDataError;
                return new UpdateError()
                {
                    Code = genericResponse.Data.Code,
                    Message = base.ManageCodeError(genericResponse.Data.Code),
                    Success = genericResponse.Data.Success
                };
            }
            catch (Exception)
            {
                // Any exception, whether from the data call, the ads call or installation, is
                // reported as NoNetwork with the status set to error.
                _manager.UpdateStatus = EUpdateStatus.UpdateDataError;
                return new UpdateError()
                {
                    Code = EErrorCodes.NoNetwork,
                   Success = false
                };
            }
        }

    }
}
