/*
 * Sets up AutoMapper's static configuration with one map from each configuration entity to its
 * model, and makes every map preserve references.
 */
using AutoMapper;
using Bellabex.Modules.Ads.Model;
using Selrolio.Data.Configuration.Domain;

namespace Selrolio.Data.Configuration.Models
{
    /// <summary>
    /// The maps from the entities to the models the services hand out.
    /// </summary>
    public static class ModelMaps
    {
        /// <summary>
        /// Mapper.Initialize replaces any earlier static configuration, and it must run before the
        /// static Mapper maps any of these types.
        /// </summary>
        public static void Initialize()
        {
            Mapper.Initialize(cfg =>
            {
                cfg.CreateMap<Category, CategoryModel>();
                cfg.CreateMap<LocalizedText, LocalizedTextModel>();
                cfg.CreateMap<Option, OptionModel>();
                cfg.CreateMap<OptionValue, OptionValueModel>();
                cfg.CreateMap<Product, ProductModel>();
                cfg.CreateMap<Menu, MenuModel>();
                cfg.CreateMap<Settings, SettingsModel>();
                cfg.CreateMap<MenuCombination, MenuCombinationModel>();
                cfg.CreateMap<CombinationDetails, CombinationDetailsModel>();
                cfg.CreateMap<Games, GamesModel>();
                cfg.CreateMap<Ad, AdsModel>();
                cfg.CreateMap<OptionCombination, OptionCombinationModel>();
                cfg.CreateMap<ProductOptionDetail, ProductOptionDetailModel>();
                // ForAllMaps applies to each map above: an entity reached twice within one mapping
                // gives a single model object, and a cycle between entities maps to the same cycle
                // instead of recursing endlessly.
                cfg.ForAllMaps((t, c) =>
                {
                    c.PreserveReferences();
                    t.PreserveReferences = true;
                });
            });
        }
    }
}
