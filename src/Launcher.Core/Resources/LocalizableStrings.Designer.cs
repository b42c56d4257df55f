using System.Resources;

namespace Launcher.Core.Resources
{
    /// <summary>
    /// Texts of LocalizableStrings.resx, read in the current user interface culture.
    /// </summary>
    public static class LocalizableStrings
    {
        private static readonly ResourceManager Strings = new ResourceManager("Launcher.Core.Resources.LocalizableStrings", typeof(LocalizableStrings).Assembly);

        public static string AppSave_Success => Strings.GetString("AppSave_Success");
        public static string Bouton_Licence_Can => Strings.GetString("Bouton_Licence_Can");
        public static string Bouton_Licence_Conf => Strings.GetString("Bouton_Licence_Conf");
        public static string Bouton_Licence_Dem => Strings.GetString("Bouton_Licence_Dem");
        public static string Bouton_Licence_Save => Strings.GetString("Bouton_Licence_Save");
        public static string Bouton_Licence_Unsub => Strings.GetString("Bouton_Licence_Unsub");
        public static string Bouton_Licence_Val => Strings.GetString("Bouton_Licence_Val");
        public static string CatSave_Error => Strings.GetString("CatSave_Error");
        public static string Licence_Actif => Strings.GetString("Licence_Actif");
        public static string Licence_ActifOffLine => Strings.GetString("Licence_ActifOffLine");
        public static string Licence_Check => Strings.GetString("Licence_Check");
        public static string Licence_Demo => Strings.GetString("Licence_Demo");
        public static string Licence_Error1 => Strings.GetString("Licence_Error1");
        public static string Licence_ErrorAlreadyUse => Strings.GetString("Licence_ErrorAlreadyUse");
        public static string Licence_ErrorApp => Strings.GetString("Licence_ErrorApp");
        public static string Licence_ErrorEcriture => Strings.GetString("Licence_ErrorEcriture");
        public static string Licence_ErrorInvalide => Strings.GetString("Licence_ErrorInvalide");
        public static string Licence_ErrorLogToWebsite => Strings.GetString("Licence_ErrorLogToWebsite");
        public static string Licence_ErrorSuppr => Strings.GetString("Licence_ErrorSuppr");
        public static string Licence_Inactif => Strings.GetString("Licence_Inactif");
        public static string Licence_ServerIssue => Strings.GetString("Licence_ServerIssue");
        public static string MessageBox_Application => Strings.GetString("MessageBox_Application");
        public static string MessageBox_Categorie => Strings.GetString("MessageBox_Categorie");
        public static string MessageBox_Title => Strings.GetString("MessageBox_Title");
        public static string NewCat_Name => Strings.GetString("NewCat_Name");
        public static string PwdDataVal_ConfPass => Strings.GetString("PwdDataVal_ConfPass");
        public static string PwdDataVal_ConfPass2 => Strings.GetString("PwdDataVal_ConfPass2");
        public static string PwdDataVal_NewPass => Strings.GetString("PwdDataVal_NewPass");
        public static string PwdDataVal_OldPass => Strings.GetString("PwdDataVal_OldPass");
        public static string Save_ErrorConfPass => Strings.GetString("Save_ErrorConfPass");
        public static string Save_ErrorField => Strings.GetString("Save_ErrorField");
        public static string Save_ErrorOldPass => Strings.GetString("Save_ErrorOldPass");
        public static string Save_Success => Strings.GetString("Save_Success");
        public static string Settings_Compte => Strings.GetString("Settings_Compte");
        public static string Settings_Interface => Strings.GetString("Settings_Interface");
    }
}
