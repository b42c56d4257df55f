/*
 * Loads every ad from the database once, maps it to AdsModel with AutoMapper, and serves that same
 * cached sequence for the rest of the process. Init only forces the load to happen early.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using Selrolio.Data.Configuration.Context;
using Selrolio.Data.Configuration.Models;
using System;
using Bellabex.Modules.Ads;
using Bellabex.Modules.Ads.Model;

namespace Selrolio.Data.Configuration.Services
{
    public class AdsService
    {
        /// <summary>
        /// Lazy runs the query on the first read, so database changes made after that are never
        /// seen.
        /// </summary>
        private static readonly Lazy<IEnumerable<AdsModel>> Ads = new Lazy<IEnumerable<AdsModel>>(() =>
        {
            using (var context = new SelrolioContext())
            {
                return Mapper.Map<IEnumerable<AdsModel>>(context.Ads.ToList());
            }
        });

        public static void Init()
        {
            var _ = Ads.Value;
        }

        public static IEnumerable<AdsModel> GetAds()
        {
            return Ads.Value;
        }
    }
}
