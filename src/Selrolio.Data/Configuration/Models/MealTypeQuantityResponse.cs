/*
 * Plain pair of a Meal_type number and its Quantity.
 */
namespace Selrolio.Data.Configuration.Models
{
    public class MealTypeQuantityResponse
    {
        public int Meal_type { get; set; }
        public int Quantity { get; set; }
    }
}
