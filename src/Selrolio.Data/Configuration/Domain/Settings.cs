/*
 * Holds application settings: two long timestamps, a background path, password, API and licence
 * key strings, a default culture with the list of available ones, and localized About texts.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Selrolio.Data.Configuration.Domain
{
    public class Settings
    {
        [Key]
        public int Id { get; set; }
        public long LastUpdateTimeStamp { get; set; }
        public long LastPubTimeStamp { get; set; }
        public string BackgroundPath { get; set; }
        public string AdminPassword { get; set; }
        public string ApiKey { get; set; }
        public string LicenceKey { get; set; }
        public string DefaultCulture { get; set; }
        public List<string> AvailableCultures { get; set; }
        public virtual ICollection<LocalizedText> About { get; set; }
    }
}
