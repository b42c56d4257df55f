using System.Collections.Generic;
using Bellabex.Modules.GenericAdmin.UpdateModel.Dataset;
using Bellabex.Modules.GenericAdmin.UpdateModel.Items;
using Bellabex.Modules.GenericAdmin.UpdateModel.Taxonomy;

namespace Bellabex.Modules.GenericAdmin.UpdateModel
{
    /// <summary>
    /// A text in one locale, as the back office sends it.
    /// </summary>
    public class LocalizedTextResponse
    {
        public string Locale { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// A named field of a term, an item or the dataset, with its values per locale.
    /// </summary>
    public class AttributeResponse
    {
        public string Field { get; set; }
        public List<ValueResponse> Values { get; set; }
    }

    /// <summary>
    /// A media file to download: Size is its length in bytes.
    /// </summary>
    public class MediaObjectResponse
    {
        public int Id { get; set; }
        public string Url { get; set; }
        public long Size { get; set; }
    }

    /// <summary>
    /// A reference from an item or the dataset to a media file.
    /// </summary>
    public class MediaResponse
    {
        public MediaObjectResponse Media { get; set; }
    }

    public class OptionResponse
    {
        public int Id { get; set; }
        public string Picto { get; set; }
        public bool Deleted { get; set; }
        public List<LocalizedTextResponse> Titles { get; set; }
        public List<LocalizedTextResponse> Questions { get; set; }
    }

    public class OptionValueResponse
    {
        public int Id { get; set; }
        public int OptionId { get; set; }
        public string Picto { get; set; }
        public bool Deleted { get; set; }
        public List<LocalizedTextResponse> Titles { get; set; }
    }

    public class ItemsResponse
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public bool Deleted { get; set; }
        public List<int> Terms { get; set; }
        public List<LocalizedTextResponse> Titles { get; set; }
        public List<AttributeResponse> Attributes { get; set; }
        public List<MediaResponse> Medias { get; set; }
        public List<OptionItemReponse> Options { get; set; }
    }

    public enum EUpdateStatus
    {
        None,
        Error,
        Completed,
        UpdateDataError
    }
}

namespace Bellabex.Modules.GenericAdmin.UpdateModel.Items
{
    /// <summary>
    /// An option group of an item: the ids of its option values.
    /// </summary>
    public class OptionItemReponse
    {
        public bool IsMandatory { get; set; }
        public bool IsMultiple { get; set; }
        public List<int> Values { get; set; }
    }
}

namespace Bellabex.Modules.GenericAdmin.UpdateModel.Dataset
{
    public class ValueResponse
    {
        public string Locale { get; set; }
        public string Value { get; set; }
    }

    public class LocaleResponse
    {
        public string Code { get; set; }
    }

    /// <summary>
    /// The settings of the whole catalogue.
    /// </summary>
    public class DataSetResponse
    {
        public List<AttributeResponse> Attributes { get; set; }
        public List<LocaleResponse> Locales { get; set; }
        public string DefaultLocale { get; set; }
        public List<MediaResponse> Medias { get; set; }
    }
}

namespace Bellabex.Modules.GenericAdmin.UpdateModel.Taxonomy
{
    public class TermReponse
    {
        public int Id { get; set; }
        public int? Parent { get; set; }
        public int Order { get; set; }
        public string Picto { get; set; }
        public bool Deleted { get; set; }
        public List<LocalizedTextResponse> Titles { get; set; }
        public List<AttributeResponse> Attributes { get; set; }
    }

    public class TaxonomyResponse
    {
        public string Name { get; set; }
        public List<TermReponse> Terms { get; set; }
    }
}
