/*
 * Picks the fr-FR text when present, otherwise the first text; an empty collection makes First
 * throw.
 */
using System.Collections.Generic;
using System.Linq;

namespace Selrolio.Data.Configuration.Models
{
    public static class LocalizedTextExtensions
    {
        public static string DefaultValue(this ICollection<LocalizedTextModel> texts)
        {
            return texts.FirstOrDefault(t => t.Culture == "fr-FR")?.Text ?? texts.First().Text;
        }
    }
}
