/*
 * Builds a menu combination from a taxonomy term response and removes its dependent rows again.
 * UpdateCombinationMenu takes the id from the response and the name from the caller. It reads the
 * price attribute and a JSON list of meal-type quantities, and turns each entry into a detail row
 * that points at a category loaded through the context. ClearCombinationMenu marks the names and
 * details for deletion in that same context and unlinks the products.
 */
using Selrolio.Data.Configuration.Context;
using Bellabex.Modules.GenericAdmin.Tools;
using Bellabex.Modules.GenericAdmin.UpdateModel.Taxonomy;
using Selrolio.Data.Utils;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System;
using Selrolio.Data.Configuration.Models;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace Selrolio.Data.Configuration.Domain
{
    [Serializable]
    public class MenuCombination
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public double Price { get; set; }
        public virtual ICollection<CombinationDetails> Details { get; set; }
        public virtual ICollection<LocalizedText> Name { get; set; }
        public virtual ICollection<Product> Products { get; set; }
        /// <summary>
        /// Attributes other than price and meal-type quantities are ignored. If either attribute is
        /// absent, Price or Details keeps its earlier value, while Products is replaced by an empty
        /// list on every call.
        /// </summary>
        public void UpdateCombinationMenu(SelrolioContext selrolioContext ,TermReponse termResponse ,ICollection<LocalizedText> name)
        {
            Name = name;
            Id = termResponse.Id;
            Products = new List<Product>();
            foreach(var d in termResponse.Attributes)
            {
                if (GenericUpdateUtils.IsSameAttributeField(d, ApiFields.ITEM_TYPE_PRICE))
                {
                   // Only the first value is read, and it must exist. The fixed en-US culture
                   // makes "1,234.50" parse as 1234.5 whatever the server culture is.
                   Price  = double.Parse(d.Values[0].Value, NumberStyles.Number, CultureInfo.CreateSpecificCulture("en-US"));
                }else if (GenericUpdateUtils.IsSameAttributeField(d, ApiFields.ITEM_TYPE_MEALTYPEQUANTITIES))
                {
                    List<MealTypeQuantityResponse> mealTypesQuantites = JsonConvert.DeserializeObject<List<MealTypeQuantityResponse>>(d.Values[0].Value);
                    // The new list does not remove the previous detail rows from the context;
                    // ClearCombinationMenu is what hands them over for deletion.
                    Details = new List<CombinationDetails>();
                    foreach (var mealTypeQuantityResponse in mealTypesQuantites)
                    {
                        var combinationDetails = new CombinationDetails();
                        Details.Add(combinationDetails);
                        combinationDetails.Category = selrolioContext.Categories
                            .FirstOrDefault(c => c.Id == mealTypeQuantityResponse.Meal_type);
                        combinationDetails.Quantity = mealTypeQuantityResponse.Quantity;
                    }
                }
            } 
        }
        /// <summary>
        /// Name is null-checked but Details is passed straight to RemoveRange; the products stay,
        /// only their links to this combination go.
        /// </summary>
        public void ClearCombinationMenu(SelrolioContext selrolioContext)
        {
            if (Name != null)
            {
                selrolioContext.LocalizedTexts.RemoveRange(Name);
            }
            selrolioContext.CombinationDetails.RemoveRange(Details);
            Products.Clear();
        }
    }
}
