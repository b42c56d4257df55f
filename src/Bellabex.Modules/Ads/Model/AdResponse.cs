using Bellabex.Modules.GenericAdmin.UpdateModel;

namespace Bellabex.Modules.Ads.Model
{
    /// <summary>
    /// An ad as the back office sends it, with the media file to download.
    /// </summary>
    public class AdResponse
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public bool Deleted { get; set; }
        public MediaObjectResponse Media { get; set; }
    }
}
