/*
 * Drives DOM document editors inside an ApplicationHostService, the way an application would. Each
 * test adds plug-ins, starts the host, reads a file into DomEditor.Repository, opens a document
 * through the editor and makes it current by activating a Control whose Tag holds it. Commands
 * then edit, undo, copy, paste, save or close the document, and the test checks the DOM, the file
 * or the editor's state before disposing the host's MainForm. ShapeEditor is a minimal editor for
 * the TestSchema shape files. LockableShape and ShapeEditor keep static lists that every test
 * shares, so a test clears or filters them as it uses them.
 */
using System;
using System.IO;
using NUnit.Framework;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Host;
using Pridaren.Editors.Services;
using Sce.Atf.Applications;

namespace PridarenDom.Tests
{
    /// <summary>The editor of the test's shape documents, as an application would write one</summary>
    public class ShapeEditor : DomDocumentEditor
    {
        public override DocumentClientInfo EditorInfo
        {
            // Registers documents of type Shapes with the xml extension, several of which may be
            // open at once.
            get { return new DocumentClientInfo { FileType = "Shapes", Extensions = new[] { "xml" }, MultiDocument = true }; }
        }

        public override DomCollection CreateCollection(Uri uri, bool isNew)
        {
            // A new document gets an empty collection whose root is a scene, while an existing
            // file is read through the editor's Repository. The tests add the result to
            // DomEditor.Repository themselves.
            return isNew ? new DomCollection(uri, new System.Xml.XmlQualifiedName("scene", TestSchema.Ns)) : Repository.ReadCollection(uri);
        }

        protected override DomDocument CreateDocument(DomCollection collection)
        {
            // Each collection opened gets a plain DomDocument owned by this editor.
            return new DomDocument(collection, this);
        }

        protected override Type DocumentType
        {
            get { return typeof(DomDocument); }
        }

        /// <summary>Every document any shape editor has closed, once per close</summary>
        public static readonly System.Collections.Generic.List<DomDocument> Closed = new System.Collections.Generic.List<DomDocument>();

        protected override void OnDocumentClosed(DomDocument document)
        {
            // Every close is recorded, so a test can count how many times its own document was
            // closed.
            Closed.Add(document);
        }
    }

    /// <summary>Makes shapes lockable; the locked ones are those in the list</summary>
    public class LockableShape : DomObjectInterface, ILockable
    {
        /// <summary>
        /// Locking is decided by membership in this list rather than by a DOM attribute, which is
        /// why LockedAttribute is null.
        /// </summary>
        public static readonly System.Collections.Generic.List<DomObject> Locked = new System.Collections.Generic.List<DomObject>();

        /// <summary>
        /// The setter ignores its value, and tests lock and unlock through Locked.
        /// </summary>
        public bool IsLocked { get { return Locked.Contains(InternalObject); } set { } }

        public DomMetaAttribute LockedAttribute { get { return null; } }
    }

    [TestFixture]
    public class EditorTests
    {
        [Test, Order(1)]   // first: a second lock plug-in (HostedPlugins... starts one) would refuse them itself
        public void EveryChildOfALockedShapeRefusesEdits()
        {
            var host = new ApplicationHostService("PridarenDomLocks");
            host.Plugins.Add(new StandardLockCommands());
            host.Start();
            string path = Path.Combine(TestSchema.Folder, "locked.xml");
            File.WriteAllText(path, TestSchema.Document);
            // Attaches LockableShape to shapeType, so the schema's shapes expose ILockable.
            DomInterfaceRegistry.RegisterInterface<LockableShape>(DomSchemaRegistry.GetComplexType(new System.Xml.XmlQualifiedName("shapeType", TestSchema.Ns)));
            DomCollection collection = DomEditor.Repository.ReadCollection(new Uri(path));
            DomEditor.Repository.Add(collection);
            DomObject root = collection.RootDomObject;
            // Only the root is put in the list, yet each shape below it must refuse edits with
            // InvalidTransactionException.
            LockableShape.Locked.Add(root);
            try
            {
                foreach (DomObject shape in root.GetChildren("shape"))
                    Assert.Throws<InvalidTransactionException>(() => shape.SetAttribute("name", "x"));
            }
            finally
            {
                // The list is emptied in finally, so no object stays locked for later tests.
                LockableShape.Locked.Clear();
                host.MainForm.Dispose();
            }
        }

