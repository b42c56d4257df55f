/*
 * Loads and saves the launcher's on-disk state under the common application data folder. The state
 * is a global config.xml, a category.xml, optional logo and background images, and one subfolder
 * per application holding a settings XML plus line and grid images. LoadConfiguration must run
 * first: it checks the license, fills GlobalSettings.Instance and builds CategoryViewModels, which
 * SaveConfiguration and both DeleteApplication overloads then read or change. SaveConfiguration
 * renumbers the categories and applications, then rewrites each application's settings.xml through
 * WriteApplicationInfo, then category.xml, then config.xml. Most text values pass through
 * Utils.Encrypt when written and Utils.DecryptString when read, always with the "=" argument, so
 * the two sides must stay paired.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Windows;
using System.Xml.Linq;
using Norbezo;
using Norbezo.Extensions;
using Norbezo.Models;
using Norbezo.VirtualKeyboard.ViewModel;
using Bellabex.LicenseCheck;
using Bellabex.LicenseCheck.Rights;
using IWshRuntimeLibrary;
using Launcher.Models;
using Launcher.ViewModels;
using File = System.IO.File;
using NLog;

namespace Launcher.Core.DataManagers
{
    /// <summary>
    /// Le DataWrapper est le controlleur principal des entrées / sorties du launcher.
    /// Il assure la lecture et l'écriture de fichiers, ainsi que la gestion de la création de nouvelles applications
    /// </summary>
    public static class DataWrapper
    {
        //chemin du dossier contenant les paramètres
        private const string PathDataFolder = "\\Bellabex\\LauncherV2\\";
        //nom du fichier contenant les paramètres de l'application
        private const string NameFile = "settings.xml";
        //nom du fichier contenant les paramètres du launcher
        private const string ConfigNameFile = "config.xml";
        //nom du fichier de l'image de lancement des applications
        private const string LogoNamePath = "logo";
        //nom du fichier de l'image du fond d'écran
        private const string BackgroundNamePath = "background";
        //nom du fichier de l'image verticale
        private const string GridNamePath = "image_g";
        //nom du fichier de l'image horizontale
        private const string LineNamePath = "image_l";

        /// <summary>
        /// Compared against lowercased file names in LoadConfiguration, so like ConfigNameFile it
        /// has to stay all lowercase or it will never match.
        /// </summary>
        private const string CategoryFile = "category.xml";
        /// <summary>
        /// Product name written when a target file reports none. IsAppPathAvailable accepts this
        /// value for any file, so entries saved with it always pass the product check on reload.
        /// </summary>
        private const string DefaultSecurity = "Bellabex";

        //Chaine de valeurs du XML d'informations globales
        private const string InfoTag = "Info";
        /// <summary>
        /// Element names of each application's settings XML. Readers look them up with Descendants,
        /// so a tag matches at any depth and the first match in document order wins.
        /// </summary>
        private const string DescriptionTag = "Description";
        private const string NameTag = "Name";
        private const string ClosableTag = "IsClosable";
        private const string CategoryTag = "Category";
        private const string OrderAppTag = "Order";
        private const string CategoryIdTag = "Id";
        /// <summary>
        /// Root element of category.xml. Each category under it is an element named by
        /// CategoryIdTag, and LoadCategories reads those elements back.
        /// </summary>
        private const string CategoriesTag = "Names";
        /// <summary>
        /// In an application's XML only the presence of this element counts, and
        /// WriteApplicationInfo writes it empty. In category.xml it is an attribute parsed as a
        /// boolean.
        /// </summary>
        private const string IsBellabexTag = "IsBellabex";
        private const string IsOmnitappsTag = "IsOmnitapps";
        private const string ConfigurationNameTag = "Configuration";

        /// <summary>
        /// Wraps the Path and ProductName pair. Path is stored as typed, possibly with a %VARIABLE%
        /// prefix, while ProductName is encrypted.
        /// </summary>
        private const string LinkTag = "Link";
        private const string AppPathTag = "Path";
        private const string AppNameTag = "ProductName";
        private const string SettingsTag = "Settings";
        private const string PasswordTag = "Password";
        private const string IdleTag = "Idle";
        private const string DefaultLanguageTag = "Default";
        private const string AvailableLanguagesTag = "AvailableLanguages";
        private const string AvailableLanguageTag = "AvailableLanguage";

        public static readonly int TapTolerance = 12;
        public static readonly int FirstDay = 5735;
        /// <summary>
        /// The build number is shifted down by FirstDay and the other parts are kept. For example,
        /// assembly version 2.1.5800.3 is shown as 2.1.65.3.
        /// </summary>
        public static readonly string Version = Assembly.GetExecutingAssembly().GetName().Version.Major + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor + "." + (Assembly.GetExecutingAssembly().GetName().Version.Build - FirstDay) + "." + Assembly.GetExecutingAssembly().GetName().Version.Revision;
        
        /// <summary>
        /// Null until LoadConfiguration assigns it. SaveConfiguration, SaveCategories and the first
        /// DeleteApplication overload all read this shared collection.
        /// </summary>
        public static ObservableCollection<CategoryViewModel> CategoryViewModels;
        /// <summary>
        /// Created when the type is initialised, so KeyBoardViewModel returns this one shared
        /// instance until a caller replaces it.
        /// </summary>
        static VirtualKeyBoardViewModel _virtualKeyBoardViewModel=new VirtualKeyBoardViewModel();

        /// <summary>
        /// Infos de licence de LauncherV2
        /// </summary>
        public static LauncherV2Rights LauncherRights { get; set; }

        /// <summary>
        /// Definit si la licence a été locale est valide
        /// </summary>
        public static bool LicenseActive { get; set; }

        public static VirtualKeyBoardViewModel KeyBoardViewModel
        {
            get { return _virtualKeyBoardViewModel; }
            set { _virtualKeyBoardViewModel = value; }
        }

        /// <summary>
        /// Entry point for startup; the license check runs before any file is read. On a first run
        /// it writes default settings and publishes an empty category list. Otherwise it loads
        /// global settings, categories, images and one application per subfolder, drops empty
        /// categories and sorts what remains. XML or number parsing errors inside it are not caught
        /// here.
        /// </summary>
        public static void LoadConfiguration()
        {
            GetLicenceRights();
            var loadedCategories = new ObservableCollection<CategoryViewModel>();

            //récupération du path %ALLUSERS%
            var applicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // PathDataFolder starts and ends with a backslash, so appending it to the special
            // folder path yields a complete folder path that file names can be added to directly.
            var pathDataFolder = applicationData + PathDataFolder;

            // No data folder means a first run. WriteGlobablSettings creates the folder and writes
            // config.xml, so the next start takes the normal path below.
            if (!Directory.Exists(pathDataFolder))
            {
                //si le dossier des paramètres n'existe pas, on initialise et on sauvegarde les paramètres par défaut
                GlobalSettings.Instance.Password = "a".ToSecureString().ToByteArray();
                GlobalSettings.Instance.IdleTimer = 90;
                //on ajoute le français comme langage par défaut
                GlobalSettings.Instance.AvailableLanguages.Add(ELanguage.French);
                GlobalSettings.Instance.CurrentLanguage = ELanguage.French;
                WriteGlobablSettings();
                CategoryViewModels = loadedCategories;
                return;
            }

            //chargement du fichier de configuration
            var configFile = Directory.GetFiles(pathDataFolder).FirstOrDefault(f => Path.GetFileName(f).ToLower().Equals(ConfigNameFile));
            LoadGlobalSettings(configFile);
            var categoryFile = Directory.GetFiles(pathDataFolder).FirstOrDefault(f => Path.GetFileName(f).ToLower().Equals(CategoryFile));

            // Without category.xml the categories come only from the ids found in the
            // applications, and AddInMyCategory creates them.
            if (categoryFile != null)
            {
                var categoryLoad = XElement.Load(categoryFile);
                LoadCategories(loadedCategories, categoryLoad);
            }


            var allFiles = Directory.GetFiles(pathDataFolder);

            string resultLogoPath = null;
            string resultBackgroundPath = null;

            foreach (var file in allFiles)
            {
                // The name without extension must equal the constant exactly, including case, and
                // only the first file with a .bmp, .jpg, .jpeg or .png extension is kept. When
                // none matches, LogoPath is reset to null.
                if (Path.GetFileNameWithoutExtension(file) == LogoNamePath)
                {
                    if (file.ToLower().EndsWith(".bmp") || file.ToLower().EndsWith(".jpg") || file.ToLower().EndsWith(".jpeg") || file.ToLower().EndsWith(".png"))
                    {
                        resultLogoPath = file;
                        break;
                    }
                }
            }

            GlobalSettings.Instance.LogoPath = resultLogoPath;


            foreach (var file in allFiles)
            {
                if (Path.GetFileNameWithoutExtension(file) == BackgroundNamePath)
                {
                    if (file.ToLower().EndsWith(".bmp") || file.ToLower().EndsWith(".jpg") || file.ToLower().EndsWith(".jpeg") || file.ToLower().EndsWith(".png"))
                    {
                        resultBackgroundPath = file;
                        break;
                    }
                }
            }
            GlobalSettings.Instance.BackgroundPath = resultBackgroundPath;

            // Each subfolder is one application, and a subfolder with no .xml file is skipped.
            var subFolders = Directory.GetDirectories(pathDataFolder);
            for (var i = 0; i < subFolders.Length; i++)
            {
                var tmpApplicationViewModel = new ApplicationViewModel();
                // Takes the first .xml file in the folder whatever its name, so a folder should
                // not hold more than one XML file.
                var attachedFile = Directory.GetFiles(subFolders[i]).FirstOrDefault(f =>
                {
                    var ext = Path.GetExtension(f);
                    return ext != null && ext.ToLower() == ".xml";
                });

                if (attachedFile != null)
                {
                    var xmlFile = XElement.Load(attachedFile);

                    var applicationDatas = GetApplicationDatas(xmlFile);

                    // The match is on the end of the full path and is case-insensitive, so
                    // "Image_L.PNG" matches. When nothing matches, PictureLinePath keeps the
                    // model's initial value.
                    var linePicturePath = Directory.GetFiles(subFolders[i])
                        .FirstOrDefault(
                            f =>
                                f.ToLower().EndsWith("image_l.jpg") || f.ToLower().EndsWith("image_l.png") ||
                                f.ToLower().EndsWith("image_l.bmp") || f.ToLower().EndsWith("image_l.jpeg"));
                    if (linePicturePath != null)
                    {
                        applicationDatas.PictureLinePath = linePicturePath;
                    }

                    var gridPicturePath = Directory.GetFiles(subFolders[i])
                        .FirstOrDefault(
                            f =>
                                f.ToLower().EndsWith("image_g.jpg") || f.ToLower().EndsWith("image_g.png") ||
                                f.ToLower().EndsWith("image_g.bmp") || f.ToLower().EndsWith("image_g.jpeg"));

                    // An application with only a line image uses that same file for the grid view.
                    applicationDatas.PictureGridPath = gridPicturePath ?? linePicturePath;

                    // The folder name is the application's identity. DeleteApplication matches on
                    // it, and WriteApplicationInfo writes back into the folder with this name.
                    applicationDatas.NameFolder = Path.GetFileName(subFolders[i]);
                    // The model created with the view model is disposed and replaced by the one
                    // built from the XML.
                    tmpApplicationViewModel.Model.Dispose();
                    tmpApplicationViewModel.Model = null;
                    tmpApplicationViewModel.Model = applicationDatas;

                    // An application with no usable Category value gets a 14-digit timestamp as
                    // its id. AddInMyCategory then opens a new category for it, and any others
                    // that fall back within the same second share it.
                    var category = GetSettingValue(xmlFile, CategoryTag, DateTime.Now.ToString("yyyyMMddHHmmss"));

                    AddInMyCategory(loadedCategories, tmpApplicationViewModel, category);
                }
            }

            // Categories left with no applications, including ones listed in category.xml that no
            // folder refers to, are removed here, so they also disappear from category.xml on the
            // next save.
            var categoryToSupp = new List<CategoryViewModel>();

            foreach (var category in loadedCategories)
            {
                if (category.Applications != null && category.Applications.Count > 0)
                {
                    // OrderBy is stable, so applications with equal Order values keep the order in
                    // which their folders were listed.
                    category.Applications =
                        new ObservableCollection<ApplicationViewModel>(category.Applications.OrderBy(
                            vm => vm.Model.Order));
                }
                else
                {
                    categoryToSupp.Add(category);
                }
            }

            foreach (var category in categoryToSupp)
            {
                loadedCategories.Remove(category);
            }

            categoryToSupp.Clear();

            // Categories created by AddInMyCategory keep whatever Order a new CategoryModel starts
            // with until SaveConfiguration renumbers them.
            CategoryViewModels =
                new ObservableCollection<CategoryViewModel>(
                    loadedCategories.OrderBy(cat => cat.Model.Order));
        }

        /// <summary>
        /// Adds one view model per element named by CategoryIdTag, in file order. The attribute
        /// names read here must match the ones SaveCategories writes.
        /// </summary>
        private static void LoadCategories(ObservableCollection<CategoryViewModel> categoriesViewModel,
            XElement load)
        {
            foreach (var xElement in load.Elements(CategoryIdTag))
            {
                var categoryViewModel = new CategoryViewModel();
                // The Order and Value attributes are required: a missing one makes Attribute
                // return null and the dereference throws, and a non-numeric Order makes Convert
                // throw. IsBellabex is optional and is ignored when it does not parse.
                categoryViewModel.Model.Order = Convert.ToInt32(xElement.Attribute(OrderAppTag).Value);
                categoryViewModel.Model.CategoryId = xElement.Attribute("Value").Value;
                bool isBellabex;
                if (xElement.Attribute(IsBellabexTag) != null && Boolean.TryParse(xElement.Attribute(IsBellabexTag).Value, out isBellabex))
                {
                    categoryViewModel.Model.IsBellabex = isBellabex;
                }

                categoryViewModel.GetLocalizedName(xElement);

                categoriesViewModel.Add(categoryViewModel);
            }
        }

        /// <summary>
        /// Looks up a category by exact, case-sensitive id. The first matching category receives
        /// the application; otherwise a new category with that id is appended, so later
        /// applications with the same id join it.
        /// </summary>
        private static void AddInMyCategory(ObservableCollection<CategoryViewModel> categoriesViewModel,
            ApplicationViewModel currentApplicationViewModel, string category)
        {
            var catToAdd = categoriesViewModel.FirstOrDefault(model => model.Model.CategoryId == category);
            if (catToAdd != null)
            {
                catToAdd.Applications.Add(currentApplicationViewModel);
            }
            else
            {
                // The new category takes the application's category id, so the other applications
                // of that id join it and it can be saved.
                var newCategory = new CategoryViewModel();
                newCategory.Model.CategoryId = category;
                newCategory.Applications.Add(currentApplicationViewModel);
                categoriesViewModel.Add(newCategory);
            }
        }

        /// <summary>
        /// Builds an ApplicationModel from one application's XML. Missing booleans fall back to
        /// defaults, and names and descriptions are decrypted per language. The stored path is
        /// checked against the program's product name; when the check fails, the path and product
        /// name are blanked rather than dropped.
        /// </summary>
        private static ApplicationModel GetApplicationDatas(XElement xElement)
        {
            var retVal = new ApplicationModel();
            retVal.IsClosable = GetSettingValue(xElement, ClosableTag, true);
            GetDescriptions(retVal, xElement);
            GetNames(retVal, xElement);

            bool isBellabex;
            // Uses presence only: any IsBellabex element, even an empty one, sets the flag, and
            // its text is ignored.
            GetXmlTagValue(xElement, IsBellabexTag, out isBellabex);
            retVal.IsBellabex = isBellabex;

            // WriteApplicationInfo writes this element with a Configuration child. Its Value is
            // that child's text, which is non-empty, so GetSettingValue returns true unless the
            // decrypted text parses as a boolean.
            retVal.IsOmnitapps = GetSettingValue(xElement, IsOmnitappsTag, false);

            // A missing tag gives "0" and so order 0. A decrypted value that is not an integer
            // throws out of LoadConfiguration.
            retVal.Order = Convert.ToInt32(GetSettingValue(xElement, OrderAppTag, "0"));
            var desWithLinks = xElement.Descendants(LinkTag);

            var allTagsWithLinks = desWithLinks as IList<XElement> ?? desWithLinks.ToList();
            if (allTagsWithLinks.Any())
            {
                // Only the first Path and ProductName under the Link elements are used. The path
                // is not decrypted because WriteApplicationInfo stores it as plain text.
                var appPath = allTagsWithLinks.Descendants(AppPathTag).ToList()[0].Value;
                var prodName = Utils.DecryptString(allTagsWithLinks.Descendants(AppNameTag).ToList()[0].Value, "=");
                // Guards against a path that now points at a different program. The product name
                // read from the file must equal the stored one, or the stored one must be
                // DefaultSecurity.
                if (IsAppPathAvailable(appPath, prodName))
                {
                    retVal.AppPath = allTagsWithLinks.Descendants(AppPathTag).ToList()[0].Value;
                    retVal.ProductName = prodName;
                }
                else
                {
                    // The application is still listed, with an empty path and product name.
                    retVal.AppPath = "";
                    retVal.ProductName = "";
                }
            }

            if (retVal.IsOmnitapps)
            {
                // Reached only when the IsOmnitapps value came out true. The first Configuration
                // element under it holds the encrypted configuration name.
                var desWithLinksOmnitapps = xElement.Descendants(IsOmnitappsTag);

                var allTagsWithLinksOmnitapps = desWithLinksOmnitapps as IList<XElement> ?? desWithLinksOmnitapps.ToList();
                if (allTagsWithLinksOmnitapps.Any())
                {
                    retVal.OmnitappsConfigurationName = Utils.DecryptString(allTagsWithLinksOmnitapps.Descendants(ConfigurationNameTag).ToList()[0].Value, "=");
                }
            }
            return retVal;
        }

        /// <summary>
        /// Each child of the Name element is one language. The child's element name is converted
        /// with GetLanguage and its text is decrypted.
        /// </summary>
        private static void GetNames(ApplicationModel applicationModel, XElement xElement)
        {
            var allNames = xElement.Elements(NameTag).Descendants();
            foreach (var name in allNames)
            {
                applicationModel.LocalizedName.Add(name.Name.ToString().GetLanguage(), Utils.DecryptString(name.Value, "="));
            }
        }

        /// <summary>
        /// Returns true when the file the path resolves to (or a shortcut's target) reports the
        /// expected product name, or when the expected name is DefaultSecurity. Any exception, such
        /// as a missing file or an undefined environment variable, is logged and gives false.
        /// </summary>
        private static bool IsAppPathAvailable(string appPath, string productName)
        {
            try
            {
                string fileProductName;
                if (appPath.Contains("%"))
                {
                    // Splitting "%ProgramFiles%\App\a.exe" on '%' gives "", "ProgramFiles" and
                    // "\App\a.exe". The variable's expanded folder is then joined with the
                    // remainder, which keeps its leading backslash.
                    var pathEnv = appPath.Split('%', '%');

                    appPath = new DirectoryInfo(Environment.GetEnvironmentVariable(pathEnv[1])).FullName + pathEnv[2];
                }
                if (appPath.ToLower().EndsWith(".lnk"))
                {
                    fileProductName = GetLnkTargetProductName(appPath);
                }
                else
                {
                    fileProductName = FileVersionInfo.GetVersionInfo(appPath).ProductName;
                }

                // The file's product name is trimmed before comparing, matching how
                // WriteApplicationInfo and GetLnkTargetProductName store it.
                if ((fileProductName != null && productName == fileProductName.Trim()) || productName == DefaultSecurity)
                    return true;
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Public variant that only checks the file can be read. It expands a leading %VARIABLE%
        /// the same way, and FileVersionInfo.GetVersionInfo throws for a missing file, which ends
        /// in the catch and returns false.
        /// </summary>
        public static bool IsAppPathAvailable(string appPath)
        {
            try
            {
                if (appPath.Contains("%"))
                {
                    var pathEnv = appPath.Split('%', '%');

                    appPath = new DirectoryInfo(Environment.GetEnvironmentVariable(pathEnv[1])).FullName + pathEnv[2];
                }
                if (FileVersionInfo.GetVersionInfo(appPath) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same scheme as GetNames: each child of the Description element is one language whose
        /// text is decrypted.
        /// </summary>
        private static void GetDescriptions(ApplicationModel applicationModel, XElement xElement)
        {
            var allDescriptions = xElement.Elements(DescriptionTag).Descendants();
            foreach (var desc in allDescriptions)
            {
                applicationModel.LocalizedDescription.Add(desc.Name.ToString().GetLanguage(),
                    Utils.DecryptString(desc.Value, "="));
            }
        }

        /// <summary>
        /// Returns defaultValue only when the tag is absent. A tag that is present gives true when
        /// empty or when its decrypted text does not parse, and the parsed value otherwise. So
        /// "False" reads as false, while "no" reads as true.
        /// </summary>
        private static bool GetSettingValue(XElement xElement, string tag, bool defaultValue = true)
        {
            bool result;
            var tagValue = GetXmlTagValue(xElement, tag, out result);
            if (result)
            {
                if (!string.IsNullOrEmpty(tagValue))
                {
                    bool parse;
                    return Boolean.TryParse(Utils.DecryptString(tagValue, "="), out parse) ? parse : true;
                }
                return true;
            }
            return defaultValue;
        }

        /// <summary>
        /// A tag that is absent or empty yields defaultValue, and only the absent case logs a
        /// warning. Any other value is returned decrypted.
        /// </summary>
        private static string GetSettingValue(XElement xElement, string tag, string defaultValue = "")
        {
            bool result;
            var tagValue = GetXmlTagValue(xElement, tag, out result);
            if (result)
            {
                return string.IsNullOrEmpty(tagValue) ? defaultValue : Utils.DecryptString(tagValue, "=");
            }
            LogManager.GetCurrentClassLogger().Warn("Erreur de chargement lors de la lecture du fichier. Impossible de récupérer la balise " + tag);
            return defaultValue;
        }

        /// <summary>
        /// Takes the first element with this name anywhere below xelement and returns its text,
        /// which includes the text of its children. result tells an absent tag, which returns an
        /// empty string, apart from an empty one.
        /// </summary>
        private static string GetXmlTagValue(XElement xelement, string tag, out bool result)
        {
            var element = xelement.Descendants(tag);
            var allSettings = element as IList<XElement> ?? element.ToList();
            if (allSettings.Any())
            {
                result = true;
                return allSettings[0].Value;
            }
            result = false;
            return string.Empty;
        }

        /// <summary>
        /// Rebuilds GlobalSettings from config.xml, or writes the defaults when the file is
        /// missing. The language list is cleared first, so languages are never duplicated across
        /// reloads.
        /// </summary>
        private static void LoadGlobalSettings(string xmlFile)
        {
            // The whole rebuild, clear plus refill, runs under a lock on the language list, so
            // other code that locks the same list never sees it half filled.
            lock (GlobalSettings.Instance.AvailableLanguages)
            {
                GlobalSettings.Instance.AvailableLanguages.Clear();

                //si le fichier existe pas, on rajoute le pass par défaut (a), on met le temps de latence à 90, on ajoute le français comme langage par défaut,
                //on sauvegarde la langage courant dans fichier
                if (File.Exists(xmlFile))
                {
                    var xe = XElement.Load(xmlFile);

                    var password = xe.Descendants(PasswordTag).FirstOrDefault();
                    // The password is stored as Base64 with no encryption, as WriteGlobablSettings
                    // writes it. Without the tag, the default password bytes are used.
                    GlobalSettings.Instance.Password = password != null ? Convert.FromBase64String(password.Value) : "a".ToSecureString().ToByteArray();

                    var idle = xe.Descendants(IdleTag).FirstOrDefault();
                    // Without the tag the idle timer is 90. A decrypted value that is not an
                    // integer makes int.Parse throw out of LoadConfiguration.
                    GlobalSettings.Instance.IdleTimer = idle != null ? int.Parse(Utils.DecryptString(idle.Value, "=")) : 90;

                    // Descendants of the AvailableLanguages element are the languages to read. The
                    // same query is re-run for each index below.
                    int length = xe.Descendants(AvailableLanguagesTag).Descendants().Count();

                    for (int i = 0; i < length; i++)
                    {
                        GlobalSettings.Instance.AvailableLanguages.Add(Utils.DecryptString(xe.Descendants(AvailableLanguagesTag).Descendants().ElementAt(i).Value, "=").GetLanguage());
                        // Any attribute marks the current language, not only the Default attribute
                        // written on save. When several children carry one, the last wins; when
                        // none does, CurrentLanguage and DefaultLanguage keep their previous
                        // values.
                        if (xe.Descendants(AvailableLanguagesTag).Descendants().ElementAt(i).HasAttributes)
                        {
                            GlobalSettings.Instance.CurrentLanguage = GlobalSettings.Instance.AvailableLanguages[i];
                            GlobalSettings.Instance.DefaultLanguage = GlobalSettings.Instance.CurrentLanguage;
                        }
                    }

                    // An empty language list in the file still leaves French as the only available
                    // and current language.
                    if (GlobalSettings.Instance.AvailableLanguages.Count == 0)
                    {
                        GlobalSettings.Instance.AvailableLanguages.Add(ELanguage.French);
                        GlobalSettings.Instance.CurrentLanguage = ELanguage.French;
                    }
                }
                else
                {
                    // Same defaults as a first run. Writing them recreates config.xml, so the next
                    // load reads it back.
                    GlobalSettings.Instance.Password = "a".ToSecureString().ToByteArray();
                    GlobalSettings.Instance.IdleTimer = 90;

                    GlobalSettings.Instance.AvailableLanguages.Add(ELanguage.French);
                    GlobalSettings.Instance.CurrentLanguage = ELanguage.French;
                    WriteGlobablSettings();
                }
            }
        }

        /// <summary>
        /// Writes one application's settings.xml and copies its images into the application's
        /// subfolder under the data folder. The product name is taken from the program file at
        /// write time, so a path that no longer resolves throws before anything is saved. Every
        /// exception is only printed, which leaves the previous files in place.
        /// </summary>
        public static void WriteApplicationInfo(ApplicationModel applicationModel, CategoryModel category)
        {
            try
            {
                string productName;
                string appPathResult;
                // A path containing '%' is expanded just to find the file, as in
                // IsAppPathAvailable; the XML still stores the unexpanded AppPath.
                if (applicationModel.AppPath.Contains("%"))
                {
                    var pathEnv = applicationModel.AppPath.Split('%', '%');


                    appPathResult = new DirectoryInfo(Environment.GetEnvironmentVariable(pathEnv[1])).FullName + pathEnv[2];
                }
                else
                {
                    appPathResult = applicationModel.AppPath;
                }

                // For a shortcut, the product name comes from its target and falls back to
                // DefaultSecurity when the target has none.
                if (appPathResult.ToLower().EndsWith(".lnk"))
                {
                    productName = GetLnkTargetProductName(appPathResult);
                }
                else
                {
                    productName = FileVersionInfo.GetVersionInfo(appPathResult).ProductName;
                    // A file without a product name is saved as DefaultSecurity, which
                    // IsAppPathAvailable accepts unconditionally on the next load.
                    productName = productName != null ? productName.Trim() : DefaultSecurity;
                }

                var prodName = Utils.Encrypt(productName, "=");

                // The tag names and nesting here must match what GetApplicationDatas reads:
                // Category holds the category's id, and Order holds the position SaveConfiguration
                // assigned.
                var writeValues = new XElement(InfoTag,
                    new XElement(ClosableTag, Utils.Encrypt(applicationModel.IsClosable.ToString(), "=")),
                    new XElement(CategoryTag, Utils.Encrypt(category.CategoryId, "=")),
                    new XElement(OrderAppTag, Utils.Encrypt(applicationModel.Order.ToString(), "=")),
                    new XElement(LinkTag, new XElement(AppPathTag, applicationModel.AppPath), new XElement(AppNameTag, prodName))
                );

                var writeDoc = new XDocument(new XDeclaration("1.0", "UTF-8", null), writeValues);

                // Only French, English, German and Italian are written, in that order, and entries
                // with null text are skipped. Any other language in the dictionary is lost on
                // save.
                if (applicationModel.LocalizedDescription != null && applicationModel.LocalizedDescription.Any())
                {
                    var descriptionXelement = new XElement(DescriptionTag);

                    if (applicationModel.LocalizedDescription.ContainsKey(ELanguage.French) &&
                        applicationModel.LocalizedDescription[ELanguage.French] != null)
                    {
                        descriptionXelement.Add(new XElement(ELanguage.French.ToString(),
                            Utils.Encrypt(applicationModel.LocalizedDescription[ELanguage.French], "=")));
                    }

                    if (applicationModel.LocalizedDescription.ContainsKey(ELanguage.English) &&
                        applicationModel.LocalizedDescription[ELanguage.English] != null)
                    {
                        descriptionXelement.Add(new XElement(ELanguage.English.ToString(),
                            Utils.Encrypt(applicationModel.LocalizedDescription[ELanguage.English], "=")));
                    }

                    if (applicationModel.LocalizedDescription.ContainsKey(ELanguage.German) &&
                        applicationModel.LocalizedDescription[ELanguage.German] != null)
                    {
                        descriptionXelement.Add(new XElement(ELanguage.German.ToString(),
                            Utils.Encrypt(applicationModel.LocalizedDescription[ELanguage.German], "=")));
                    }

                    if (applicationModel.LocalizedDescription.ContainsKey(ELanguage.Italian) &&
                        applicationModel.LocalizedDescription[ELanguage.Italian] != null)
                    {
                        descriptionXelement.Add(new XElement(ELanguage.Italian.ToString(),
                            Utils.Encrypt(applicationModel.LocalizedDescription[ELanguage.Italian], "=")));
                    }

                    writeValues.Add(descriptionXelement);
                }

                if (applicationModel.LocalizedName != null && applicationModel.LocalizedName.Any())
                {
                    var nameXelement = new XElement(NameTag);

                    if (applicationModel.LocalizedName.ContainsKey(ELanguage.French) &&
                        applicationModel.LocalizedName[ELanguage.French] != null)
                    {
                        nameXelement.Add(new XElement(ELanguage.French.ToString(),
                            Utils.Encrypt(applicationModel.LocalizedName[ELanguage.French], "=")));
                    }

                    if (applicationModel.LocalizedName.ContainsKey(ELanguage.English) &&
                        applicationModel.LocalizedName[ELanguage.English] != null)
                    {
                        nameXelement.Add(new XElement(ELanguage.English.ToString(),
                            Utils.Encrypt(applicationModel.LocalizedName[ELanguage.English], "=")));
                    }

                    if (applicationModel.LocalizedName.ContainsKey(ELanguage.German) &&
                        applicationModel.LocalizedName[ELanguage.German] != null)
                    {
                        nameXelement.Add(new XElement(ELanguage.German.ToString(),
                            Utils.Encrypt(applicationModel.LocalizedName[ELanguage.German], "=")));
                    }

                    if (applicationModel.LocalizedName.ContainsKey(ELanguage.Italian) &&
                        applicationModel.LocalizedName[ELanguage.Italian] != null)
                    {
                        nameXelement.Add(new XElement(ELanguage.Italian.ToString(),
                            Utils.Encrypt(applicationModel.LocalizedName[ELanguage.Italian], "=")));
                    }

                    writeValues.Add(nameXelement);
                }

                // Written as an empty element because the reader checks only for its presence.
                if (applicationModel.IsBellabex)
                {
                    writeValues.Add(new XElement(IsBellabexTag));
                }
                // Holds the configuration name in a child element, so the IsOmnitapps element
                // itself is never empty and GetSettingValue reads it as true.
                if (applicationModel.IsOmnitapps)
                {
                    var omni = new XElement(IsOmnitappsTag, new XElement(ConfigurationNameTag, Utils.Encrypt(applicationModel.OmnitappsConfigurationName, "=")));
                    writeValues.Add(omni);
                }
                Console.WriteLine("XDoc written");
                // Existing folder: each image is replaced only when it comes from somewhere else.
                // New folder: the else branch creates it and copies the images.
                if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                     "\\\\Bellabex\\LauncherV2\\" + applicationModel.NameFolder))
                {
                    // The grid image is copied only when its source still exists. Otherwise the
                    // stored grid image is left as it is.
                    if (applicationModel.PictureGridPath != null && File.Exists(applicationModel.PictureGridPath))
                    {
                        var resultfileGrid = Directory.GetFiles(
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            "\\\\Bellabex\\LauncherV2\\" + applicationModel.NameFolder + "\\").FirstOrDefault(
                                f => Path.GetFileNameWithoutExtension(f) == GridNamePath);

                        if (resultfileGrid != null)
                        {
                            // When the source already sits in this application's folder, it is the
                            // stored image itself, and deleting it first would destroy the file to
                            // be copied.
                            if (Path.GetDirectoryName(applicationModel.PictureGridPath) + "\\" !=
                                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                PathDataFolder + applicationModel.NameFolder + "\\")
                            {
                                // The old file is removed first because File.Copy does not
                                // overwrite, and because it may have a different extension than
                                // the new one.
                                File.Delete(resultfileGrid);
                                Console.WriteLine("grid Path deleted");
                                File.Copy(applicationModel.PictureGridPath,
                                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                    "\\\\Bellabex\\LauncherV2\\" + applicationModel.NameFolder + "\\image_g" +
                                    Path.GetExtension(applicationModel.PictureGridPath));
                            }
                        }
                        else
                        {
                            File.Copy(applicationModel.PictureGridPath,
                                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                "\\\\Bellabex\\LauncherV2\\" + applicationModel.NameFolder + "\\image_g" +
                                Path.GetExtension(applicationModel.PictureGridPath));
                        }
                    }
                    // The line image follows the same replace-unless-already-stored rule as the
                    // grid image, without the existence check on the source.
                    var resultfileLine = Directory.GetFiles(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                        "\\\\Bellabex\\LauncherV2\\" + applicationModel.NameFolder + "\\").FirstOrDefault(
                            f => Path.GetFileNameWithoutExtension(f) == LineNamePath);
                    if (resultfileLine != null)
                    {
                        if (Path.GetDirectoryName(applicationModel.PictureLinePath) + "\\" !=
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            PathDataFolder + applicationModel.NameFolder + "\\")
                        {
                            File.Delete(resultfileLine);
                            File.Copy(applicationModel.PictureLinePath,
                                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                "\\\\Bellabex\\LauncherV2\\" + applicationModel.NameFolder + "\\image_l" +
                                Path.GetExtension(applicationModel.PictureLinePath));
                        }
                    }
                    else
                    {
                        File.Copy(applicationModel.PictureLinePath,
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            "\\\\Bellabex\\LauncherV2\\" + applicationModel.NameFolder + "\\image_l" +
                            Path.GetExtension(applicationModel.PictureLinePath));
                    }
                }
                else
                {
                    // New application: its folder is created, and the line image is always copied.
                    // The grid image is copied only when it is a separate file, since
                    // LoadConfiguration falls back to the line image.
                    Console.WriteLine(applicationModel.NameFolder + " exist : " +
                                      Directory.Exists(Environment.GetFolderPath(
                                          Environment.SpecialFolder.CommonApplicationData) +
                                                       "\\\\Bellabex\\LauncherV2\\" + applicationModel.NameFolder));
                    if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                          "\\\\Bellabex\\LauncherV2\\" + applicationModel.NameFolder))
                    {
                        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                                  "\\\\Bellabex\\LauncherV2\\" +
                                                  applicationModel.NameFolder);
                        Console.WriteLine("Directory applicationModel.NameFolder created");
                    }
                    File.Copy(applicationModel.PictureLinePath,
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                        "\\\\Bellabex\\LauncherV2\\" + applicationModel.NameFolder + "\\image_l" +
                        Path.GetExtension(applicationModel.PictureLinePath));

                    if (applicationModel.PictureGridPath != null &&
                        applicationModel.PictureGridPath != applicationModel.PictureLinePath)
                    {
                        File.Copy(applicationModel.PictureGridPath,
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            "\\\\Bellabex\\LauncherV2\\" + applicationModel.NameFolder + "\\image_g" +
                            Path.GetExtension(applicationModel.PictureGridPath));
                    }
                }

                // Ensures the folder exists before saving, whichever branch ran above.
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                      "\\Bellabex\\LauncherV2\\\\" + applicationModel.NameFolder))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                              "\\Bellabex\\LauncherV2\\\\" + applicationModel.NameFolder);
                    Console.WriteLine("Directory applicationModel.NameFolder2 created");
                }
                // The old settings.xml is deleted before the new document is saved to the same
                // path.
                if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                "\\Bellabex\\LauncherV2\\\\" + applicationModel.NameFolder + "\\settings.xml"))
                {
                    File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                "\\Bellabex\\LauncherV2\\\\" + applicationModel.NameFolder + "\\settings.xml");

                    Console.WriteLine("File settings.xml deleted");
                }
                // The settings XML is always saved as settings.xml. LoadConfiguration reads
                // whichever .xml file it finds first in the folder.
                writeDoc.Save(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                              "\\Bellabex\\LauncherV2\\\\" + applicationModel.NameFolder + "\\settings.xml");
            }
            catch (Exception ex)
            {
                // The failure goes only to the console, so callers such as SaveConfiguration
                // continue with the next application.
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Resolves a .lnk through the Windows Script Host shell object and reads the product name
        /// of its target, trimmed. A target without a product name yields DefaultSecurity; a
        /// missing target makes FileVersionInfo throw to the caller.
        /// </summary>
        public static string GetLnkTargetProductName(string lnkPath)
        {
            var shell = new WshShell();
            var shortcut = (IWshShortcut) shell.CreateShortcut(lnkPath);
            if (FileVersionInfo.GetVersionInfo(shortcut.TargetPath).ProductName != null)
                return FileVersionInfo.GetVersionInfo(shortcut.TargetPath).ProductName.Trim();
            return DefaultSecurity;
        }

        /// <summary>
        /// Removes the first application whose folder name matches, searching every category. It
        /// deletes that folder recursively and disposes the view model. A category left empty stays
        /// in the collection, but SaveCategories does not write it.
        /// </summary>
        public static void DeleteApplication(ApplicationViewModel applicationViewModel)
        {
            foreach (var cat in CategoryViewModels)
            {
                var tmpApp = cat.Applications.FirstOrDefault(c => c.Model.NameFolder == applicationViewModel.Model.NameFolder);
                if (tmpApp != null)
                {
                    cat.Applications.Remove(tmpApp);
                    if (
                        Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                         "\\\\Bellabex\\LauncherV2\\" + tmpApp.Model.NameFolder))
                    {
                        Directory.Delete(
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                            + "\\\\Bellabex\\LauncherV2\\" + tmpApp.Model.NameFolder, true
                            );
                    }

                    // The view model found in the collection is the one disposed, which may be a
                    // different instance from the argument. The method then stops at this first
                    // match.
                    tmpApp.Dispose();
                    return;
                }
            }
        }

        /// <summary>
        /// Deletes the application's folder and ignores any error, such as a folder already gone.
        /// The view model is removed from the given category in every case.
        /// </summary>
        public static void DeleteApplication(CategoryViewModel categoryViewModel, ApplicationViewModel applicationViewModel)
        {
            try
            {
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                                 + "\\\\Bellabex\\LauncherV2\\" + applicationViewModel.Model.NameFolder, true);
            }
            catch (Exception)
            {
            }
            categoryViewModel.Applications.Remove(applicationViewModel);
        }

        /// <summary>
        /// Persists everything in memory. Each position in the collections becomes the saved Order,
        /// so the on-screen order is what the next LoadConfiguration restores.
        /// </summary>
        public static void SaveConfiguration()
        {
            if (CategoryViewModels != null)
            {
                for (var o = 0; o < CategoryViewModels.Count; o++)
                {
                    Console.WriteLine("Saving category " + o);
                    var cat = CategoryViewModels[o];
                    // Positions are zero-based: the first category gets Order 0 and its first
                    // application Order 0.
                    cat.Model.Order = o;
                    for (var i = 0; i < cat.Applications.Count; i++)
                    {
                        Console.WriteLine("Saving app " + i + " from category " + o);
                        var app = cat.Applications[i];
                        app.Model.Order = i;
                        WriteApplicationInfo(app.Model, cat.Model);
                    }
                }
            }
            // Runs even when CategoryViewModels is null. In that case SaveCategories fails on the
            // null collection and only prints the exception, so category.xml is not written.
            SaveCategories();
            WriteGlobablSettings();
        }

        /// <summary>
        /// Writes category.xml with one element per category that has at least one application, in
        /// collection order. The id, order and IsBellabex values go in the attributes
        /// LoadCategories expects.
        /// </summary>
        private static void SaveCategories()
        {
            try
            {
                var applicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                var pathDataFolder = applicationData + PathDataFolder;
                if (!Directory.Exists(pathDataFolder))
                {
                    Directory.CreateDirectory(pathDataFolder);
                }
                var categoriesValues = new XElement(CategoriesTag);
                // Empty categories are left out, so a category emptied by a delete is gone from
                // the file.
                var filterCategories = CategoryViewModels.Where(c => c.Applications.Any());

                foreach (var current in filterCategories)
                {
                    var categoryEntete = new XElement(CategoryIdTag);
                    AddLocalizedName(current, ELanguage.French, categoryEntete);
                    AddLocalizedName(current, ELanguage.English, categoryEntete);
                    AddLocalizedName(current, ELanguage.German, categoryEntete);
                    AddLocalizedName(current, ELanguage.Italian, categoryEntete);
                    // Category names added before these attributes are stored as plain text,
                    // unlike application names, which are encrypted.
                    categoryEntete.Add(
                        new XAttribute("Value", current.Model.CategoryId),
                        new XAttribute(OrderAppTag, current.Model.Order),
                        new XAttribute(IsBellabexTag, current.Model.IsBellabex)
                    );
                    categoriesValues.Add(categoryEntete);
                }

                var writeDoc = new XDocument(new XDeclaration("1.0", "UTF-8", null), categoriesValues);

                writeDoc.Save(pathDataFolder + "\\category.xml");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Adds a child element named after the language only when the category has a name in that
        /// language.
        /// </summary>
        private static void AddLocalizedName(CategoryViewModel currentCategoryViewModel, ELanguage tag, XElement currentXelement)
        {
            if (currentCategoryViewModel.Model.LocalizedName.ContainsKey(tag))
            {
                currentXelement.Add(new XElement(tag.ToString(), currentCategoryViewModel.Model.LocalizedName[tag]));
            }
        }
        /// <summary>
        /// Writes config.xml from GlobalSettings, then syncs the logo and background images in the
        /// data folder with LogoPath and BackgroundPath. Deleting and saving the config file are
        /// each logged separately, so a failed delete still lets the save be tried. Any other
        /// failure is printed, and the remaining steps are skipped.
        /// </summary>
        public static void WriteGlobablSettings()
        {

            try
            {
                //on prépare l'XML
                var settingsValues = new XElement(SettingsTag,
                    new XElement(PasswordTag, Convert.ToBase64String(GlobalSettings.Instance.Password))
                    );

                // Idle times below 15 are raised to 15 both in memory and in the file: a setting
                // of 10 is saved and kept as 15.
                if (GlobalSettings.Instance.IdleTimer < 15)
                {
                    GlobalSettings.Instance.IdleTimer = 15;
                }
                settingsValues.Add(new XElement(IdleTag, Utils.Encrypt(GlobalSettings.Instance.IdleTimer.ToString(), "=")));

                if (GlobalSettings.Instance.AvailableLanguages.Count > 0)
                {
                    var languagesValues = new XElement(AvailableLanguagesTag);
                    foreach (var language in GlobalSettings.Instance.AvailableLanguages)
                    {
                        // The current language gets a Default="true" attribute. LoadGlobalSettings
                        // treats any attribute as marking the current language.
                        if (language == GlobalSettings.Instance.CurrentLanguage)
                        {
                            languagesValues.Add(new XElement(AvailableLanguageTag, Utils.Encrypt(language.ToString(), "="), new XAttribute(DefaultLanguageTag, true)));
                        }
                        else
                        {
                            languagesValues.Add(new XElement(AvailableLanguageTag, Utils.Encrypt(language.ToString(), "=")));
                        }
                    }
                    settingsValues.Add(languagesValues);
                }
                var writeDoc = new XDocument(new XDeclaration("1.0", "UTF-8", null), settingsValues);

                // This test is on a folder path ending in the config file name, so CreateDirectory
                // is called on every save. That call does nothing when the data folder already
                // exists.
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                      "\\Bellabex\\LauncherV2\\\\" + ConfigNameFile))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                          PathDataFolder);
                }

                LogManager.GetCurrentClassLogger().Warn("Verification");
                // The existing config is deleted before saving; a failure here is logged, and the
                // save below is still tried.
                if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                "\\Bellabex\\LauncherV2\\\\" + ConfigNameFile))
                {
                    LogManager.GetCurrentClassLogger().Warn("Fichier existe");
                    try
                    {
                        File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                    "\\Bellabex\\LauncherV2\\\\" + ConfigNameFile);
                    }
                    catch (Exception ex)
                    {
                        LogManager.GetCurrentClassLogger().Error(ex);
                    }
                }
                try
                {
                    writeDoc.Save(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                  "\\Bellabex\\LauncherV2\\\\" + ConfigNameFile);
                }
                catch (Exception ex)
                {
                    LogManager.GetCurrentClassLogger().Error(ex);
                }

                // identical stays false unless the stored logo is the very file LogoPath points
                // at. In that case it is neither deleted nor copied over itself.
                var identical = false;
                if (!string.IsNullOrEmpty(GlobalSettings.Instance.LogoPath))
                {
                    if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                         "\\\\Bellabex\\LauncherV2\\"))
                    {
                        var storedLogo = Directory.GetFiles(
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            "\\\\Bellabex\\LauncherV2\\").FirstOrDefault(
                                f => Path.GetFileNameWithoutExtension(f) == LogoNamePath);
                        if (storedLogo != null)
                        {
                            // The comparison is on the source file's directory only. A LogoPath
                            // already inside the data folder counts as the stored logo whatever
                            // its file name.
                            if (Path.GetDirectoryName(GlobalSettings.Instance.LogoPath) + "\\" ==
                                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                PathDataFolder)
                            {
                                identical = true;
                            }
                            if (!identical)
                            {
                                File.Delete(storedLogo);
                            }
                        }
                    }
                        // Also runs when no stored logo exists. File.Copy then fails if a file of
                        // the same name and extension is already there, which ends the method
                        // through the outer catch.
                        if (!identical)
                        {
                            File.Copy(GlobalSettings.Instance.LogoPath,
                                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                "\\\\Bellabex\\LauncherV2\\\\logo" + Path.GetExtension(GlobalSettings.Instance.LogoPath));
                        }
                }
                // Same scheme for the background image. It returns from the method instead of
                // using a flag, which skips nothing because this is the last step.
                if (!string.IsNullOrEmpty(GlobalSettings.Instance.BackgroundPath))
                {
                    if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                         "\\\\Bellabex\\LauncherV2\\"))
                    {
                        var storedBackground = Directory.GetFiles(
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            "\\\\Bellabex\\LauncherV2\\").FirstOrDefault(
                                f => Path.GetFileNameWithoutExtension(f) == BackgroundNamePath);
                        if (storedBackground != null)
                        {
                            if (Path.GetDirectoryName(GlobalSettings.Instance.BackgroundPath) + "\\" ==
                                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                PathDataFolder)
                            {
                                return;
                            }
                            File.Delete(storedBackground);
                        }
                    }

                    File.Copy(GlobalSettings.Instance.BackgroundPath,
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                        "\\\\Bellabex\\LauncherV2\\\\background" + Path.GetExtension(GlobalSettings.Instance.BackgroundPath));
                }
                else
                {
                    // With no background set, any stored background file found in the data folder
                    // is removed.
                    var storedBackground = Directory.GetFiles(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                        "\\\\Bellabex\\LauncherV2\\").FirstOrDefault(
                            f => Path.GetFileNameWithoutExtension(f) == BackgroundNamePath);
                    if (storedBackground != null)
                    {
                        if (Path.GetDirectoryName(GlobalSettings.Instance.BackgroundPath) + "\\" ==
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            PathDataFolder)
                        {
                            return;
                        }
                        File.Delete(storedBackground);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Fills LauncherRights from the license manager. On failure it calls
        /// Utils.CheckAndDeleteLauncherV2Key and falls back to the default rights; LicenseActive is
        /// set only on success and never reset here.
        /// </summary>
        private static void GetLicenceRights()
        {
            LauncherRights = LicenseManager.CheckRights<LauncherV2Rights>();
            if (!LauncherRights.Success)
            {
                Utils.CheckAndDeleteLauncherV2Key();
                LauncherRights = LauncherV2Rights.GetDefault();
            }
            else
            {
                LicenseActive = true;
            }
        }
    }
}
