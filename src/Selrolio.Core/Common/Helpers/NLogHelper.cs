using NLog;
using NLog.Config;
using NLog.Targets;

namespace Selrolio.Common.Helpers
{
    public static class NLogHelper
    {
        /// <summary>
        /// Logs Info and above to a daily file in the program's logs folder, when no NLog.config
        /// already sets up logging.
        /// </summary>
        public static void SetDefaultConfig()
        {
            if (LogManager.Configuration != null)
            {
                return;
            }
            var config = new LoggingConfiguration();
            var file = new FileTarget("file")
            {
                FileName = "${basedir}/logs/${shortdate}.log",
                Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception:format=tostring}"
            };
            config.AddRule(LogLevel.Info, LogLevel.Fatal, file);
            LogManager.Configuration = config;
        }
    }
}