        [Test]
        public void HostedPluginsOpenEditUndoSelectAndSaveADocument()
        {
            string path = Path.Combine(TestSchema.Folder, "edited.xml");
            File.WriteAllText(path, TestSchema.Document);
            var host = new ApplicationHostService("PridarenDomTests");
            var editor = new ShapeEditor();
            var fileCommands = new StandardFileCommands();
            var editCommands = new StandardEditCommands();
            host.Plugins.Add(editor);
            host.Plugins.Add(fileCommands);
            host.Plugins.Add(editCommands);
            host.Plugins.Add(new StandardLockCommands());
            host.Plugins.Add(new SelectByExpressionCommand());
            host.Plugins.Add(new DomPropertyEditor());
            host.Start();

            // false reads the existing file rather than making an empty collection.
            DomCollection collection = editor.CreateCollection(new Uri(path), false);
            DomEditor.Repository.Add(collection);
            IDomDocument document = editor.OpenDocument(collection, false);
            DomDocument domDocument = (DomDocument)document;
            editor.Activate(new System.Windows.Forms.Control { Tag = domDocument });   // as the document window does
            // Activation makes this document the editor's Context, which the Edit commands act on.
            Assert.AreSame(domDocument, editor.Context);

            // select shape "a" and delete it through the Edit menu's command, then undo
            DomObject root = collection.RootDomObject;
            DomObject a = root.GetChildren("shape")[0];
            // The selection path runs from the root to shape a.
            domDocument.Selection.Set(new Path<DomObject>(new[] { root, a }));
            Assert.IsTrue(editCommands.CanDoCommand(StandardCommand.EditDelete));
            editCommands.DoCommand(StandardCommand.EditDelete);
            Assert.AreEqual(1, root.GetChildren("shape").Count);
            // Deleting through the command marks the document dirty, and undo brings back both
            // shapes.
            Assert.IsTrue(document.Dirty);
            editCommands.DoCommand(StandardCommand.EditUndo);
            Assert.AreEqual(2, root.GetChildren("shape").Count);

            // an attribute change in a logical command is one undoable step
            domDocument.Recorder.DoLogicalCommand(() => a.SetAttribute("opacity", 50), "Opacity");
            domDocument.Recorder.DoLogicalCommand(() => a.SetAttribute("opacity", 60), "Opacity");
            // Each DoLogicalCommand is its own step, so one undo takes opacity from 60 back to 50.
            editCommands.DoCommand(StandardCommand.EditUndo);
            Assert.AreEqual(50, a.GetAttribute("opacity"));

            // the property grid shows the attributes both selected shapes have and sets them undoably
            domDocument.Selection.SetRange(new[] { new Path<DomObject>(new[] { root, a }), new Path<DomObject>(new[] { root, root.GetChildren("shape")[1] }) });
            var grid = new Pridaren.Controls.PropertyEditing.PropertyGrid();
            DomPropertyEditingContext properties = domDocument.GetPropertyEditingContext();
            grid.Bind(properties);
            var names = new System.Collections.Generic.List<string>();
            foreach (System.ComponentModel.PropertyDescriptor descriptor in properties.GetProperties())
                names.Add(descriptor.Name);
            CollectionAssert.AreEqual(new[] { "name", "color", "opacity", "position", "target" }, names);   // not the circle's radius
            // ResetValue restores opacity's default of 100 as an undoable command, and the undo
            // after it puts 50 back before the save.
            properties.DoLogicalCommand(() => properties.GetProperties()["opacity"].ResetValue(a), "Reset");
            Assert.AreEqual(100, a.GetAttribute("opacity"));
            editCommands.DoCommand(StandardCommand.EditUndo);

            // Save writes the file with opacity 50 and clears Dirty.
            Assert.IsTrue(fileCommands.Save(document));
            StringAssert.Contains("opacity=\"50\"", File.ReadAllText(path));
            Assert.IsFalse(document.Dirty);
            host.MainForm.Dispose();
        }

        /// <summary>Pastes shapes into the document's root</summary>
        private class PastingShapeEditor : ShapeEditor
        {
            /// <summary>
            /// Only shape elements are accepted for pasting. Insert adds each one under the root of
            /// the current Context's master collection and returns it as the inserted object.
            /// </summary>
            protected override bool CanInsert(DomObject domObject)
            {
                return domObject.MetaElement.Name == "shape";
            }

            protected override DomObject Insert(DomObject domObject)
            {
                Context.MasterCollection.RootDomObject.AddChild("shape", domObject);
                return domObject;
            }
        }

