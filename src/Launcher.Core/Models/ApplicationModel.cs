using System.Collections.Generic;
using Norbezo.Localization;
using Norbezo.Models;

namespace Launcher.Models
{
    /// <summary>
    /// One application of the launcher, as stored in its folder's settings.xml and pictures.
    /// </summary>
    public class ApplicationModel : LocalizedModel
    {
        private string _appPath;
        private string _pictureLinePath;
        private string _pictureGridPath;
        private bool _isClosable = true;

        public Dictionary<ELanguage, string> LocalizedDescription { get; set; } = new Dictionary<ELanguage, string>();

        public string Description
        {
            get { return Get(LocalizedDescription); }
            set { Set(LocalizedDescription, value, "Description"); }
        }

        /// <summary>
        /// The program started by the tile: an .exe or a .lnk, may begin with a %variable%.
        /// </summary>
        public string AppPath
        {
            get { return _appPath; }
            set { _appPath = value; OnPropertyChanged("AppPath"); }
        }

        public string PictureLinePath
        {
            get { return _pictureLinePath; }
            set { _pictureLinePath = value; OnPropertyChanged("PictureLinePath"); }
        }

        public string PictureGridPath
        {
            get { return _pictureGridPath; }
            set { _pictureGridPath = value; OnPropertyChanged("PictureGridPath"); }
        }

        public bool IsClosable
        {
            get { return _isClosable; }
            set { _isClosable = value; OnPropertyChanged("IsClosable"); }
        }

        /// <summary>
        /// Name of the application's folder in the data folder.
        /// </summary>
        public string NameFolder { get; set; }

        public string ProductName { get; set; }

        public int Order { get; set; }

        public bool IsBellabex { get; set; }

        public bool IsOmnitapps { get; set; }

        public string OmnitappsConfigurationName { get; set; }

        protected override void OnLocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            base.OnLocaleChanged(sender, e);
            OnPropertyChanged("Description");
        }
    }
}
