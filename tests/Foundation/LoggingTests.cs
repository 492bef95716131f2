/*
 * Checks loggers hung on the shared MessageLogger. An ErrorLogger writes errors, with their
 * exception, into files in its folder, while a ConsoleLogger whose level is above theirs prints
 * nothing. A FileLogger added after lines were logged writes the earlier lines of its channel at
 * its level or above. Because the MessageLogger instance outlives each test, every observer added
 * is removed again, and console output restored, in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using MessageLoggerNS;
using Xunit;

namespace Tests.Foundation
{
    public class LoggingTests
    {
        [Fact]
        public void ErrorLoggerWritesErrorsIntoItsFolderWhileConsoleBelowLevelStaysSilent()
        {
            string dir = Path.Combine(Path.GetTempPath(), "LoggingTests_" + Guid.NewGuid().ToString("N"));
            string error = "error " + Guid.NewGuid();
            string warning = "warning " + Guid.NewGuid();
            // With FATAL as its level, the console logger must leave out the error logged below,
            // which the captured output checks.
            ConsoleLogger console = new ConsoleLogger(ErrorLevel.FATAL, 1);
            ErrorLogger errorLogger = new ErrorLogger(dir);
            TextWriter oldOut = Console.Out;
            StringWriter captured = new StringWriter();
            // Console output goes into captured until restored, so anything the console logger
            // prints can be searched.
            Console.SetOut(captured);
            try
            {
                MessageLogger.getInstance().addObserver(console);
                MessageLogger.getInstance().addObserver(errorLogger);
                // EXCEPTION and WARN are spellings of ERROR and WARNING.
                MessageLogger.getInstance().logLine(error, ErrorLevel.EXCEPTION, MessageType.BUG, new InvalidOperationException("cause"));
                MessageLogger.getInstance().logLine(warning, ErrorLevel.WARN, MessageType.GUI);
            }
            finally
            {
                MessageLogger.getInstance().removeObserver(console);
                MessageLogger.getInstance().removeObserver(errorLogger);
                Console.SetOut(oldOut);
            }

            try
            {
                // The test does not know which file names the ErrorLogger picks, so it reads every
                // file in the folder.
                string written = string.Concat(Directory.GetFiles(dir).Select(File.ReadAllText));
                Assert.Contains(error, written);
                Assert.Contains("InvalidOperationException: cause", written);
                // The warning was logged but must be absent from the files, as the ErrorLogger is
                // expected to write errors only.
                Assert.DoesNotContain(warning, written);
                Assert.DoesNotContain(error, captured.ToString());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void FileLoggerAddedLaterSavesTheLinesAlreadyLoggedOnItsChannel()
        {
            // The analysis log is saved by adding a FileLogger and closing it at once.
            int channel = MessageLogger.getNewChannel();
            int other = MessageLogger.getNewChannel();
            MessageLogger.getInstance().logLine("step one", ErrorLevel.IMPORTANT, MessageType.INFO, null, channel);
            MessageLogger.getInstance().logLine("detail", ErrorLevel.DEBUG, MessageType.INFO, null, channel);
            MessageLogger.getInstance().logLine("other experiment", ErrorLevel.IMPORTANT, MessageType.INFO, null, other);
            MessageLogger.getInstance().logLine("run failed", ErrorLevel.Error, MessageType.GUI, null, channel);
            string path = Path.Combine(Path.GetTempPath(), "LoggingTests_" + Guid.NewGuid().ToString("N") + ".txt");

            // At level IMPORTANT on its channel, the file logger takes "step one" and "run
            // failed"; "detail" is DEBUG and "other experiment" sits on another channel.
            FileLogger fileLogger = new FileLogger(path, ErrorLevel.IMPORTANT, channel, false);
            MessageLogger.getInstance().addObserver(fileLogger);
            // Nothing is logged between adding and closing, so every line the file holds was
            // logged before the logger was added.
            fileLogger.close();
            MessageLogger.getInstance().removeObserver(fileLogger);

            try
            {
                string[] lines = File.ReadAllLines(path);
                Assert.Equal(2, lines.Length);
                // Each line ends in the level in brackets and then the message, and
                // ErrorLevel.Error comes out as ERROR.
                Assert.EndsWith("[IMPORTANT] step one", lines[0]);
                Assert.EndsWith("[ERROR] run failed", lines[1]);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
