/*
 * Bindable localized string made of an id, a culture name and the text itself, raising change
 * notifications through Prism.
 */
using Prism.Mvvm;
using Selrolio.Data.Configuration.Domain;

namespace Selrolio.Data.Configuration.Models
{
    public class LocalizedTextModel : BindableBase
    {
        private int _id;
        private string _culture;
        private string _text;

        public int Id { get => _id; set => SetProperty(ref _id, value); }


        public string Culture
        {
            get => _culture;
            set => SetProperty(ref _culture, value);
        }

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        /// <summary>
        /// Copies the three fields from a domain LocalizedText; ProductService uses this to build
        /// option names and texts to show.
        /// </summary>
        public LocalizedTextModel(LocalizedText localizedText)
        {
            Id = localizedText.Id;
            Culture = localizedText.Culture;
            Text = localizedText.Text;
        }

        /// <summary>
        /// Leaves every field at its default for callers that fill the properties afterwards.
        /// </summary>
        public LocalizedTextModel()
        {
            
        }
    }
}
