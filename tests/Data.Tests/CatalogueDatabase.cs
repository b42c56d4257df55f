/*
 * Creates a database file once per process and fills it with a small French catalogue. A unique
 * temporary folder becomes DataDirectory, so a context whose connection names a database resolves
 * to a file there. The database is created on first use by the initializer, then filled in two
 * SaveChanges calls: categories and options first, then products, menus, settings and an ad. Tests
 * call EnsureFilled before reading, and only the first call does the work.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using Bellabex.Modules.Ads.Model;
using Selrolio.Data.Configuration.Context;
using Selrolio.Data.Configuration.Domain;
using Selrolio.Data.Configuration.Models;

namespace Data.Tests
{
    /// <summary>
    /// A file database filled once for the process, as the program finds it after an update; the
    /// services cache what they read, so every test of this project reads the same catalogue.
    /// </summary>
    public static class CatalogueDatabase
    {
        /// <summary>
        /// Lazy&lt;bool&gt; built from a factory alone is thread-safe by default, so tests running
        /// in parallel wait on one Fill; if Fill throws, that exception is cached and thrown again
        /// on every later EnsureFilled.
        /// </summary>
        private static readonly Lazy<bool> Ready = new Lazy<bool>(Fill);

        /// <summary>
        /// Reading Value is what runs Fill; the discard keeps only that side effect.
        /// </summary>
        public static void EnsureFilled() => _ = Ready.Value;

        /// <summary>
        /// Builds a new list on each call, so no two entities share one list of texts.
        /// </summary>
        private static List<LocalizedText> Names(string text) => new List<LocalizedText> { new LocalizedText { Culture = "fr-FR", Text = text } };

        private static bool Fill()
        {
            // A new Guid per process gives a folder holding no database file, so the initializer
            // always creates the schema from nothing and separate runs never share a file.
            var folder = Path.Combine(Path.GetTempPath(), "selrolio-data-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            // Must come before the first context opens, because a path starting with
            // |DataDirectory| is expanded from this AppDomain value, with the application base
            // folder used only when the value is empty.
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            // The folder is empty, so no database exists yet and this initializer creates one when
            // the first context touches it.
            Database.SetInitializer(new DropCreateDatabaseIfModelChanges<SelrolioContext>());
            ModelMaps.Initialize();

            using (var c = new SelrolioContext())
            {
                // Order differs from Id, so a test sorting by Order sees starters (Order 1) before
                // mains (Order 2); burgers sits one level down (Depth 2) under mains.
                var mains = new Category { Id = 1, Order = 2, Depth = 1, Names = Names("Plats"), Products = new List<Product>() };
                var starters = new Category { Id = 2, Order = 1, Depth = 1, Names = Names("Entrées"), Products = new List<Product>() };
                var burgers = new Category { Id = 3, Order = 1, Depth = 2, Parent = mains, Names = Names("Burgers"), Products = new List<Product>() };
                c.Categories.AddRange(new[] { mains, starters, burgers });

                var cooking = new Option { Id = 1, Names = Names("Cuisson"), TextsToShow = Names("Quelle cuisson ?") };
                var rare = new OptionValue { Id = 1, Names = Names("Saignant"), Option = cooking };
                var medium = new OptionValue { Id = 2, Names = Names("A point"), Option = cooking };
                c.Options.Add(cooking);
                c.OptionValues.AddRange(new[] { rare, medium });
                // Saving here, before the products, means rare.Id and medium.Id, copied into
                // OptionValueId below, hold the keys as they were stored.
                c.SaveChanges();

                // The burger has one mandatory option detail offering both cooking values; the
                // salad has none.
                var burger = new Product { Id = 10, Price = 9.5, Names = Names("Burger"), Category = burgers, ProductOptionDetails = new List<ProductOptionDetail>() };
                var detail = new ProductOptionDetail { IsMandatory = true, Product = burger };
                detail.OptionCombinations.Add(new OptionCombination { OptionValue = rare, OptionValueId = rare.Id, ProductOptionDetail = detail });
                detail.OptionCombinations.Add(new OptionCombination { OptionValue = medium, OptionValueId = medium.Id, ProductOptionDetail = detail });
                burger.ProductOptionDetails.Add(detail);
                var salad = new Product { Id = 11, Price = 5, Names = Names("Salade"), Category = starters, ProductOptionDetails = new List<ProductOptionDetail>() };
                c.Products.AddRange(new[] { burger, salad });

                // The lunch menu combines one burger-category item with one starter, and it lists
                // the burger as its product.
                var combination = new MenuCombination
                {
                    Id = 20, Price = 12, Name = Names("Menu midi"), Products = new List<Product> { burger },
                    Details = new List<CombinationDetails> { new CombinationDetails { Category = burgers, Quantity = 1 }, new CombinationDetails { Category = starters, Quantity = 1, Order = 1 } }
                };
                c.Menus.Add(new Menu { Id = 20, Order = 1, Names = Names("Menu midi"), Combinations = new List<MenuCombination> { combination } });

                c.Settings.Add(new Settings { ApiKey = "api-token", LicenceKey = "KEY-1", LastUpdateTimeStamp = 1500, LastPubTimeStamp = 1600, DefaultCulture = "fr-FR", About = Names("A propos") });
                c.Ads.Add(new Ad { MediaPath = "pub.jpg", Url = "http://127.0.0.1/pub", Title = "Pub" });
                c.SaveChanges();
            }
            // The value means nothing; it only gives the Lazy something to hold.
            return true;
        }
    }
}
