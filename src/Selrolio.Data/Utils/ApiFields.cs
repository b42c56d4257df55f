/*
 * Gathers string keys as static readonly fields, so callers share one spelling for each field
 * name; the class holds no other state.
 */
namespace Selrolio.Data.Utils
{
    public class ApiFields
    {

        #region Name

        public static readonly string GAMES = "games";
        public static readonly string AFTER_ORDER = "after_order";
        public static readonly string ADMIN_PASSWORD = "admin_password";

        /// <summary>
        /// The value lacks the admin prefix its name carries, so trace uses by the value.
        /// </summary>
        public static readonly string ADMIN_ABOUT = "about";

        public static readonly string ITEM_TYPEMEAL_MEAL = "plat";

        public static readonly string ITEM_TYPE_DESCRIPTION = "description";
        public static readonly string ITEM_TYPE_PRICE = "prix";
        public static readonly string ITEM_TYPE_MEALTYPEQUANTITIES = "meal_type_quantities";
        public static readonly string ITEM_TYPE_SPOTLIGHT = "spotlight";
        /// <summary>
        /// This is a separate key from ITEM_TYPEMEAL_MEAL above, whose value differs.
        /// </summary>
        public static readonly string ITEM_TYPE_MEAL = "type_plat";
        public static readonly string ITEM_TYPE_MENU = "menu";
        #endregion
    }
}
