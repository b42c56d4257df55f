using System.Collections.Generic;
using Bellabex.Modules.Ads.Model;
using Bellabex.Modules.GenericAdmin.UpdateModel;
using Bellabex.Modules.GenericAdmin.UpdateModel.Dataset;
using Bellabex.Modules.GenericAdmin.UpdateModel.Taxonomy;

namespace Bellabex.Modules.GenericAdmin
{
    /// <summary>
    /// The back office's answer to an update request: what changed after the timestamp sent, and
    /// the timestamp to send next time.
    /// </summary>
    public class GenericResponse
    {
        public bool Success { get; set; }
        public EErrorCodes Code { get; set; }
        public long Timestamp { get; set; }
        public GenericUpdates Updates { get; set; }
    }

    public class GenericUpdates
    {
        /// <summary>
        /// The media files to download.
        /// </summary>
        public List<MediaObjectResponse> FileUpdates { get; set; }
        public List<MediaObjectResponse> Medias { get; set; }
        public List<TaxonomyResponse> Taxonomies { get; set; }
        public List<OptionResponse> Options { get; set; }
        public List<OptionValueResponse> OptionValues { get; set; }
        public List<ItemsResponse> Items { get; set; }
        public DataSetResponse Dataset { get; set; }
        public List<AdResponse> Ads { get; set; }
    }

    /// <summary>
    /// The answer to an update check.
    /// </summary>
    public class CheckUpdateResponse
    {
        public bool HasUpdates { get; set; }
    }
}
