/*
 * Downloads the media files listed in an update response into a hidden Temp folder, then applies
 * the rest of the update to the local SelrolioContext database inside one transaction.
 * InstallUpdates drives the whole run: it counts the expected bytes, downloads the files, then
 * calls the Manage methods in order (categories, menus, options, option values, items, ads,
 * dataset and settings). It saves changes and completes the scope only at the end. Download
 * progress goes to listeners through ProgressChanged, and the download outcome is recorded in
 * UpdateStatus.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Transactions;
using Selrolio.Common.Helpers;
using Selrolio.Data.Configuration.Context;
using Selrolio.Data.Configuration.Domain;
using Selrolio.Data.Utils;
using Bellabex.Modules.Ads;
using Bellabex.Modules.GenericAdmin;
using Bellabex.Modules.GenericAdmin.Tools;
using Bellabex.Modules.GenericAdmin.UpdateModel;
using Bellabex.Modules.GenericAdmin.UpdateModel.Dataset;
using Bellabex.Modules.GenericAdmin.UpdateModel.Taxonomy;

namespace Selrolio.Data.Updates
{
    public class UpdateManager : GenericUpdateManager
    {
        private static readonly string _updateResource = "updates";
        private static readonly string _unsubscribeResource = "unsubscribe";

        /// <summary>
        /// Raised with a percentage. The byte-based handler scales to 0–90 and the per-file handler
        /// to 0–100, so listeners can receive both scales during one download run.
        /// </summary>
        public event System.ComponentModel.ProgressChangedEventHandler ProgressChanged;

        private DateTime _lastUpdate;
        private long _lastBytes;
        /// <summary>
        /// Held as a double so the percentage division in WebclientOnDownloadProgressChanged is not
        /// integer division and cannot truncate to zero early.
        /// </summary>
        private double _totalBytes;
        /// <summary>
        /// Running total of bytes received across every file of the current install. It is reset to
        /// zero at the start of InstallUpdates.
        /// </summary>
        private double _receivedBytes;
        private AdsManager _adsManager;

        /// <summary>
        /// Set to Error when a file download throws and to Completed when every file is present.
        /// Nothing in this class resets it before a new run.
        /// </summary>
        public EUpdateStatus UpdateStatus { get; set; }

        protected virtual void OnProgressChanged(System.ComponentModel.ProgressChangedEventArgs e)
        {
            ProgressChanged?.Invoke(this, e);
        }

        public UpdateManager()
        {
            _adsManager = new AdsManager();
        }

        /// <summary>
        /// Order of calls matters. Categories are saved before menus are read, and categories and
        /// menu combinations must exist before ManageItems links products to them by term id. The
        /// background image is moved out of Temp in ManageDataset, before Temp is deleted. If any
        /// step throws, Complete is never reached, so the scope rolls back every database change.
        /// </summary>
        public void InstallUpdates(GenericResponse response, GenericResponse ads, string licenceKey, string apiKey)
        {
            // Totals are reset so a second call on the same instance starts its percentage from
            // zero.
            _totalBytes = 0;
            _receivedBytes = 0;
            foreach (var mediaObjectResponse in response.Updates.FileUpdates)
            {
                // Sums the sizes declared by the server. Example: files of 300 and 700 bytes give
                // a total of 1000, the denominator for byte progress.
                _totalBytes += mediaObjectResponse.Size;
            }
            // A media file that failed to download stops the install: the data refer to it.
            if (!DownloadMediasToTempFile(response.Updates.FileUpdates))
            {
                throw new WebException("A media file of the update could not be downloaded.");
            }

            using (var context = new SelrolioContext())
            {
                using (var connection = context.Database.Connection)
                {
                    connection.Open();
                    // The scope timeout below, 5 h 59 min, is kept just under the 360-minute
                    // maximum configured here.
                    ConfigureTransactionTimeout(TimeSpan.FromMinutes(360));
                    context.Options.Load();
                    using (var transactionScope = TransactionUtils.CreateTransactionScope(new TimeSpan(0, 5, 59, 00)))
                    {

                        TaxonomyResponse categoryTaxonomyResponse = GenericUpdateUtils.FindTaxonomieByName(response.Updates.Taxonomies, ApiFields.ITEM_TYPE_MEAL);
                        if (categoryTaxonomyResponse != null)
                        {
                            ManageCategories(context, categoryTaxonomyResponse);
                        }
                        // Saves new and changed categories before the menus and items steps query
                        // them.
                        context.SaveChanges();
                        TaxonomyResponse menuTaxonomyResponse = GenericUpdateUtils.FindTaxonomieByName(response.Updates.Taxonomies, ApiFields.ITEM_TYPE_MENU);
                        if (menuTaxonomyResponse != null)
                        {
                            ManageMenus(context, menuTaxonomyResponse);
                        }

                        if (response.Updates.Options != null)
                        {
                            ManageOptions(context, response.Updates.Options);
                        }

                        if (response.Updates.OptionValues != null)
                        {
                            ManageOptionValues(context, response.Updates.OptionValues);
                        }

                        if (response.Updates.Items != null)
                        {
                            ManageItems(context, response.Updates.Items, response.Updates.Medias);
                        }

                        if(ads.Updates != null)
                        {
                            // Ads use their own response and are applied only when that response
                            // carries updates. They are written through the same context, so they
                            // commit or roll back with the rest.
                            _adsManager.ManageAdsUpdates(ads.Updates, context.Ads, Tools.GetDataDirectory());
                        }

                        ManageDataset(context, response.Updates.Dataset, response.Updates.Medias, response.Timestamp, ads.Timestamp, licenceKey, apiKey);
                        context.SaveChanges();
                        // Only reached when every step succeeded. Without it, disposing the scope
                        // rolls back all changes, including those already saved with SaveChanges.
                        transactionScope.Complete();
                    }
                }
            }
            // Temp is removed only after a successful install. After an exception it stays, and
            // the size check in DownloadMediasToTempFile then skips files already downloaded in
            // full.
            if (Directory.Exists(Tools.ToDataPath("Temp")))
                Directory.Delete(Tools.ToDataPath("Temp"), true);
        }

        /// <summary>
        /// Applies each option value as delete, update or insert, matched by Id. A deleted id that
        /// is not stored is ignored. An existing row is cleared before it is updated, with the same
        /// Clear call used before removal.
        /// </summary>
        private void ManageOptionValues(SelrolioContext context, IEnumerable<OptionValueResponse> optionValues)
        {
            context.OptionValues.Include(ov => ov.Names).Load();
            foreach (var optionValueResponse in optionValues)
            {
                OptionValue optionValue = context.OptionValues.FirstOrDefault(ov => ov.Id == optionValueResponse.Id);
                if (optionValueResponse.Deleted)
                {
                    if (optionValue != null)
                    {
                        optionValue.Clear(context);
                        context.OptionValues.Remove(optionValue);
                    }
                }
                else
                {
                    if (optionValue != null)
                    {
                        optionValue.Clear(context);
                        optionValue.Update(optionValueResponse);
                    }
                    else
                    {
                        context.OptionValues.Add(new OptionValue(optionValueResponse));
                    }
                }
            }
        }

        /// <summary>
        /// Same delete/update/insert pattern as ManageOptionValues, matched by Id. Each lookup
        /// includes the names, texts to show and option values so ClearOption can reach them.
        /// </summary>
        private void ManageOptions(SelrolioContext context, IEnumerable<OptionResponse> options)
        {
            context.Options.Load();
            foreach (var option in options)
            {
                Option optionDb = context.Options.Include(o => o.Names).Include(o => o.TextsToShow).Include(o => o.OptionValues).FirstOrDefault(o => o.Id == option.Id);
                if (option.Deleted)
                {
                    if (optionDb != null)
                    {
                        optionDb.ClearOption(context);
                        context.Options.Remove(optionDb);
                    }
                }
                else
                {
                    if (optionDb != null)
                    {
                        optionDb.ClearOption(context);
                        optionDb.UpdateOption(option);
                    }
                    else
                    {
                        context.Options.Add(new Option(option));
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when the list is null or any single file fails. It returns true only when
        /// every listed file is in Temp.
        /// </summary>
        private bool DownloadMediasToTempFile(IEnumerable<MediaObjectResponse> fileUpdates)
        {
            var notifier = new AutoResetEvent(false);
            using (WebClient webClient = new WebClient())
            {
                // Checked after the WebClient is created; the using block still disposes it when
                // this early return is taken.
                if (fileUpdates == null)
                {
                    return false;
                }

                webClient.DownloadProgressChanged += (sender, e) =>
                {
                    // Signals the event once the reported bytes reach the file's total, before
                    // progress is forwarded.
                    if (e.BytesReceived >= e.TotalBytesToReceive)
                    {
                        notifier.Set();
                    }
                    WebclientOnDownloadProgressChanged(e.BytesReceived, e.TotalBytesToReceive);
                };

                try
                {
                    // Temp is created hidden. If creation throws, the catch still tries to mark
                    // the folder hidden and logs the error instead of failing the download.
                    if (!Directory.Exists(Tools.ToDataPath("Temp")))
                    {
                        DirectoryInfo directoryInfo = Directory.CreateDirectory(Tools.ToDataPath("Temp"));
                        directoryInfo.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
                    }
                }
                catch (Exception e)
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(Tools.ToDataPath("Temp"));
                    directoryInfo.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
                    Console.WriteLine(e);
                }
                int fileCount = fileUpdates.Count();
                int numberOfDownloadFiles = 0;

                foreach (MediaObjectResponse mediaObjectResponse in fileUpdates)
                {
                    try
                    {
                        // Each file is stored under Temp using the last segment of its URL.
                        string filePath = $"Temp\\{Path.GetFileName(mediaObjectResponse.Url)}";
                        if (Tools.IsFromThumbnailFolder(mediaObjectResponse.Url, filePath))
                        {
                            // Files detected as coming from the thumbnail folder get a thumb_
                            // prefix, so a thumbnail and a full image with the same file name do
                            // not overwrite each other in Temp.
                            filePath = $"Temp\\thumb_{Path.GetFileName(mediaObjectResponse.Url)}";
                        }
                        // Download is skipped when a file of exactly the declared size already
                        // exists. Example: a 700-byte entry with a 700-byte file on disk is
                        // counted without re-downloading; a 350-byte partial file is downloaded
                        // again.
                        if (!File.Exists(Tools.ToDataPath(filePath))
                            || new FileInfo(Tools.ToDataPath(filePath)).Length != mediaObjectResponse.Size)
                        {
                            webClient.DownloadFile(new Uri(string.Format(mediaObjectResponse.Url)),
                                Tools.ToDataPath(filePath));
                            webClient.DownloadFileCompleted += (sender, args) =>
                            {
                                _lastBytes = 0;
                            };
                            // Gives the stored file the extension taken from the URL.
                            string destPath = Path.ChangeExtension(Tools.ToDataPath(filePath), Path.GetExtension(mediaObjectResponse.Url));
                            File.Move(Tools.ToDataPath(filePath), destPath);
                        }

                        // Skipped files count too, so the per-file percentage reaches 100 even
                        // when nothing had to be downloaded.
                        ++numberOfDownloadFiles;
                        DownloadProgressChanged(numberOfDownloadFiles, fileCount);
                    }
                    catch (Exception ex)
                    {
                        // One failure stops the loop. Files already in Temp stay for the next
                        // attempt.
                        UpdateStatus = EUpdateStatus.Error;
                        Console.WriteLine(ex);
                        return false;
                    }
                }
            }
            UpdateStatus = EUpdateStatus.Completed;
            return true;
        }

        private void DownloadProgressChanged(long downloadedfile, long totalfile)
        {
            // Percentage by file count, in integer arithmetic. Example: 3 of 4 files gives 300 / 4
            // = 75. An empty list never reaches this call, so totalfile is not zero here.
            OnProgressChanged(new System.ComponentModel.ProgressChangedEventArgs((int)(downloadedfile * 100 / totalfile), null));
        }

        /// <summary>
        /// Adds only the bytes received since the previous report of the current file, so
        /// _receivedBytes accumulates across files. Example: reports of 100 then 250 bytes add 100
        /// then 150. With a 1000-byte total, 250 received gives 250 * 90 / 1000 = 22.
        /// </summary>
        private void WebclientOnDownloadProgressChanged(long bytesReceived, long totalBytes)
        {
            TimeSpan span = DateTime.Now - _lastUpdate;
            long diffBytes = bytesReceived - _lastBytes;
            _lastBytes = bytesReceived;
            _receivedBytes += diffBytes;
            OnProgressChanged(new System.ComponentModel.ProgressChangedEventArgs((int)(_receivedBytes * 90 / _totalBytes), null));
        }

        /// <summary>
        /// Top-level terms (no parent) are menus; terms with a parent are combinations of the menu
        /// whose Id equals that parent. Changes are saved after each term, so a combination later
        /// in the list can find a menu added earlier in it.
        /// </summary>
        public void ManageMenus(SelrolioContext dbContext, TaxonomyResponse taxonomyResponse)
        {
            foreach (TermReponse termReponse in taxonomyResponse.Terms)
            {
                if (!termReponse.Parent.HasValue)
                {
                    Menu menuDb = dbContext.Menus.FirstOrDefault(m => m.Id == termReponse.Id);
                    if (termReponse.Deleted)
                    {
                        if (menuDb != null)
                        {
                            menuDb.ClearMenu(dbContext);
                            dbContext.Menus.Remove(menuDb);
                        }
                    }
                    else if (menuDb == null)
                    {
                        var menu = new Menu();
                        menu.AddMenu(dbContext, termReponse);
                    }
                    else
                    {
                        menuDb.ClearMenu(dbContext);
                        menuDb.UpdateMenu(dbContext, termReponse);
                    }
                }
                else
                {
                    MenuCombination combinationDb = dbContext.MenuCombinations.FirstOrDefault(m => m.Id == termReponse.Id);
                    if (termReponse.Deleted)
                    {
                        if (combinationDb != null)
                        {
                            combinationDb.ClearCombinationMenu(dbContext);
                            dbContext.MenuCombinations.Remove(combinationDb);
                        }
                    }
                    else
                    {
                        Menu menu = null;
                        // Combinations are loaded with the menus, so AddCombinationMenu can add to
                        // the menu's collection.
                        foreach (Menu candidate in dbContext.Menus.Include("Combinations"))
                        {
                            if (candidate.Id == termReponse.Parent)
                            {
                                menu = candidate;
                                break;
                            }
                        }
                        if (combinationDb == null)
                        {
                            AddCombinationMenu(dbContext, termReponse, menu);
                        }
                        else
                        {
                            combinationDb.ClearCombinationMenu(dbContext);
                            UpdateCombinationMenu(dbContext, combinationDb, termReponse);
                        }
                    }
                }
                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Fills a new combination from the term, then attaches it to the given parent menu rather
        /// than to a DbSet directly.
        /// </summary>
        private void AddCombinationMenu(SelrolioContext selrolioContext, TermReponse termResponse, Menu menu)
        {
            var combination = new MenuCombination();
            UpdateCombinationMenu(selrolioContext, combination, termResponse);
            menu.Combinations.Add(combination);
        }

        private void UpdateCombinationMenu(SelrolioContext selrolioContext, MenuCombination combination, TermReponse termResponse)
        {
            // Converts the term's titles to LocalizedText entities before handing them to the
            // combination.
            List<LocalizedText> titles = termResponse.Titles.Select((LocalizedTextResponse localizedTextResponse) => new LocalizedText(localizedTextResponse)).ToList();
            combination.UpdateCombinationMenu(selrolioContext, termResponse, titles);
        }

        /// <summary>
        /// Applies each category term as delete, insert or update, matched by Id. Deleting a
        /// category first clears and removes every product it holds, then the category itself.
        /// </summary>
        public void ManageCategories(SelrolioContext dbContext, TaxonomyResponse taxonomyResponse)
        {
            foreach (TermReponse termReponse in taxonomyResponse.Terms)
            {
                Category categoryDb = dbContext.Categories.FirstOrDefault(c => c.Id == termReponse.Id);
                if (termReponse.Deleted)
                {
                    if (categoryDb != null)
                    {
                        foreach (Product product in categoryDb.Products)
                        {
                            product.ClearProduct(dbContext);
                        }
                        // Products are removed as a whole range after the loop; removing them
                        // inside the foreach would change the collection being enumerated.
                        dbContext.Products.RemoveRange(categoryDb.Products);
                        categoryDb.ClearCategory(dbContext);
                        dbContext.Categories.Remove(categoryDb);
                    }
                }
                else if (categoryDb == null)
                {
                    var category = new Category();
                    category.UpdateCategory(dbContext, termReponse);
                    dbContext.Categories.Add(category);
                }
                else
                {
                    categoryDb.ClearCategory(dbContext);
                    categoryDb.UpdateCategory(dbContext, termReponse);
                }
            }
        }

        /// <summary>
        /// Only items whose Type equals ITEM_TYPEMEAL_MEAL are processed; any other item is
        /// skipped. Products are deleted, inserted or updated by Id. Live ones are then linked to
        /// every category and menu combination whose Id appears in their Terms.
        /// </summary>
        private void ManageItems(SelrolioContext dbContext, List<ItemsResponse> items, List<MediaObjectResponse> medias)
        {
            dbContext.Menus.Load();
            foreach (var itemResponse in items)
            {
                if (itemResponse.Type == ApiFields.ITEM_TYPEMEAL_MEAL)
                {
                    Product item = dbContext.Products.FirstOrDefault(p => p.Id == itemResponse.Id);
                    if (itemResponse.Deleted)
                    {
                        if (item != null)
                        {
                            // The product's media is removed before its other data is cleared and
                            // the row deleted.
                            item.RemoveMedia();
                            item.ClearProduct(dbContext);
                            dbContext.Products.Remove(item);
                        }
                    }
                    else
                    {
                        if (item == null)
                        {
                            item = new Product();
                            item.AddProduct(dbContext, itemResponse, medias);
                            dbContext.Products.Add(item);
                        }
                        else
                        {
                            item.ClearProduct(dbContext);
                            item.UpdateProduct(dbContext, itemResponse, medias);
                        }
                        // A term id is compared with both category and combination ids, so one id
                        // can link the product to one of each.
                        foreach (int idTerm in itemResponse.Terms)
                        {
                            foreach (Category category in dbContext.Categories.Include(c => c.Products))
                            {
                                if (category.Id.Equals(idTerm))
                                {
                                    // Any product with the same Id is removed from the collection
                                    // first, so re-applying an update does not add the product
                                    // twice.
                                    Product existing = category.Products.FirstOrDefault(p => p.Id == item.Id);
                                    if (existing != null)
                                    {
                                        category.Products.Remove(existing);
                                    }
                                    category.Products.Add(item);
                                }
                            }
                            foreach (MenuCombination combination in dbContext.MenuCombinations.Include(mc => mc.Products))
                            {
                                if (combination.Id.Equals(idTerm))
                                {
                                    Product existing = combination.Products.FirstOrDefault(p => p.Id == item.Id);
                                    if (existing != null)
                                    {
                                        combination.Products.Remove(existing);
                                    }
                                    combination.Products.Add(item);
                                   dbContext.SaveChanges();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Settings is treated as a single row, created with an empty About list when none exists.
        /// Games and About texts are replaced only when a dataset is present; timestamps and keys
        /// are written either way through InstallSettings.
        /// </summary>
        private void ManageDataset(SelrolioContext selrolioContext, DataSetResponse dataSet, List<MediaObjectResponse> medias, long timestamp, long pubTimestamp, string licenceKey, string apiKey)
        {
            Settings settings = selrolioContext.Settings.FirstOrDefault();
            if (settings == null)
            {
                settings = new Settings { About = new List<LocalizedText>() };
                selrolioContext.Settings.Add(settings);
            }

            // The dataset replaces the games and the about texts; an update without one keeps them.
            if (dataSet != null)
            {
                foreach (Games g in selrolioContext.Games)
                {
                    selrolioContext.Games.Remove(g);
                }
                selrolioContext.LocalizedTexts.RemoveRange(settings.About);
            }
            InstallSettings(dataSet, settings, selrolioContext.Games, medias, timestamp, pubTimestamp, licenceKey, apiKey);
        }

        /// <summary>
        /// Reads the dataset's attributes by field: admin password, game ids and about texts. It
        /// also sets locales and the background image, then always stores the timestamps and keys
        /// passed in.
        /// </summary>
        private void InstallSettings(DataSetResponse dataSetResponse, Settings settings, DbSet<Games> games, List<MediaObjectResponse> medias, long timestamp, long pubTimestamp, string licenceKey, string apiKey)
        {
            if (dataSetResponse != null)
            {
                foreach (AttributeResponse attr in dataSetResponse.Attributes)
                {
                    if (GenericUpdateUtils.IsSameAttributeField(attr, ApiFields.ADMIN_PASSWORD))
                    {
                        settings.AdminPassword = attr.Values.FirstOrDefault().Value;
                    }
                    else if (GenericUpdateUtils.IsSameAttributeField(attr, ApiFields.GAMES))
                    {
                        // Game ids are converted with Convert.ToInt32. A non-numeric value throws
                        // and makes the enclosing transaction roll back.
                        var values = GenericUpdateUtils.GetStringArrayValue(attr.Values.FirstOrDefault().Value);
                        foreach(var value in values)
                        {
                            games.Add(new Games()
                            {
                                Id = Convert.ToInt32(value)
                            });
                        }
                    }
                    else if (GenericUpdateUtils.IsSameAttributeField(attr, ApiFields.ADMIN_ABOUT))
                    {
                        foreach (ValueResponse textToShow in attr.Values)
                        {
                            settings.About.Add(new LocalizedText(textToShow));
                        }
                    }
                }

                // Available cultures are replaced only when the dataset lists at least one locale;
                // an empty list keeps the previous ones. The default locale, in contrast, is
                // always overwritten.
                if (dataSetResponse.Locales.Any())
                {
                    settings.AvailableCultures = new List<string>();
                    foreach (LocaleResponse localeResponse in dataSetResponse.Locales)
                    {
                        settings.AvailableCultures.Add(localeResponse.Code);
                    }
                }
                settings.DefaultCulture = dataSetResponse.DefaultLocale;

                // Only the first dataset media is used. It is looked up among the downloaded files
                // by media id, and nothing changes if it is missing there.
                MediaResponse media = dataSetResponse.Medias.FirstOrDefault();
                if (media != null)
                {
                    MediaObjectResponse image = GenericUpdateUtils.FindImageDetailsById(medias, media.Media.Id);
                    if (image != null)
                    {
                        // The previous background file is deleted before the new one is placed.
                        if (settings.BackgroundPath != null)
                        {
                            if (File.Exists(settings.BackgroundPath))
                                File.Delete(settings.BackgroundPath);
                        }
                        string shortName = Path.GetFileName(image.Url);
                        var shortNamedestFilePath = Tools.ToDataPath(shortName);
                        if (File.Exists(shortNamedestFilePath))
                        {
                            File.Delete(shortNamedestFilePath);
                        }
                        // Moves the image from Temp to the data folder under the same file name,
                        // replacing any file already there. This runs before InstallUpdates
                        // deletes Temp.
                        File.Move(Tools.ToDataPath(Tools.GetTemPath(shortName)), shortNamedestFilePath);
                        settings.BackgroundPath = shortNamedestFilePath;
                    }
                }
            }
            // Stored whether or not a dataset came with the update, so the saved timestamps always
            // reflect this install.
            settings.LastUpdateTimeStamp = timestamp;
            settings.LastPubTimeStamp = pubTimestamp;
            settings.LicenceKey = licenceKey;
            settings.ApiKey = apiKey;
        }

        private void InstallGames(DataSetResponse dataSetResponse, Games games)
        {
        }
    }
}
