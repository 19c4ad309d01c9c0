/*
 * Maps schema types to C# interface classes and runs constraints and a binary writer over the
 * shapes document from TestSchema. Shape registers for shapeType, and the tests then expect the
 * same view on a circle, whose type extends shapeType. SameColor is a constraint that copies one
 * colour; the tests add and remove it with a constraint manager and then call Tick. Every read
 * goes through TestSchema, which loads the schema before any document is parsed.
 */
using System;
using System.IO;
using NUnit.Framework;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace PridarenDom.Tests
{
    /// <summary>A C# view of shapeType (and so of circleType) for the interface registry</summary>
    public class Shape : DomObjectInterface
    {
        [DomComplexType("shapeType", TestSchema.Ns)]
        public static DomComplexType Type = null;

        [DomMetaAttribute("color", "shapeType", TestSchema.Ns)]
        public static DomMetaAttribute ColorAttribute = null;

        public string Color
        {
            // With no color in the document, the circle reads the schema default "red".
            get { return (string)InternalObject.GetAttribute(ColorAttribute); }
            set { InternalObject.SetAttribute(ColorAttribute, value); }
        }
    }

    /// <summary>Gives its outputs the color of its first input</summary>
    public class SameColor : DomConstraint
    {
        /// <summary>
        /// Only the first input is read, and every output gets its colour.
        /// </summary>
        public override bool Tick(int timeStamp)
        {
            foreach (DomObject output in Outputs)
                output.SetAttribute("color", Inputs[0].GetAttribute("color"));
            return true;
        }
    }

    [TestFixture]
    public class DomInterfaceTests
    {
        [OneTimeSetUp]
        public void Register()
        {
            // Reading Folder loads the schema and registers the XML persister before any interface
            // is registered.
            Assert.IsNotNull(TestSchema.Folder);
            DomInterfaceRegistry.RegisterInterface<Shape>();
            // Shape.Type is read only after Shape has been registered.
            DomInterfaceRegistry.RegisterInterface<AnnotationNameable>(Shape.Type);
        }

        [Test]
        public void TypesMapToTheirInterfaceClassesAndAnnotations()
        {
            DomObject root = TestSchema.ReadDocument(TestSchema.Document).RootDomObject;
            // Index 1 is the circle b; index 0 is the plain shape a.
            DomObject circle = root.GetChildren("shape")[1];

            Shape shape = circle.CreateInterface<Shape>();          // registered for the base type
            // Repeated calls should give back the same view object.
            Assert.AreSame(shape, circle.CreateInterface<Shape>());
            Assert.AreEqual("red", shape.Color);
            shape.Color = "blue";
            Assert.AreEqual("blue", circle.GetAttribute("color"));

            Assert.AreEqual("b", circle.CreateInterface<INameable>().Name);   // pridaren.dom.editors name='name'
            // The label child is not of shapeType, so no Shape view is expected.
            Assert.IsNull(circle.GetChild("label").CreateInterface<Shape>());
        }

        /// <summary>The test document's two shapes, with SameColor registered on shapes; returns its constraint manager.</summary>
        private static DomConstraintManager ReadShapes(out DomObject a, out DomObject b)
        {
            // Each call reads a new collection into a new repository, so colour edits do not carry
            // across tests.
            DomCollection collection = TestSchema.ReadDocument(TestSchema.Document);
            a = collection.RootDomObject.GetChildren("shape")[0];
            b = collection.RootDomObject.GetChildren("shape")[1];
            // Runs on every call, so SameColor is registered again in each test that uses it.
            DomInterfaceRegistry.RegisterInterface<SameColor>(Shape.Type);
            return collection.Repository.ConstraintManager;
        }

        /// <summary>A constraint that gives <paramref name="to"/> the colour of <paramref name="from"/>.</summary>
        private static SameColor SameColorAs(DomObject from, DomObject to)
        {
            // The constraint is an interface of its input object.
            SameColor constraint = from.CreateInterface<SameColor>();
            constraint.Inputs.Add(from);
            constraint.Outputs.Add(to);
            return constraint;
        }

        [Test]
        public void ConstraintsRunWhenTheirInputsChange()
        {
            DomObject a, b;
            DomConstraintManager manager = ReadShapes(out a, out b);
            manager.AddConstraint(SameColorAs(a, b));

            // b has no colour of its own (default red); the first tick copies a's "blue".
            manager.Tick();
            Assert.AreEqual("blue", b.GetAttribute("color"));
            a.SetAttribute("color", "red");
            manager.Tick();
            Assert.AreEqual("red", b.GetAttribute("color"));
        }

        [Test]
        public void AConstraintRemovedBeforeTheTickIsNotRun()
        {
            DomObject a, b;
            DomConstraintManager manager = ReadShapes(out a, out b);
            SameColor constraint = SameColorAs(a, b);
            manager.AddConstraint(constraint);
            manager.RemoveConstraint(constraint);

            manager.Tick();
            // b keeps its default, so the removed constraint never ran.
            Assert.AreEqual("red", b.GetAttribute("color"));
        }

        [Test]
        public void ConstraintsThatFeedEachOtherTick()
        {
            DomObject a, b;
            DomConstraintManager manager = ReadShapes(out a, out b);
            manager.AddConstraint(SameColorAs(a, b));
            manager.AddConstraint(SameColorAs(b, a));

            manager.Tick();
            // Only equality is checked, because it depends on run order which colour wins.
            Assert.AreEqual(a.GetAttribute("color"), b.GetAttribute("color"));
        }

        [Test]
        public void BinaryPersisterWritesAttributesThenChildren()
        {
            DomCollection collection = TestSchema.ReadDocument(TestSchema.Document);
            DomPersister.RegisterPersister(new DomBinaryPersister("bin"));
            // The binary file is written beside the XML file, with the extension changed to .bin.
            string path = Path.ChangeExtension(collection.Uri.LocalPath, ".bin");
            DomPersister.Write(new Uri(path), collection.RootDomObject, null);

            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                Assert.AreEqual("root", reader.ReadString());     // name, color, opacity, position, target
                Assert.AreEqual("red", reader.ReadString());
                Assert.AreEqual(100, reader.ReadInt32());
                Assert.AreEqual(0, reader.ReadInt32());            // no position items
                Assert.AreEqual("", reader.ReadString());
                // The child count comes after all of root's attributes, and the first child's name
                // follows it.
                Assert.AreEqual(2, reader.ReadInt32());            // two shapes follow
                Assert.AreEqual("a", reader.ReadString());
            }
        }
    }
}
