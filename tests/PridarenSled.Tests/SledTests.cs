/*
 * Exercises the SLED debugger parts against real collaborators. A loopback TcpListener plays the
 * debug target, so the connection's framing of incoming messages and the exact text it sends back
 * can be checked. A SyntaxEditorControl checks breakpoint tracking and hovered-name joining, and a
 * project file written to disk is opened through SledIDE by reflection to check folder removal.
 * SledTargetConnection is used through static members, so the first test detaches its handler and
 * disconnects in finally. Read gathers stream text until a terminator, and its three-second read
 * timeout bounds each wait.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Schema;
using NUnit.Framework;
using Pridaren.Dom;
using Pridaren.Editors.Host;
using Pridaren.Sled.Shared;
using Pridaren.Sled.Util;

namespace PridarenSled.Tests
{
    [TestFixture]
    public class SledTests
    {
        /// <summary>Connect, hit a breakpoint, send breakpoints and step, with the test as the target.</summary>
        [Test]
        public void DebugSessionSpeaksTheTargetsMessages()
        {
            // Port 0 lets the system choose a free port, and the real one is read back from
            // LocalEndpoint when connecting.
            TcpListener target = new TcpListener(IPAddress.Loopback, 0);
            target.Start();
            List<string[]> messages = new List<string[]>();
            // The handler can run on another thread than the test, so every add and count of the
            // list takes the lock.
            EventHandler<SledTargetConnectionEventArgs> onMessage = (s, e) => { lock (messages) messages.Add(e.Message); };
            SledTargetConnection.Initialize();
            SledTargetConnection.TargetMessage += onMessage;
            try
            {
                SledTargetConnection.Connect(new Target("test", "127.0.0.1", ((IPEndPoint)target.LocalEndpoint).Port));
                using (TcpClient ide = target.AcceptTcpClient())
                {
                    NetworkStream stream = ide.GetStream();
                    // Two framed messages share one buffer; the fields of
                    // "{bp:6,scripts/main.lua,s}" come out as bp, 6, scripts/main.lua and s, as
                    // the assertion below expects.
                    byte[] hit = Encoding.UTF8.GetBytes("{tty:hello}{bp:6,scripts/main.lua,s}");
                    stream.Write(hit, 0, 10);          // a message may arrive in pieces
                    // The first ten bytes are "{tty:hello" without its closing brace, so the
                    // connection has to hold the partial message until the rest arrives instead of
                    // raising it early.
                    Thread.Sleep(100);
                    stream.Write(hit, 10, hit.Length - 10);
                    // Polls every 20 ms for up to 3 s, because the messages are raised
                    // asynchronously after the bytes arrive.
                    Assert.That(() => { lock (messages) return messages.Count; }, Is.EqualTo(2).After(3000, 20));
                    Assert.That(messages[1], Is.EqualTo(new[] { "bp", "6", "scripts/main.lua", "s" }));

                    // Debugging is cleared first, so the check after Step shows that Step is what
                    // set it.
                    SledTargetConnection.Debugging = false;
                    // The path keeps its backslash and the null third argument becomes an empty
                    // last field, giving {bp:scripts\main.lua,7,}.
                    SledTargetConnection.SendBreakpoints(new List<ISledNetBreakpoint> { new SledNetBreakpoint(@"scripts\main.lua", 7, null) });
                    SledTargetConnection.Step();
                    Assert.That(SledTargetConnection.Debugging, Is.True);
                    // Both frames arrive in call order on the same stream, so reading up to the
                    // {step} terminator captures the breakpoint frame as well.
                    Assert.That(Read(stream, "{step}"), Is.EqualTo(@"{bp:scripts\main.lua,7,}{step}"));
                }
            }
            finally
            {
                // The handler and the connection are static state, so they are released even when
                // an assertion fails; otherwise later tests would see this test's handler and
                // socket.
                SledTargetConnection.TargetMessage -= onMessage;
                SledTargetConnection.Disconnect();
                target.Stop();
            }
        }

        [Test]
        public void ProjectPathsAreRelativeToTheAssetDirectoryWithBackslashes()
        {
            // The asset directory ends with a separator, which GetRelativePath is given as the
            // base to strip.
            string assets = Path.Combine(Path.GetTempPath(), "assets") + Path.DirectorySeparatorChar;
            string script = Path.Combine(assets, "scripts", "main.lua");
            // The relative form always uses backslashes, whatever the host's separator is.
            Assert.That(SledUtil.GetRelativePath(script, assets), Is.EqualTo(@"scripts\main.lua"));
            // GetAbsolutePath reverses it and gives back the platform path.
            Assert.That(SledUtil.GetAbsolutePath(@"scripts\main.lua", assets), Is.EqualTo(script));
            // A path outside the asset directory comes back unchanged.
            Assert.That(SledUtil.GetRelativePath("/elsewhere/a.lua", assets), Is.EqualTo("/elsewhere/a.lua"));
        }

        [Test]
        public void BreakpointsMoveWithTheirLines()
        {
            using (SyntaxEditorControl editor = new SyntaxEditorControl("Lua"))
            {
                List<IBreakpoint> added = new List<IBreakpoint>();
                editor.BreakpointAdded += (s, bp) => added.Add(bp);
                editor.Text = "a = 1\nb = 2\nc = 3";
                editor.Breakpoint(3, true);
                editor.CurrentLineNumber = 1;
                ((System.Windows.Forms.RichTextBox)editor.Control.Controls[0]).SelectedText = "x = 0\n";
                Assert.That(added.Count, Is.EqualTo(1));
                Assert.That(editor.GetBreakpoint(4), Is.SameAs(added[0]));
                Assert.That(editor.GetBreakpoint(3), Is.Null);
            }
        }

        [Test]
        public void HoveredNameTakesInItsTables()
        {
            // The hashes are initialized before FindAndConcatTokens runs on the editor's tokens.
            SledUtil.InitSyntaxEditorHashes();
            using (SyntaxEditorControl editor = new SyntaxEditorControl("Lua"))
            {
                editor.Text = "x = player.stats:speed + 1";
                Token[] tokens = editor.GetTokens(1);
                // Hovering over speed joins the table names before it through both '.' and ':'
                // into a dotted name, while the token after it gives null.
                Assert.That(SledUtil.FindAndConcatTokens(tokens[6], tokens), Is.EqualTo("player.stats.speed"));
                Assert.That(SledUtil.FindAndConcatTokens(tokens[7], tokens), Is.Null);
            }
        }

        /// <summary>Removing a project folder removes each of its files and their breakpoints.</summary>
        [Test]
        public void RemovingAFolderRemovesTheBreakpointsOfAllItsFiles()
        {
            // Program.Init's project types and a project of one folder of two files; no language plug-ins
            string dir = Path.Combine(Path.GetTempPath(), "sled-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "plugins"));
            string project = Path.Combine(dir, "p.lpf");
            File.WriteAllText(project, "<SledProjectFiles xmlns='lua' name='p' assetDirectory='" + dir + "/'><Folders name='scripts'>" +
                "<Files name='a.lua' path='a.lua'><Breakpoints line='1'/></Files><Files name='b.lua' path='b.lua'><Breakpoints line='2'/></Files></Folders></SledProjectFiles>");
            Assembly sled = typeof(ISledIDE).Assembly;
            SledShared.DirectoryPath = dir;
            XmlSchemaSet schemas = new XmlSchemaSet();
            // The project schema is read from a resource embedded in the SLED assembly, so no
            // schema file is needed on disk.
            schemas.Add(XmlSchema.Read(sled.GetManifestResourceStream("Pridaren.Sled.Schemas.SledProjectFiles.xsd"), null));
            DomSchemaRegistry.Register(schemas);
            DomPersister.RegisterPersister(new DomXmlPersister("lpf"));
            // The project's DOM interfaces are registered before the repository is created and the
            // project is opened, so loaded nodes can be wrapped with CreateInterface.
            DomInterfaceRegistry.RegisterInterface<SledProjectFilesBaseType>();
            DomInterfaceRegistry.RegisterInterface<SledProjectFilesBreakpointType>();
            DomInterfaceRegistry.RegisterInterface<SledProjectFilesFileType>();
            DomInterfaceRegistry.RegisterInterface<SledProjectFilesFolderType>();
            DomInterfaceRegistry.RegisterInterface<SledProjectFilesType>();
            SledShared.ProjectRepository = new DomRepository();
            ApplicationHostService host = new ApplicationHostService("SLED");
            // SledIDE is built and Project_Open is called through reflection, with the host's main
            // form and plug-ins and an empty string array.
            object ide = Activator.CreateInstance(sled.GetType("Pridaren.Sled.SledIDE"), host.MainForm, host.Plugins, new string[0]);
            ide.GetType().GetMethod("Project_Open").Invoke(ide, new object[] { project });

            // The folder is found as the parent DOM object of the first file, so removing it
            // covers both files.
            IList<ISledProjectFilesFileType> files = ((ISledIDE)ide).Project_GetFiles();
            ((ISledIDE)ide).Project_FolderRemove(files[0].InternalObject.Parent.CreateInterface<SledProjectFilesFolderType>());

            // The list taken before the removal still holds both file interfaces, so their
            // breakpoints can be counted afterwards: 1 + 1 before, 0 after.
            Assert.That(files.Count, Is.EqualTo(2));
            Assert.That(files[0].Breakpoints.Count + files[1].Breakpoints.Count, Is.EqualTo(0));
            host.MainForm.Dispose();
        }

        /// <summary>
        /// Decodes each chunk as UTF-8 and appends it until the text ends with end. A read that
        /// blocks for more than 3000 ms throws an exception, which fails the test instead of
        /// hanging it.
        /// </summary>
        private static string Read(NetworkStream stream, string end)
        {
            StringBuilder text = new StringBuilder();
            byte[] buffer = new byte[256];
            stream.ReadTimeout = 3000;
            while (!text.ToString().EndsWith(end))
                text.Append(Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
            return text.ToString();
        }
    }
}
