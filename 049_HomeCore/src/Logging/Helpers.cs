/*
 * Configures log4net from code. Initialize sets it up with no appenders. Each Add call then builds
 * a pattern layout, activates it together with its appender, and attaches the appender to the
 * logger behind an ILog.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace Home.Core.Logging
{
    /// <summary>
    /// Sets up log4net loggers from code: appenders are added to, or removed from, one logger.
    /// </summary>
    public static class Helpers
    {
        private const string DefaultPattern = "%date [%thread] %-5level %logger - %message%newline";

        /// <summary>
        /// Starts log4net with no appenders, so only those added here write anything.
        /// </summary>
        public static void Initialize()
        {
            // An empty array adds nothing to the root logger, so output comes only from appenders
            // attached later.
            BasicConfigurator.Configure(new AppenderSkeleton[0]);
        }

        public static void AddFileAppender(ILog log, string fileName, bool append)
        {
            AddFileAppender(log, fileName, append, DefaultPattern);
        }

        public static void AddFileAppender(ILog log, string fileName, bool append, string pattern)
        {
            FileAppender appender = new FileAppender();
            appender.File = fileName;
            appender.AppendToFile = append;
            AddAppender(log, appender, pattern);
        }

        public static void AddTraceAppender(ILog log)
        {
            AddAppender(log, new TraceAppender(), DefaultPattern);
        }

        public static void RemoveAllAppenders(ILog log)
        {
            Logger logger = (Logger)log.Logger;
            // Iterates over a snapshot, so each appender is closed before the logger's list is
            // cleared.
            foreach (IAppender appender in logger.Appenders.ToArray())
                appender.Close();
            logger.RemoveAllAppenders();
        }

        private static void AddAppender(ILog log, AppenderSkeleton appender, string pattern)
        {
            PatternLayout layout = new PatternLayout(pattern);
            layout.ActivateOptions();
            appender.Layout = layout;
            // Layout and file settings take effect only on ActivateOptions, so this call comes
            // after they are set.
            appender.ActivateOptions();
            Logger logger = (Logger)log.Logger;
            logger.AddAppender(appender);
            // Marks the repository configured once it has an appender from code.
            logger.Repository.Configured = true;
        }
    }
}
