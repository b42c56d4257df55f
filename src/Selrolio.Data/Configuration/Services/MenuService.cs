/*
 * Loads all menus once into a static Lazy cache and enriches them with product data from
 * ProductService, so building the menus also triggers the product cache. Init forces that load;
 * GetMenus returns Copy of the cached sequence, while HasMenu queries the database on every call.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using Selrolio.Common.Helpers;
using Selrolio.Data.Configuration.Context;
using Selrolio.Data.Configuration.Domain;
using Selrolio.Data.Configuration.Models;

namespace Selrolio.Data.Configuration.Services
{
    public class MenuService
    {
        private static readonly Lazy<IEnumerable<MenuModel>> Menus = new Lazy<IEnumerable<MenuModel>>(() =>
        {
            using (var c = new SelrolioContext())
            {
                var menus = Mapper.Map<IEnumerable<MenuModel>>(c.Menus.ToList());

                // Each combination product gets the Options of the matching cached product,
                // replacing whatever the mapper produced.
                foreach (var combination in menus.SelectMany(menu => menu.Combinations))
                {
                    foreach (var product in combination.Products)
                    {
                        product.Options = ProductService.GetProductById(product.Id).Options;
                    }
                }

                foreach (var combination in menus.SelectMany(menu => menu.Combinations))
                {
                    // Details sort by their own Order and then by the category's Order; for
                    // example pairs (Order 1, category 5), (1, 3) and (2, 0) come out as (1, 3),
                    // (1, 5), (2, 0).
                    combination.Details = combination.Details.OrderBy(d => d.Order).ThenBy(d => d.Category.Order).ToList().Copy();

                    foreach (var detail in combination.Details)
                    {
                        // Each category product is swapped for a full copy from ProductService;
                        // the old collection is cleared before the property is reassigned.
                        var products =
                                detail.Category.Products.Select(productModel => ProductService.GetProductById(productModel.Id))
                            .ToList();

                        detail.Category.Products.Clear();
                        detail.Category.Products = products;
                    }
                }

                return menus;
            }
        });
        public static void Init()
        {
            _ = Menus.Value;
        }
        
        public static bool HasMenu()
        {
            using (var c = new SelrolioContext())
            {
                return c.Menus.Any();
            }
        }

        public static IEnumerable<MenuModel> GetMenus()
        {
            return Menus.Value.Copy();
        }
    }
}
