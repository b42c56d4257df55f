/*
 * Bindable view model for application settings: cultures, keys, about text, background path, admin
 * password and two timestamps, each raising PropertyChanged only when the value changes.
 */
using System.Collections.Generic;
using Prism.Mvvm;

namespace Selrolio.Data.Configuration.Models
{
    public class SettingsModel : BindableBase
    {
        private string _defaultCulture;
        private List<string> _availableCultures;
        private string _apiKey;
        private string _licenceKey;
        private int _id;
        private ICollection<LocalizedTextModel> _about;
        private long _lastUpdateTimeStamp;
        private long _lastPubTimeStamp;
        private string _backgroundPath;
        private string _adminPassword;

        public int Id { get { return _id; } set { SetProperty(ref _id, value); } }
        public long LastUpdateTimeStamp { get { return _lastUpdateTimeStamp; } set { SetProperty(ref _lastUpdateTimeStamp, value); } }
        /// <summary>
        /// LastPubTimestamp reads and writes _lastPubTimeStamp; the names differ only in case.
        /// </summary>
        public long LastPubTimestamp { get { return _lastPubTimeStamp; } set { SetProperty(ref _lastPubTimeStamp, value); } }
        public string BackgroundPath { get { return _backgroundPath; } set { SetProperty(ref _backgroundPath, value); } }
        public string AdminPassword { get { return _adminPassword; } set { SetProperty(ref _adminPassword, value); } }

        /// <summary>
        /// ApiToken is backed by the _apiKey field.
        /// </summary>
        public string ApiToken { get{ return _apiKey;} set { SetProperty(ref _apiKey, value);} }
        public string DefaultCulture { get{ return _defaultCulture;} set { SetProperty(ref _defaultCulture, value);} }
        /// <summary>
        /// Adding to this list raises no notification; only assigning a new list does.
        /// </summary>
        public List<string> AvailableCultures { get{ return _availableCultures;} set { SetProperty(ref _availableCultures, value);} }
        public string LicenceKey { get{ return _licenceKey;} set { SetProperty(ref _licenceKey, value);} }
        public ICollection<LocalizedTextModel> About { get { return _about; } set { SetProperty(ref _about, value); } }
    }
}
