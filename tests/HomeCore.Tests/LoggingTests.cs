/*
 * Adds a file appender to a named logger, logs one line, removes all appenders and logs again.
 * Only the first line should reach the file.
 */
using System.IO;
using Home.Core.Logging;
using log4net;
using NUnit.Framework;

namespace Home.Core.Tests
{
    [TestFixture]
    public class LoggingTests
    {
        [Test]
        public void FileAppenderWritesUntilRemoved()
        {
            string file = Path.GetTempFileName();
            Helpers.Initialize();
            ILog log = LogManager.GetLogger("ConfigurationManager");
            // The %message%newline pattern writes the bare message, so the file content can be
            // compared exactly.
            Helpers.AddFileAppender(log, file, false, "%message%newline");
            log.Info("copied a.txt");
            Helpers.RemoveAllAppenders(log);
            log.Info("not written");
            // Carriage returns are dropped so the check holds for both CRLF and LF newlines.
            Assert.AreEqual("copied a.txt\n", File.ReadAllText(file).Replace("\r", ""));
            File.Delete(file);
        }
    }
}
