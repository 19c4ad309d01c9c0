/*
 * Checks CommandLineFramework parsing. Argument 0 is the calling executable, a registered short
 * option takes the next token as its value, and an unregistered --key=value becomes a custom
 * option. It also checks that a missing value, a missing required option and a bad path each throw
 * ArgumentException.
 */
using System;
using System.Linq;
using Home.Core.CommandLine;
using NUnit.Framework;

namespace Home.Core.Tests
{
    [TestFixture]
    public class CommandLineTests
    {
        [Test]
        public void OptionsArgumentsAndCustomOptionsAreRead()
        {
            CommandLineFramework framework = new CommandLineFramework();
            framework.Arguments.Register(0, "CallingExecutable", "CallingExecutable");
            Option testing = new Option("t", "testing", true);
            framework.Options.Register(testing);
            // scene.xml is taken as the value of -t and not as a positional argument.
            framework.Run(new[] { "Editor.exe", "-t", "scene.xml", "--level=3" });

            Assert.AreEqual("Editor.exe", framework.Arguments["CallingExecutable"]);
            Assert.AreEqual("scene.xml", testing.Value);
            // --level was never registered, yet it shows up among the registered options marked
            // IsCustom, with its key and value split at '='.
            Option custom = framework.Options.RegisteredOptions.Single(o => o.IsCustom);
            Assert.AreEqual("level", custom.LongKey);
            Assert.AreEqual("3", custom.Value);
            Assert.IsTrue(framework.Options.OptionProvided("level"));
        }

        [Test]
        public void MissingValueRequiredOptionOrBadPathThrow()
        {
            // A new framework is made for each run, so nothing parsed in one run carries over to
            // the next.
            Func<CommandLineFramework> make = () =>
            {
                CommandLineFramework f = new CommandLineFramework("Tool", "", new Version(1, 0));
                f.Options.Register(new Option("s", "script", "The script", true, true, new FilepathValidation()));
                return f;
            };
            // This first case is -s with nothing after it. The next has no arguments at all, so
            // the required script option is absent. The last gives a path containing a null
            // character, which FilepathValidation rejects.
            Assert.Throws<ArgumentException>(() => make().Run(new[] { "-s" }));
            Assert.Throws<ArgumentException>(() => make().Run(new string[0]));
            Assert.Throws<ArgumentException>(() => make().Run(new[] { "-s", "a\0b" }));
            // A relative path passes without an exception.
            make().Run(new[] { "-s", "scripts/run.py" });
        }
    }
}
