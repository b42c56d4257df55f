/*
 * A category with a localized name, an id, an Order number and an IsBellabex flag.
 */
namespace Launcher.Models
{
    public class CategoryModel : LocalizedModel
    {
        public string CategoryId { get; set; }

        public int Order { get; set; }

        public bool IsBellabex { get; set; }
    }
}
