/*
 * Builds an in-memory list of product models with their option groups, values and texts once per
 * process, then serves copies of single products by id. The static Lazy runs its loader on first
 * use, from Init or GetProductById, so later lookups do not hit the database. The loader maps
 * domain products with AutoMapper, then rebuilds each model's Options from the product's option
 * details while the context is still open.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;
using AutoMapper;
using Selrolio.Common.Helpers;
using Selrolio.Data.Configuration.Context;
using Selrolio.Data.Configuration.Domain;
using Selrolio.Data.Configuration.Models;

namespace Selrolio.Data.Configuration.Services
{
    public class ProductService
    {
        private static readonly Lazy<IEnumerable<ProductModel>> Products = new Lazy<IEnumerable<ProductModel>>(()  =>
        {
            using (var c = new SelrolioContext())
            {
                // Option names and texts are loaded before the products, because the context is
                // disposed before the mapping finishes; one Include path through them would need
                // APPLY joins, which SQL Server Compact lacks.
                c.Options.Include(o => o.Names).Include(o => o.TextsToShow).Load();
                c.OptionValues.Include(v => v.Names).Load();
                var prods = c.Products
                    .Include(p => p.ProductOptionDetails)
                    .Include(p => p.ProductOptionDetails.Select(pod => pod.OptionCombinations))
                    .ToList();

                var productModels = Mapper.Map<IEnumerable<ProductModel>>(prods);

                // Each domain product is paired with its mapped model by position, so the mapped
                // sequence must keep the order of prods; count comes from a separate count query
                // on the Products table.
                for (int count = c.Products.Count(), i = 0; i < count; i++)
                {
                    var dProd = prods.ToList()[i];
                    var newProd = productModels.ToList()[i];

                    // Any Options set by the mapper are discarded; each product option detail
                    // becomes one OptionModel whose Id is the detail's Id, not the option's.
                    newProd.Options = new List<OptionModel>();

                    //Add all product option for product
                    foreach (var productOptionDetail in dProd.ProductOptionDetails)
                    {
                        var newOption = new OptionModel
                        {
                            AllowsMultiChoice = productOptionDetail.IsMultiple,
                            Id = productOptionDetail.Id,
                            Mandatory = productOptionDetail.IsMandatory
                        };

                        newProd.Options.Add(newOption);

                        foreach (var optionCombination in productOptionDetail.OptionCombinations)
                        {
                            var value = Mapper.Map<OptionValueModel>(optionCombination.OptionValue);
                            // Each value points back to the OptionModel built here rather than to
                            // a mapped copy of its domain option.
                            value.Option = newOption;

                            newOption.Values.Add(value);

                            // Names, TextToShow and Picto are filled from the domain option of the
                            // first combination only; after that Names is no longer null, so later
                            // combinations skip this block.
                            if (
                                newProd.Options.Where(o => o.Id == optionCombination.OptionValue.Option.Id) != null
                                && newOption.Names == null
                                && newOption.TextToShow == null)
                            {
                                newOption.Names = new List<LocalizedTextModel>();
                                newOption.TextToShow = new List<LocalizedTextModel>();

                                foreach (var localizedText in optionCombination.OptionValue.Option.Names)
                                {
                                    newOption.Names.Add(new LocalizedTextModel(localizedText));
                                }

                                foreach (var localizedText in optionCombination.OptionValue.Option.TextsToShow)
                                {
                                    newOption.TextToShow.Add(new LocalizedTextModel(localizedText));
                                }

                                newOption.Picto = optionCombination.OptionValue.Option.Picto;
                            }
                        }
                    }
                }

                return productModels;
            }
        });

        /// <summary>
        /// Forces the load so that the first lookup does not pay for it.
        /// </summary>
        public static void Init()
        {
            _ = Products.Value;
        }
        
        /// <summary>
        /// Reads the database directly, not the cache, and is true when at least one product row
        /// exists.
        /// </summary>
        public bool IsInitialized()
        {
            using (var c = new SelrolioContext())
            {
                return c.Products.ToList().Any();
            }
        }

        /// <summary>
        /// Looks up the cached model and returns the result of Copy on it; SingleOrDefault throws
        /// if two cached products share the id.
        /// </summary>
        public static ProductModel GetProductById(int id)
        {
            return Products.Value.SingleOrDefault(p => p.Id == id).Copy();
        }
    }
}
