/*
 * Applies an update answer's ads to the ads set and their media files in the data folder. For each
 * ad it removes the old file, drops deleted ads and adds or updates the rest, then downloads each
 * new file. The method does not call SaveChanges.
 */
using System;
using System.Data.Entity;
using System.IO;
using System.Net;
using Bellabex.Modules.Ads.Model;
using Bellabex.Modules.GenericAdmin;

namespace Bellabex.Modules.Ads
{
    /// <summary>
    /// Applies the ads of an update to the ads table and their media files in the data folder.
    /// </summary>
    public class AdsManager
    {
        public void ManageAdsUpdates(GenericUpdates updates, DbSet<Ad> ads, string dataDirectory)
        {
            // An answer without an ads list changes nothing.
            if (updates.Ads == null)
                return;
            using (var webClient = new WebClient())
            {
                foreach (var adResponse in updates.Ads)
                {
                    var ad = ads.Find(adResponse.Id);
                    // The old file is removed whether the ad is deleted or updated, before any new
                    // download.
                    if (ad != null && File.Exists(ad.MediaPath))
                        File.Delete(ad.MediaPath);
                    if (adResponse.Deleted)
                    {
                        if (ad != null)
                            ads.Remove(ad);
                        continue;
                    }
                    if (ad == null)
                        ad = ads.Add(new Ad { Id = adResponse.Id });
                    ad.Title = adResponse.Title;
                    ad.Url = adResponse.Url;
                    // The file is named after the last segment of the media URL. For example,
                    // .../pic.jpg becomes dataDirectory\pic.jpg.
                    ad.MediaPath = Path.Combine(dataDirectory, Path.GetFileName(adResponse.Media.Url));
                    // A failed download throws and stops the loop. The ads already handled stay
                    // changed in the set.
                    webClient.DownloadFile(new Uri(adResponse.Media.Url), ad.MediaPath);
                }
            }
        }
    }
}
