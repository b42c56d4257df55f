using Launcher.Core.DataManagers;
using Launcher.Core.Resources;
using Launcher.ViewModels;

namespace Launcher.Core.Helpers
{
    public static class SaveHelper
    {
        /// <summary>
        /// An application can be saved once its name, description, line picture and program are set,
        /// and the program's file can be read.
        /// </summary>
        public static bool CanSave(ApplicationViewModel application, out string message)
        {
            var model = application.Model;
            if (string.IsNullOrEmpty(model.Name) || string.IsNullOrEmpty(model.Description)
                || string.IsNullOrEmpty(model.PictureLinePath) || string.IsNullOrEmpty(model.AppPath)
                || !DataWrapper.IsAppPathAvailable(model.AppPath))
            {
                message = LocalizableStrings.Save_ErrorField;
                return false;
            }
            message = "";
            return true;
        }
    }
}
