/*
 * Checks that an object whose saved object.xml has lost its legal element is reported as out of
 * date against its template, is brought up to date by the template manager, and no longer needs an
 * update once it is written and read back from disk.
 */
using System.IO;
using System.Text.RegularExpressions;
using Home.Object;
using Home.Object.Templates;
using NUnit.Framework;

namespace Home.Tests
{
    public class TemplateTests
    {
        [Test]
        public void AnObjectWrittenBeforeAMemberExistedIsUpdatedFromItsTemplate()
        {
            IObjectDef written = ObjectManager.Instance.CreateObject();
            written.Write();
            string file = Path.Combine(ObjectsFolder.Objects, written.Uuid.ToString(), "object.xml");
            // The pattern strips the legal element whether it is self-closing or holds text, so
            // the file looks as if it was written before that member existed.
            File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "<legal[^>]*?(/>|>[^<]*</legal>)", ""));
            // Without clearing the cache, GetObject would hand back the in-memory object instead
            // of re-reading the edited file.
            ObjectManager.Instance.ClearCache();

            IObjectDef old = ObjectManager.Instance.GetObject(written.Uuid);
            Assert.That(TemplateManager.RequiresUpdate(old), Is.True);
            Assert.That(TemplateManager.UpdateObjectFromTemplate(old), Is.True);
            old.Write();
            ObjectManager.Instance.ClearCache();

            Assert.That(TemplateManager.RequiresUpdate(ObjectManager.Instance.GetObject(written.Uuid)), Is.False);
            Assert.That(File.ReadAllText(file), Does.Contain("legal"));
        }
    }
}
