using System.Collections.Generic;
using System.Linq;
using Bellabex.Modules.GenericAdmin.UpdateModel;
using Bellabex.Modules.GenericAdmin.UpdateModel.Taxonomy;

namespace Bellabex.Modules.GenericAdmin.Tools
{
    /// <summary>
    /// Look-ups in the back office's update answers.
    /// </summary>
    public static class GenericUpdateUtils
    {
        public static bool IsSameAttributeField(AttributeResponse attribute, string fieldName)
        {
            return attribute != null && attribute.Field == fieldName;
        }

        /// <summary>
        /// A media is updated when the answer's media list holds it.
        /// </summary>
        public static bool IsMediaUpdated(List<MediaObjectResponse> medias, int mediaId)
        {
            return medias != null && medias.Any(m => m.Id == mediaId);
        }

        public static MediaObjectResponse FindImageDetailsById(List<MediaObjectResponse> medias, int id)
        {
            return medias?.FirstOrDefault(m => m.Id == id);
        }

        public static TaxonomyResponse FindTaxonomieByName(IEnumerable<TaxonomyResponse> taxonomies, string name)
        {
            return taxonomies?.FirstOrDefault(t => t.Name == name);
        }

        /// <summary>
        /// Reads a list written as text, such as ["1","2"] or 1,2.
        /// </summary>
        public static IEnumerable<string> GetStringArrayValue(string value)
        {
            return (value ?? "").Trim('[', ']', ' ').Split(',').Select(v => v.Trim(' ', '"')).Where(v => v.Length > 0);
        }
    }
}
