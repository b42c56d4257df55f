/*
 * Bindable record for one ad with an id, a media file path, a link Url and a title; each setter
 * raises PropertyChanged through Prism's SetProperty only when the value changes.
 */
using Prism.Mvvm;

namespace Selrolio.Data.Configuration.Models
{
    public class AdsModel : BindableBase
    {
        private int _id;
        private string _mediaPath;
        private string _url;
        private string _title;

        public int Id { get => _id; set => SetProperty(ref _id, value); }

        public string MediaPath
        {
            get => _mediaPath;
            set => SetProperty(ref _mediaPath, value);
        }

        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
    }
}
