using Norbezo.Utils;

namespace Bellabex.LicenseCheck.Rights
{
    /// <summary>
    /// Limits of the launcher: programs per category and number of categories.
    /// </summary>
    public class RightDetail
    {
        public int ProgramLimit { get; set; }

        public int CategoryLimit { get; set; }
    }

    /// <summary>
    /// Rights of the launcher. Until the licence server grants more, the demo limits apply.
    /// </summary>
    public class LauncherV2Rights : GenericRights
    {
        public RightDetail RightDetail { get; set; }

        public LauncherV2Rights()
        {
            Id = AppId.LauncherV2;
            // -1 means online, -2 means offline; Success stays false until rights are granted.
            ErrorNumber = Common.CheckInternetConnection() ? -1 : -2;
            Success = false;
            // Demo limits: the three demo programs in one category.
            RightDetail = new RightDetail { ProgramLimit = 3, CategoryLimit = 1 };
        }

        public static LauncherV2Rights GetDefault() => new LauncherV2Rights();
    }
}
