using System.Collections.Generic;
using Norbezo.Localization;
using Norbezo.Models;

namespace Launcher.Core.DataManagers
{
    /// <summary>
    /// The launcher's settings kept in config.xml (password, idle time, languages) and its logo and
    /// background pictures.
    /// </summary>
    public class GlobalSettings
    {
        private ELanguage _currentLanguage;

        public static GlobalSettings Instance { get; } = new GlobalSettings();

        public byte[] Password { get; set; }

        /// <summary>
        /// Idle time in seconds.
        /// </summary>
        public int IdleTimer { get; set; }

        public List<ELanguage> AvailableLanguages { get; } = new List<ELanguage>();

        /// <summary>
        /// The language of the texts shown; changing it changes the user interface culture.
        /// </summary>
        public ELanguage CurrentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                _currentLanguage = value;
                ResourceManagerService.ChangeLocale(CultureName(value));
            }
        }

        public ELanguage DefaultLanguage { get; set; }

        public string LogoPath { get; set; }

        public string BackgroundPath { get; set; }

        private static string CultureName(ELanguage language)
        {
            switch (language)
            {
                case ELanguage.English:
                    return "en-GB";
                case ELanguage.German:
                    return "de-DE";
                case ELanguage.Italian:
                    return "it-IT";
                default:
                    return "fr-FR";
            }
        }
    }
}
