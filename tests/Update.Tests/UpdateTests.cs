/*
 * These tests run the update client against the BackOffice fixture, which xUnit builds once and
 * shares across this class. One test installs first.json into the empty database, checks every
 * table and media file, then serves second.json and checks the service caches. Other tests cover a
 * refused token, an unreachable stub, a media download that fails, and how an item's picture is
 * replaced. Snapshot reduces the database to a few counts and the update timestamp. Comparing it
 * before and after an action shows that a failed update wrote nothing.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using Bellabex.Modules;
using Bellabex.Modules.Ads;
using Bellabex.Modules.GenericAdmin;
using Bellabex.Modules.GenericAdmin.UpdateModel;
using Bellabex.Modules.GenericAdmin.UpdateModel.Items;
using Selrolio.Common.Helpers;
using Selrolio.Data.Configuration.Context;
using Selrolio.Data.Configuration.Domain;
using Selrolio.Data.Configuration.Services;
using Selrolio.Data.Updates;
using Selrolio.Data.Updates.UpdateModel;
using Xunit;

namespace Update.Tests
{
    /// <summary>
    /// The splash screen's update check and install (OnLineCheck, OnStartUpdate) against the
    /// back-office stand-in.
    /// </summary>
    public class UpdateTests : IClassFixture<BackOffice>
    {
        /// <summary>
        /// The data directory with a trailing backslash, shared by every install in this class.
        /// </summary>
        private static readonly SelrolioUpdateParameters Parameters = new SelrolioUpdateParameters(Tools.GetDataDirectory() + "\\");
        private readonly BackOffice _backOffice;

        public UpdateTests(BackOffice backOffice) => _backOffice = backOffice;

        [Fact]
        public void FirstInstallFillsTheDatabaseAndTheNextUpdateChangesIt()
        {
            var wrapper = new UpdateWrapper();
            // On the empty database, the stored timestamp is compared with the served catalogue,
            // so an update is reported.
            Assert.True(wrapper.CheckUpdate(wrapper.RestClient, SettingsService.GetTimestamp(), "api-token").HasUpdates);
            Assert.True(AdsWrapper.CheckUpdateAds(SettingsService.GetPubTimestamp(), "KEY-1").HasUpdates);
            var progress = 0;
            // Keeps only the last reported percentage, which must be 100 once the install ends.
            wrapper.Manager.ProgressChanged += (s, e) => progress = e.ProgressPercentage;
            var result = wrapper.UpdateModule(Parameters, "KEY-1", "api-token");
            Assert.True(result.Success, result.Message);
            Assert.Equal(100, progress);
            using (var c = new SelrolioContext())
            {
                var burgers = c.Categories.Include(x => x.Parent).Single(x => x.Id == 2);
                Assert.Equal((1, 2), (burgers.Parent.Id, burgers.Depth));
                var combination = c.Menus.Single().Combinations.Single(m => m.Id == 21);
                Assert.Equal(12.5, combination.Price);
                Assert.Equal(new[] { 10, 11 }, combination.Products.Select(p => p.Id).OrderBy(i => i));
                Assert.Equal(new[] { 1, 2 }, combination.Details.Select(d => d.Category.Id).OrderBy(i => i));
                Assert.Equal(3, c.Products.Count());
                var burger = c.Products.Single(p => p.Id == 10);
                Assert.Equal((9.5, true, 2, "Boeuf"), (burger.Price, burger.IsHighlighted, burger.Category.Id, burger.Descriptions.Single().Text));
                Assert.Equal("burger picture", File.ReadAllText(burger.ImagePath));
                Assert.Equal(new[] { 7, 8 }, burger.ProductOptionDetails.Single(d => d.IsMandatory).OptionCombinations.Select(oc => oc.OptionValueId).OrderBy(i => i));
                Assert.Equal(new[] { 5, 5 }, c.OptionValues.Select(v => v.OptionId));
                var settings = c.Settings.Single();
                Assert.Equal((100L, 100L, "KEY-1", "api-token", "1234"), (settings.LastUpdateTimeStamp, settings.LastPubTimeStamp, settings.LicenceKey, settings.ApiKey, settings.AdminPassword));
                Assert.Equal("background picture", File.ReadAllText(settings.BackgroundPath));
                Assert.Equal(new[] { 3, 4 }, c.Games.Select(g => g.Id).OrderBy(i => i));
                Assert.Equal("ad one", File.ReadAllText(c.Ads.Single().MediaPath));
            }
            // The install leaves no Temp download folder behind.
            Assert.False(Directory.Exists(Tools.ToDataPath("Temp")));
            // The stored timestamp and API key now match what the stub serves, so no further
            // update is offered.
            Assert.False(wrapper.CheckUpdate(wrapper.RestClient, SettingsService.GetTimestamp(), SettingsService.GetApiKey()).HasUpdates);
            Assert.False(AdsWrapper.CheckUpdateAds(SettingsService.GetPubTimestamp(), "KEY-1").HasUpdates);

            // A category and a menu renamed, a combination and an item changed, another item deleted
            // with an option value, an ad replaced.
            _backOffice.Serve("second.json");
            // A new wrapper is built for the second round, and the stored key and API key come
            // from the settings the first install wrote.
            wrapper = new UpdateWrapper();
            Assert.True(wrapper.CheckUpdate(wrapper.RestClient, SettingsService.GetTimestamp(), SettingsService.GetApiKey()).HasUpdates);
            Assert.True(wrapper.UpdateModule(Parameters, SettingsService.GetKey(), SettingsService.GetApiKey()).Success);

            // The caches the splash screen loads before launching (OnStartApp).
            Assert.Equal("Burgers maison", CategoryService.GetCategoryById(2).Names.Single().Text);
            Assert.Empty(CategoryService.GetCategoryById(1).Products);
            var burgerModel = ProductService.GetProductById(10);
            Assert.Equal(10.5, burgerModel.Price);
            Assert.True(burgerModel.Options.Single().Mandatory);
            Assert.Equal("Saignant", burgerModel.Options.Single().Values.Single().Names.Single().Text);
            Assert.Equal("burger picture", File.ReadAllText(burgerModel.ImagePath));
            Assert.Equal("Sauce", ProductService.GetProductById(12).Names.Single().Text);
            var combinationModel = MenuService.GetMenus().Single().Combinations.Single(m => m.Id == 21);
            Assert.Equal((13.5, 10), (combinationModel.Price, combinationModel.Products.Single().Id));
            // Both timestamps moved from 100 to 200.
            Assert.Equal((200L, 200L), (SettingsService.GetTimestamp(), SettingsService.GetPubTimestamp()));
            Assert.Equal("A propos 2", SettingsService.GetFirstSettings().About.Single().Text);
            using (var c = new SelrolioContext())
                Assert.Equal(new[] { 3, 4 }, c.Games.Select(g => g.Id).OrderBy(i => i));
            var ad = AdsService.GetAds().Single();
            Assert.Equal(("Pub 2", "ad two"), (ad.Title, File.ReadAllText(ad.MediaPath)));
            // The first ad's file was removed when the ad was replaced.
            Assert.False(File.Exists(Tools.ToDataPath("pub.jpg")));
        }

        [Fact]
        public void ARefusalOrNoAnswerGivesAnUpdateErrorAndLeavesTheDatabase()
        {
            var before = Snapshot();
            var wrapper = new UpdateWrapper();
            var refused = wrapper.UpdateModule(Parameters, "KEY-1", "wrong-token");
            // A wrong API token is refused with InvalidKey, and the manager's status ends as
            // UpdateDataError.
            Assert.Equal((false, EErrorCodes.InvalidKey, EUpdateStatus.UpdateDataError), (refused.Success, refused.Code, wrapper.Manager.UpdateStatus));
            Assert.False(wrapper.CheckUpdate(wrapper.RestClient, 0, "wrong-token").HasUpdates);
            // The stub is restarted in finally, so later tests still find it even if an assertion
            // fails.
            _backOffice.Stop();
            try
            {
                wrapper = new UpdateWrapper();
                var unreachable = wrapper.UpdateModule(Parameters, "KEY-1", "api-token");
                // With nothing listening on the port, the result is NoNetwork, again with
                // UpdateDataError.
                Assert.Equal((false, EErrorCodes.NoNetwork, EUpdateStatus.UpdateDataError), (unreachable.Success, unreachable.Code, wrapper.Manager.UpdateStatus));
                Assert.False(wrapper.CheckUpdate(wrapper.RestClient, 0, "api-token").HasUpdates);
                Assert.False(AdsWrapper.CheckUpdateAds(0, "KEY-1").HasUpdates);
            }
            finally
            {
                _backOffice.Start();
            }
            // Neither failure changed counts or the stored timestamp.
            Assert.Equal(before, Snapshot());
        }

        [Fact]
        public void AMediaThatCannotBeDownloadedStopsTheInstall()
        {
            var before = Snapshot();
            // A media URL on the stub's port that the stub has no file for. The same list is
            // passed as both FileUpdates and Medias.
            var missing = new List<MediaObjectResponse> { new MediaObjectResponse { Id = 9, Url = "http://127.0.0.1:47812/media/missing.jpg", Size = 5 } };
            var response = new GenericResponse { Timestamp = 300, Updates = new GenericUpdates { FileUpdates = missing, Medias = missing } };
            try
            {
                // The second response is empty. The failed download must throw and leave the
                // database as it was.
                Assert.ThrowsAny<Exception>(() => new UpdateManager().InstallUpdates(response, new GenericResponse(), "KEY-1", "api-token"));
                Assert.Equal(before, Snapshot());
            }
            finally
            {
                // A failed download may leave the Temp folder behind, so it is removed here.
                if (Directory.Exists(Tools.ToDataPath("Temp")))
                    Directory.Delete(Tools.ToDataPath("Temp"), true);
            }
        }

        [Fact]
        public void AnItemKeepsItsPictureWithoutTheNewFileAndTakesTheOneAlreadyThere()
        {
            // CreateDirectory does nothing if the folder exists. It is needed when the fixture
            // created the directory and nothing has filled it yet.
            Directory.CreateDirectory(Tools.GetDataDirectory());
            var old = Tools.ToDataPath("old-item.jpg");
            var there = Tools.ToDataPath("there.jpg");
            File.WriteAllText(old, "old picture");
            File.WriteAllText(there, "picture there");
            try
            {
                var item = new Product { ImagePath = old };
                // Media 9 points at an absent file, so the item keeps its current picture.
                item.UpdateProduct(null, Item(9), new List<MediaObjectResponse> { new MediaObjectResponse { Id = 9, Url = "http://127.0.0.1/media/absent.jpg" } });
                Assert.Equal("old picture", File.ReadAllText(item.ImagePath));
                // Media 8 names there.jpg, which already sits in the data folder. The item takes
                // that file and the old picture is deleted.
                item.UpdateProduct(null, Item(8), new List<MediaObjectResponse> { new MediaObjectResponse { Id = 8, Url = "http://127.0.0.1/media/there.jpg" } });
                Assert.Equal("picture there", File.ReadAllText(item.ImagePath));
                Assert.False(File.Exists(old));
            }
            finally
            {
                File.Delete(old);
                File.Delete(there);
            }
        }

        /// <summary>
        /// A minimal item with Id 30 and empty lists. Its one media entry carries only the Id that
        /// UpdateProduct matches against the media list it is given.
        /// </summary>
        private static ItemsResponse Item(int mediaId) => new ItemsResponse
        {
            Id = 30, Titles = new List<LocalizedTextResponse>(), Attributes = new List<AttributeResponse>(), Options = new List<OptionItemReponse>(),
            Medias = new List<MediaResponse> { new MediaResponse { Media = new MediaObjectResponse { Id = mediaId } } }
        };

        /// <summary>
        /// The result has the form "categories items ads timestamp". For example, 2 categories, 3
        /// items, 1 ad and timestamp 100 give "2 3 1 100". With no settings row, the timestamp part
        /// is empty.
        /// </summary>
        private static string Snapshot()
        {
            using (var c = new SelrolioContext())
                return $"{c.Categories.Count()} {c.Products.Count()} {c.Ads.Count()} {c.Settings.FirstOrDefault()?.LastUpdateTimeStamp}";
        }
    }
}
