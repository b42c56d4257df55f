using System.Globalization;
using System.Resources;

namespace Launcher.Core.Resources
{
    /// <summary>
    /// Texts of LocalizableStrings.resx, read in the current user interface culture.
    /// </summary>
    public static class LocalizableStrings
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager("Launcher.Core.Resources.LocalizableStrings", typeof(LocalizableStrings).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string AppSave_Success => ResourceManager.GetString("AppSave_Success", Culture);
        public static string Bouton_Licence_Can => ResourceManager.GetString("Bouton_Licence_Can", Culture);
        public static string Bouton_Licence_Conf => ResourceManager.GetString("Bouton_Licence_Conf", Culture);
        public static string Bouton_Licence_Dem => ResourceManager.GetString("Bouton_Licence_Dem", Culture);
        public static string Bouton_Licence_Save => ResourceManager.GetString("Bouton_Licence_Save", Culture);
        public static string Bouton_Licence_Unsub => ResourceManager.GetString("Bouton_Licence_Unsub", Culture);
        public static string Bouton_Licence_Val => ResourceManager.GetString("Bouton_Licence_Val", Culture);
        public static string CatSave_Error => ResourceManager.GetString("CatSave_Error", Culture);
        public static string Licence_Actif => ResourceManager.GetString("Licence_Actif", Culture);
        public static string Licence_ActifOffLine => ResourceManager.GetString("Licence_ActifOffLine", Culture);
        public static string Licence_Check => ResourceManager.GetString("Licence_Check", Culture);
        public static string Licence_Demo => ResourceManager.GetString("Licence_Demo", Culture);
        public static string Licence_Error1 => ResourceManager.GetString("Licence_Error1", Culture);
        public static string Licence_ErrorAlreadyUse => ResourceManager.GetString("Licence_ErrorAlreadyUse", Culture);
        public static string Licence_ErrorApp => ResourceManager.GetString("Licence_ErrorApp", Culture);
        public static string Licence_ErrorEcriture => ResourceManager.GetString("Licence_ErrorEcriture", Culture);
        public static string Licence_ErrorInvalide => ResourceManager.GetString("Licence_ErrorInvalide", Culture);
        public static string Licence_ErrorLogToWebsite => ResourceManager.GetString("Licence_ErrorLogToWebsite", Culture);
        public static string Licence_ErrorSuppr => ResourceManager.GetString("Licence_ErrorSuppr", Culture);
        public static string Licence_Inactif => ResourceManager.GetString("Licence_Inactif", Culture);
        public static string Licence_ServerIssue => ResourceManager.GetString("Licence_ServerIssue", Culture);
        public static string MessageBox_Application => ResourceManager.GetString("MessageBox_Application", Culture);
        public static string MessageBox_Categorie => ResourceManager.GetString("MessageBox_Categorie", Culture);
        public static string MessageBox_Title => ResourceManager.GetString("MessageBox_Title", Culture);
        public static string NewCat_Name => ResourceManager.GetString("NewCat_Name", Culture);
        public static string PwdDataVal_ConfPass => ResourceManager.GetString("PwdDataVal_ConfPass", Culture);
        public static string PwdDataVal_ConfPass2 => ResourceManager.GetString("PwdDataVal_ConfPass2", Culture);
        public static string PwdDataVal_NewPass => ResourceManager.GetString("PwdDataVal_NewPass", Culture);
        public static string PwdDataVal_OldPass => ResourceManager.GetString("PwdDataVal_OldPass", Culture);
        public static string Save_ErrorConfPass => ResourceManager.GetString("Save_ErrorConfPass", Culture);
        public static string Save_ErrorField => ResourceManager.GetString("Save_ErrorField", Culture);
        public static string Save_ErrorOldPass => ResourceManager.GetString("Save_ErrorOldPass", Culture);
        public static string Save_Success => ResourceManager.GetString("Save_Success", Culture);
        public static string Settings_Compte => ResourceManager.GetString("Settings_Compte", Culture);
        public static string Settings_Interface => ResourceManager.GetString("Settings_Interface", Culture);
    }
}
