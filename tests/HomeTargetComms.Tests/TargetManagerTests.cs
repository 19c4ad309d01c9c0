/*
 * Exercises the target manager against the list that BuildTargetList finds, and requires exactly
 * one target, since Single throws otherwise. The first test connects and checks that an unknown
 * name throws. It then runs a console command and sees it echoed both to the response event and on
 * the USER 6 channel. Finally it loads an existing and a deleted executable and disconnects. The
 * second test connects asynchronously and waits for the callback.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Home.TargetComms;
using NUnit.Framework;

namespace HomeTargetComms.Tests
{
    public class TargetManagerTests
    {
        [Test]
        public void ConnectRunCommandsLoadAndDisconnect()
        {
            PS3TargetManager.Initialise();
            PS3TargetManager.BuildTargetList();
            string name = PS3TargetManager.TargetNames.Single();
            Assert.Throws<TargetNotFoundException>(() => PS3TargetManager.ConnectToTarget("nowhere"));

            PS3TargetManager.ConnectToTarget(name);
            PS3Target target = PS3TargetManager.ConnectedTarget;
            Assert.That(target.TargetConnectStatus, Is.EqualTo(ConnectStatus.Connected));
            string heard = null;
            target.OnGotConsoleResponse += delegate(string msg) { heard = msg; };
            // The response event only fires once Update runs; the echoed reply joins the command
            // and its arguments with spaces.
            target.RunConsoleCommand("load", 3, "x");
            PS3TargetManager.Update();
            Assert.That(heard, Is.EqualTo("load 3 x"));
            Assert.That(target["USER 6"].ReadLine(), Is.EqualTo("load 3 x"));

            string exe = Path.GetTempFileName();
            target.LoadAndRunExecutable(exe);
            File.Delete(exe);
            // Loading fails with a target exception once the file no longer exists.
            Assert.Throws<PS3TargetException>(() => target.LoadAndRunExecutable(exe));

            PS3TargetManager.Disconnect();
            // Disconnect takes effect on the next Update.
            PS3TargetManager.Update();
            Assert.That(PS3TargetManager.IsConnectedToTarget, Is.False);
        }

        [Test]
        public void AsyncConnectCallsBack()
        {
            PS3TargetManager.Initialise();
            PS3TargetManager.BuildTargetList();
            ManualResetEvent done = new ManualResetEvent(false);
            // Starts as a failure code, so the test cannot pass unless the callback really runs
            // and reports success; WaitOne allows up to 5000 ms.
            SNRESULT result = SNRESULT.SN_E_BAD_PARAM;
            PS3TargetManager.ConnectToTargetAsync(PS3TargetManager.TargetNames.Single(),
                delegate(PS3Target t, SNRESULT r) { result = r; done.Set(); });
            Assert.That(done.WaitOne(5000), Is.True);
            Assert.That(result, Is.EqualTo(SNRESULT.SN_S_OK));
            Assert.That(PS3TargetManager.IsConnectedToTarget, Is.True);
            PS3TargetManager.Disconnect();
        }
    }
}
