using System.Globalization;

namespace Selrolio.Common.Helpers
{
    public static class PriceExtensions
    {
        /// <summary>
        /// A price as shown to the customer, in euros with two decimals: 12,50 €.
        /// </summary>
        public static string ToPriceFormatted(this double price)
        {
            return price.ToString("0.00", CultureInfo.GetCultureInfo("fr-FR")) + " €";
        }
    }
}
