using Norbezo.Utils;

namespace Bellabex.LicenseCheck.Rights
{
    /// <summary>
    /// Nedělá nic. Jen si tu leží a čeká až ji někdo vytvoří a nastaví v ní práva.
    /// </summary>
    public class KioskInfoRights : GenericRights
    {
        public KioskInfoRights()
        {
            // This product is identified by AppId.Hotely.
            Id = AppId.Hotely;
            // -1 means online, -2 means offline; Success stays false until rights are granted.
            ErrorNumber = Common.CheckInternetConnection() ? -1 : -2;
            Success = false;
        }

        public static KioskInfoRights GetDefault() => new KioskInfoRights { ErrorNumber = Common.CheckInternetConnection() ? -1 : -2, Success = false };
    }
}
