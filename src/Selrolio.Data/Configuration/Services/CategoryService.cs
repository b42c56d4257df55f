/*
 * Caches every category in a Lazy list filled on first access, sorted by Order and with its
 * products loaded. Lookups are answered from that list. GetCategories builds the browsable top
 * level: an optional menu entry, then the root categories that hold a priced product. Id lookups
 * and child queries read only the cache, so categories written after the first load are missed.
 * GetDepth instead queries the context it is given.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using Selrolio.Data.Configuration.Context;
using Selrolio.Data.Configuration.Contracts;
using Selrolio.Data.Configuration.Models;
using System.Windows;
using Selrolio.Data.Configuration.Domain;
using Bellabex.Modules.GenericAdmin.UpdateModel;

namespace Selrolio.Data.Configuration.Services
{
    public class CategoryService
    {
        private static readonly Lazy<IEnumerable<CategoryModel>> Categories = new Lazy<IEnumerable<CategoryModel>>(() =>
        {
            using (var context = new SelrolioContext())
            {
                // Products are included here because GetCategories filters on product prices after
                // this context is disposed.
                return Mapper.Map<IEnumerable<CategoryModel>>(
                    context.Categories.OrderBy(c => c.Order).Include(c => c.Products).ToList());
            }
        });

        public static void Init()
        {
            var _ = Categories.Value;
        }

        public static IEnumerable<ICategory> GetCategories()
        {
            var toReturn = new List<ICategory>();

            // The menu entry comes first, with the same label in both cultures and an icon read
            // from a WPF component resource.
            if (MenuService.HasMenu())
            {
                toReturn.Add(new MenuCategoryModel()
                {
                    Names = new List<LocalizedTextModel>()
                {
                    new LocalizedTextModel
                    {
                        Culture = @"fr-FR",
                        Text = @"Menus"
                    },
                    new LocalizedTextModel
                    {
                        Culture = @"en-GB",
                        Text = @"Menus"
                    }
                },
                    Icon = Application.Current.FindResource(new ComponentResourceKey(typeof(Selrolio.Data.Configuration.Domain.Settings), "MenuIcon"))?.ToString()
                });
            }

            // A category counts only if some product has a price above zero. It is then replaced
            // by its root, and Distinct keeps one entry per root by the model's equality, so two
            // priced subcategories of one root give that root once.
            toReturn.AddRange(Categories.Value
                .Where(c => c.Products.Count(p => p.Price > 0) > 0)
                .Select(c => c.GetRootCategory()).Distinct());

            return toReturn;
        }

        public static CategoryModel GetCategoryById(int id)
        {
            // Single throws when no category, or more than one, has this id.
            return Categories.Value.Single(m => m.Id == id);
        }

        public static ICollection<LocalizedTextModel> GetCategoryNameById(int id)
        {
            return Categories.Value.Single(m => m.Id == id).Names;
        }

        public static IEnumerable<CategoryModel> GetChildCategories(CategoryModel category)
        {
            // Returns only direct children: depth exactly one more and a matching parent id.
            return Categories.Value.Where(c => c.Depth == category.Depth + 1).Where(c => c.Parent.Id == category.Id);
        }

        /// <summary>
        /// Gives the depth a child of parentId should get: parent depth plus one while that depth
        /// is 0 or 1, the parent's depth beyond.
        /// </summary>
        public static int GetDepth(SelrolioContext context, int parentId)
        {
            // Find checks entities already tracked by this context before querying. Example: a
            // parent depth of 0 gives 1, 1 gives 2, and 2 gives 2.
            var current = context.Categories.Find(parentId);
            if (current.Depth > 1)
            {
                return current.Depth;
            }
            else
            {
                return current.Depth + 1;
            }
        }
    }
}
