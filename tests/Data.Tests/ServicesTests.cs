/*
 * Checks that the catalogue services return seeded categories, products and menus with their
 * related objects attached, and that a fetched product is a separate copy. Each test builds the
 * data it asserts on from fixed ids (categories 1 to 3, product 10, the single menu).
 */
using System.Linq;
using Selrolio.Data.Configuration.Context;
using Selrolio.Data.Configuration.Models;
using Selrolio.Data.Configuration.Services;
using Xunit;

namespace Data.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the seed data is in place before every
        /// test body runs.
        /// </summary>
        public ServicesTests() => CatalogueDatabase.EnsureFilled();

        [Fact]
        public void CategoriesComeBackWithTheirProductsAndSubCategories()
        {
            var mains = CategoryService.GetCategoryById(1);
            var burgers = CategoryService.GetChildCategories(mains).Single();

            Assert.Equal("Burgers", burgers.Names.Single().Text);
            Assert.Equal("Burger", burgers.Products.Single().Names.Single().Text);
            // Assert.Same, not Equal: walking up from the child returns the very object that was
            // fetched as category 1.
            Assert.Same(mains, burgers.GetRootCategory());
            Assert.Equal("Salade", CategoryService.GetCategoryById(2).Products.Single().Names.Single().Text);
            using (var c = new SelrolioContext())
            {
                // Depths stop at 2: a child of Burgers (depth 2) gets 2.
                Assert.Equal(2, CategoryService.GetDepth(c, 3));
            }
        }

        [Fact]
        public void AProductComesWithItsOptionGroupAndValuesAndIsACopy()
        {
            var burger = ProductService.GetProductById(10);
            var option = burger.Options.Single();

            Assert.True(option.Mandatory);
            Assert.Equal("Cuisson", option.Names.Single().Text);
            // Sorting descending puts "Saignant" before "A point", so the comparison does not
            // depend on the order in which the values are stored.
            Assert.Equal(new[] { "Saignant", "A point" }, option.Values.Select(v => v.Names.Single().Text).OrderByDescending(t => t));
            Assert.All(option.Values, v => Assert.Same(option, v.Option));
            Assert.True(burger.HasUnselectedMandatoryOptions());

            option.Values.First().IsSelected = true;
            Assert.False(burger.HasUnselectedMandatoryOptions());
            // A second fetch of product 10 still has nothing selected, so the selection made above
            // changed only the earlier copy.
            Assert.True(ProductService.GetProductById(10).HasUnselectedMandatoryOptions());
        }

        [Fact]
        public void MenusComeWithTheirCombinations()
        {
            var combination = MenuService.GetMenus().Single().Combinations.Single();

            Assert.Equal(12, combination.Price);
            // The details keep the order Burgers then Entrées, and each detail carries its
            // category with that category's products.
            Assert.Equal(new[] { "Burgers", "Entrées" }, combination.Details.Select(d => d.Category.Names.Single().Text));
            Assert.Equal("Burger", combination.Details.First().Category.Products.Single().Names.Single().Text);
            Assert.Single(combination.Products.Single().Options);
        }
    }
}