        [Test]
        public void GlobalClipboardPasteAlsoPastesTheObjectsACopiedShapeRefersTo()
        {
            string path = Path.Combine(TestSchema.Folder, "copied.xml");
            // Shape a is given a target pointing at b, so each of the two shapes in the source
            // file refers to the other.
            File.WriteAllText(path, TestSchema.Document.Replace("<shape name='a'", "<shape name='a' target='#b'"));
            var host = new ApplicationHostService("PridarenDomGlobalPaste");
            var editor = new PastingShapeEditor();
            var editCommands = new StandardEditCommands();
            host.Plugins.Add(editor);
            host.Plugins.Add(editCommands);
            host.Start();
            // With the global clipboard on, a copy carries what the copied shape refers to, so
            // pasting into another document brings shape a along with b.
            editCommands.EnableGlobalClipboard = true;
            try
            {
                DomCollection source = editor.CreateCollection(new Uri(path), false);
                DomEditor.Repository.Add(source);
                var sourceDocument = (DomDocument)editor.OpenDocument(source, false);
                editor.Activate(new System.Windows.Forms.Control { Tag = sourceDocument });
                DomObject root = source.RootDomObject;
                DomObject b = root.GetChildren("shape")[1];
                ((DomUri)b.GetAttribute("target")).Resolve();       // as a view showing the reference does
                sourceDocument.Selection.Set(new Path<DomObject>(new[] { root, b }));
                editCommands.Copy(editor);      // shape b, which refers to shape a

                // true makes an empty collection for a file not yet written, and activating its
                // document makes it the paste target.
                DomCollection target = editor.CreateCollection(new Uri(Path.Combine(TestSchema.Folder, "pasted.xml")), true);
                var targetDocument = (DomDocument)editor.OpenDocument(target, false);
                editor.Activate(new System.Windows.Forms.Control { Tag = targetDocument });
                editCommands.Paste(editor);

                var pasted = target.RootDomObject.GetChildren("shape");
                Assert.AreEqual(2, pasted.Count);
                // The copied shape comes first, followed by the shape it refers to.
                Assert.AreEqual("b", pasted[0].GetAttribute("name"));
                Assert.AreEqual("a", pasted[1].GetAttribute("name"));
            }
            finally
            {
                // The global clipboard is turned off again in finally, even when an assertion
                // fails.
                editCommands.EnableGlobalClipboard = false;
                host.MainForm.Dispose();
            }
        }

        [Test]
        public void ScriptEditorShowsAndSavesTheFileText()
        {
            string path = Path.Combine(TestSchema.Folder, "hello.lua");
            File.WriteAllText(path, "print('hi')");
            var host = new ApplicationHostService("PridarenDomScripts");
            // The Lua editor opens the .lua file as a ScriptDocument whose editor control shows
            // the file text.
            var editor = new Pridaren.Dom.Editors.Scripting.LuaEditor();
            host.Plugins.Add(editor);
            host.Start();

            DomCollection collection = editor.CreateCollection(new Uri(path), false);
            DomEditor.Repository.Add(collection);
            var document = (Pridaren.Dom.Editors.Scripting.ScriptDocument)editor.OpenDocument(collection, false);
            Assert.AreEqual("print('hi')", document.EditorControl.Text);

            document.EditorControl.Control.Controls[0].Text = "print('bye')";      // as the user types
            // Changing the control's text marks the document dirty, and Write saves the new text
            // to the same path and returns true.
            Assert.IsTrue(document.Dirty);
            Assert.IsTrue(document.Write());
            Assert.AreEqual("print('bye')", File.ReadAllText(path));
            host.MainForm.Dispose();
        }

        [Test]
        public void ClosingADocumentWithNoClosingListenerClosesIt()
        {
            string path = Path.Combine(TestSchema.Folder, "closed.xml");
            File.WriteAllText(path, TestSchema.Document);
            var host = new ApplicationHostService("PridarenDomClose");
            var editor = new ShapeEditor();
            host.Plugins.Add(editor);
            host.Start();

            DomCollection collection = editor.CreateCollection(new Uri(path), false);
            DomEditor.Repository.Add(collection);
            var document = (DomDocument)editor.OpenDocument(collection, false);
            // With nothing listening for closing, Close returns true at once.
            Assert.IsTrue(editor.Close(new System.Windows.Forms.Control { Tag = document }));
            // The document is reported closed exactly once, leaves the open documents, and its
            // collection is taken out of the repository.
            Assert.AreEqual(1, ShapeEditor.Closed.FindAll(closed => closed == document).Count);     // closed once
            CollectionAssert.DoesNotContain(DomDocument.OpenDocuments, document);
            Assert.IsNull(collection.Repository);
            host.MainForm.Dispose();
        }

        private class ListContext : DomEditorContext
        {
            /// <summary>
            /// A bare subclass, used to make a context straight from a collection without an
            /// editor.
            /// </summary>
            public ListContext(DomCollection collection) : base(collection) { }
        }

        [Test]
        public void DisposedContextLetsItsFileBeOpenedAgain()
        {
            string path = Path.Combine(TestSchema.Folder, "reopened.xml");
            File.WriteAllText(path, TestSchema.Document);
            Uri uri = new Uri(path);
            DomRepository reader = new DomRepository();
            // The second argument names the attribute that ids are taken from: FindId("blue")
            // finds shape a, whose color is blue.
            var context = new ListContext(reader.ReadCollection(uri, "color"));
            Assert.AreEqual("a", context.MasterCollection.FindId("blue").GetAttribute("name"));
            // While a context holds the file, a second context for the same URI is refused.
            Assert.Throws<InvalidOperationException>(() => new ListContext(reader.ReadCollection(uri, "color")));

            // Disposing the first context releases the file, so a new context for it succeeds.
            context.Dispose();
            var again = new ListContext(reader.ReadCollection(uri, "color"));
            // The new context's collection is the one DomEditor.Repository holds under that URI.
            Assert.AreSame(again.MasterCollection, DomEditor.Repository[uri]);
            again.Dispose();
        }
    }
}
