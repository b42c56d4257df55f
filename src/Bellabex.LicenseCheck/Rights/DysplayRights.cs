using Norbezo.Utils;

namespace Bellabex.LicenseCheck.Rights
{
    /// <summary>
    /// Rights of the Dysplay application.
    /// </summary>
    public class DysplayRights : GenericRights
    {
        public DysplayRights()
        {
            Id = AppId.Dysplay;
            // -1 means online, -2 means offline; Success stays false until rights are granted.
            ErrorNumber = Common.CheckInternetConnection() ? -1 : -2;
            Success = false;
        }
    }
}
