/*
 * Entity holding one text in one culture under a database key, built either empty or from one of
 * two remote response types carrying a locale and a value.
 */
using System.ComponentModel.DataAnnotations;
using RestSharp.Deserializers;

namespace Selrolio.Data.Configuration.Domain
{
    [System.Serializable]
    public class LocalizedText
    {
        [Key]
        public int Id { get; set; }
        public string Culture { get; set; }
        /// <summary>
        /// Remote JSON names this field "value".
        /// </summary>
        [DeserializeAs(Name = "value")]
        public string Text { get; set; }

        public LocalizedText(){}

        public LocalizedText(Bellabex.Modules.GenericAdmin.UpdateModel.LocalizedTextResponse localizedTextResponse)
        {
            Culture = localizedTextResponse.Locale;
            Text = localizedTextResponse.Value;
        }

        public LocalizedText(Bellabex.Modules.GenericAdmin.UpdateModel.Dataset.ValueResponse valueResponse)
        {
            Culture = valueResponse.Locale;
            Text = valueResponse.Value;
        }
    }
}
