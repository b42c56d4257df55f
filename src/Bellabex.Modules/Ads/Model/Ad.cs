using System.ComponentModel.DataAnnotations.Schema;

namespace Bellabex.Modules.Ads.Model
{
    /// <summary>
    /// An advertisement: its picture or video in the data folder and the page it opens.
    /// </summary>
    public class Ad
    {
        /// <summary>
        /// Ids come from the back office.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public string MediaPath { get; set; }
        public string Url { get; set; }
        public string Title { get; set; }
    }
}
