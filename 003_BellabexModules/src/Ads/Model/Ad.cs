namespace Bellabex.Modules.Ads.Model
{
    /// <summary>
    /// An advertisement: its picture or video in the data folder and the page it opens.
    /// </summary>
    public class Ad
    {
        public int Id { get; set; }
        public string MediaPath { get; set; }
        public string Url { get; set; }
        public string Title { get; set; }
    }
}
