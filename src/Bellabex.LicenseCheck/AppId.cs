namespace Bellabex.LicenseCheck
{
    /// <summary>
    /// The applications the licence server knows.
    /// </summary>
    public enum AppId
    {
        Hotely,
        RestoMenu,
        LauncherV2,
        Dysplay
    }
}
