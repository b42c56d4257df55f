namespace Bellabex.LicenseCheck.Models
{
    /// <summary>
    /// A screen that checks, subscribes and unsubscribes the licence key of its program.
    /// </summary>
    public interface ILicenseManagement
    {
        void CheckLicense();

        void SubscribeLicense(string licenseKey);

        void UnSubscribeLicense();
    }
}
