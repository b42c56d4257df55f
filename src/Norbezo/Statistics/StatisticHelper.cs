using System;
using NLog;

namespace Norbezo.Statistics
{
    /// <summary>
    /// Records usage statistics of a program, tagged with the program and licence it was started
    /// with. No statistics server is known: the records go to the "Statistics" log.
    /// </summary>
    public static class StatisticHelper
    {
        private static readonly Logger Logger = LogManager.GetLogger("Statistics");

        private static string _application;
        private static string _licence;

        public static void Initialize(string application, string licence, string server)
        {
            _application = application;
            _licence = licence;
            Logger.Info("{0} {1} started", application, licence);
        }

        public static void WriteStatistic(string name, int id)
        {
            Logger.Info("{0} {1} {2} {3} {4:o}", _application, _licence, name, id, DateTime.UtcNow);
        }
    }
}
