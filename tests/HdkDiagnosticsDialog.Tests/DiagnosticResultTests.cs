/*
 * Checks that a DiagnosticResult control, given an embedded image resource name, a text and a
 * link, shows each one in its named child control.
 */
using System;
using System.Windows.Forms;
using HdkDiagnosticsDialog;
using NUnit.Framework;

namespace HdkDiagnosticsDialog.Tests
{
    [TestFixture]
    public class DiagnosticResultTests
    {
        [Test]
        public void ShowsStatusImageNameAndLink()
        {
            using (DiagnosticResult result = new DiagnosticResult())
            {
                result.SetPictureBox("HdkDiagnosticsDialog.Resources.Fail.png");
                result.SetText("Target reachable");
                result.SetLink("Help", new Uri("http://localhost/help"));

                // Child controls are looked up by name, so renaming one in the designer makes
                // these lookups return null and the test fail.
                Assert.IsNotNull(((PictureBox)result.Controls["ResultPictureBox"]).Image);
                Assert.AreEqual("Target reachable", result.Controls["TargetNameTextBox"].Text);
                Assert.AreEqual("Help", result.Controls["HomePageLink"].Text);
            }
        }
    }
}
