namespace Selrolio.Data.Navigation.Models
{
    /// <summary>
    /// Page names as string constants. Each value is equal to its field's own name, so using the
    /// constant keeps a page name's spelling in one place.
    /// </summary>
    public static class PageName
    {

        public const string MenuHome = "MenuHome";
        public const string ItemsList = "ItemsList";
        public const string ItemDetails = "ItemDetails";
        public const string SummaryValidation="SummaryValidation";
        public const string MenusPage = "MenusPage";
        public const string ExternalWebApp = "ExternalWebApp";
        public const string About = "About";
    }
}
