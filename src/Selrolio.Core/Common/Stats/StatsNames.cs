namespace Selrolio.Common.Stats
{
    /// <summary>
    /// Names of the statistics the kiosk records.
    /// </summary>
    public static class StatsNames
    {
        public const string ItemClicked = "ItemClicked";
    }
}
