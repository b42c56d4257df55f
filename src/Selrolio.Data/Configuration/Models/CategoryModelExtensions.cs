/*
 * Walks a category's Parent chain upward until it reaches one whose Depth is at or below the
 * target; GetRootCategory targets depth 1, so a depth-3 category returns its grandparent.
 */
namespace Selrolio.Data.Configuration.Models
{
    public static class CategoryModelExtensions
    {
        public static CategoryModel GetRootCategory(this CategoryModel category)
        {
            return GetParentCategoryByDepth(category, 1);
        }

        public static CategoryModel GetParentCategoryByDepth(this CategoryModel category, int depth)
        {
            if (category.Depth <= depth)
            {
                return category;
            }

            return GetParentCategoryByDepth(category.Parent, depth);
        }
    }
}
