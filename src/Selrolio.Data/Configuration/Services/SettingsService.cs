/*
 * Reads and writes application settings kept in the Settings table, treating its first row as the
 * settings record. A static Lazy caches the mapped rows once for GetFirstSettings, whereas GetKey,
 * GetApiKey, the timestamp getters and SaveApiKey open a fresh context on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Selrolio.Data.Configuration.Context;
using Selrolio.Data.Configuration.Domain;
using Selrolio.Data.Configuration.Models;

namespace Selrolio.Data.Configuration.Services
{
    public class SettingsService
    {
        private static readonly Lazy<IEnumerable<SettingsModel>> Settings  = new Lazy<IEnumerable<SettingsModel>>(() =>
        {
            using (var c = new SelrolioContext())
            {
                return Mapper.Map<IEnumerable<SettingsModel>>(c.Settings.ToList());
            }
        });

        /// <summary>
        /// Held apart from the database; GetSettings creates an empty SettingsModel on its first
        /// call and returns that same instance afterwards.
        /// </summary>
        public static SettingsModel _cachedSettings;
        
        public static SettingsModel GetFirstSettings()
        {
            // Returns null when the table had no rows at load time and throws when it had more
            // than one.
            return Settings.Value.SingleOrDefault();
        }

        public static void Init()
        {
            _ = Settings.Value;
        }

        public static SettingsModel GetSettings()
        {
            return _cachedSettings = _cachedSettings ?? new SettingsModel();
        }

        public static string GetKey()
        {
            using (var c = new SelrolioContext())
            {
                return c.Settings.FirstOrDefault()?.LicenceKey;
            }
        }

        /// <summary>
        /// Creates and adds a settings row when none exists, so the API key is saved even when the
        /// table is empty.
        /// </summary>
        public static void SaveApiKey(string apikey)
        {
            using (var c = new SelrolioContext())
            {
                var settings = c.Settings.FirstOrDefault();

                if (settings == null)
                {
                    settings = new Settings();

                    c.Settings.Add(settings);
                }

                settings.ApiKey = apikey;

                c.SaveChanges();
            }
        }

        public static string GetApiKey()
        {
            using (var c = new SelrolioContext())
            {
                return c.Settings.FirstOrDefault()?.ApiKey;
            }
        }

        public static long GetTimestamp()
        {
            using (var c = new SelrolioContext())
            {
                var settings = c.Settings.FirstOrDefault();

                // Both timestamp getters return 0 when no settings row exists.
                return settings?.LastUpdateTimeStamp ?? 0;
            }
        }

        public static long GetPubTimestamp()
        {
            using (var c = new SelrolioContext())
            {
                var settings = c.Settings.FirstOrDefault();

                return settings?.LastPubTimeStamp ?? 0;
            }
        }
    }
}
