namespace Bellabex.LicenseCheck.Rights
{
    /// <summary>
    /// Rights of one application, as the licence server grants them.
    /// </summary>
    public class GenericRights
    {
        public AppId Id { get; set; }

        /// <summary>
        /// The licence server's error number; -1 (online) or -2 (offline) before any answer.
        /// </summary>
        public int ErrorNumber { get; set; }

        public bool Success { get; set; }
    }
}
