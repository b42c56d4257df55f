using Norbezo.Utils;

namespace Bellabex.LicenseCheck.Rights
{
    /// <summary>
    /// Nedělá nic. Jen si tu leží a čeká až ji někdo vytvoří a nastaví v ní práva.
    /// </summary>
    public class RestoMenuRights : GenericRights
    {
        /// <summary>
        /// Api token uzivatele = api/users/api-token
        /// </summary>
        public string ApiToken { get; set; }

        public RestoMenuRights()
        {
            Id = AppId.RestoMenu;
            // Error code records connectivity at creation: -1 when an internet connection was
            // found, -2 when not. Rights stay not granted until set.
            ErrorNumber = Common.CheckInternetConnection() ? -1 : -2;
            Success = false;
        }

        /// <summary>
        /// The initializer repeats the connection check after the constructor, so the second result
        /// wins.
        /// </summary>
        public static RestoMenuRights GetDefault() => new RestoMenuRights { ErrorNumber = Common.CheckInternetConnection() ? -1 : -2, Success = false };
    }
}
