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
            get { return (string)InternalObject.GetAttribute(ColorAttribute); }
            set { InternalObject.SetAttribute(ColorAttribute, value); }
        }
    }

    /// <summary>Gives its outputs the color of its first input</summary>
    public class SameColor : DomConstraint
    {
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
            Assert.IsNotNull(TestSchema.Folder);
            DomInterfaceRegistry.RegisterInterface<Shape>();
            DomInterfaceRegistry.RegisterInterface<AnnotationNameable>(Shape.Type);
        }

        [Test]
        public void TypesMapToTheirInterfaceClassesAndAnnotations()
        {
            DomObject root = TestSchema.ReadDocument(TestSchema.Document).RootDomObject;
            DomObject circle = root.GetChildren("shape")[1];

            Shape shape = circle.CreateInterface<Shape>();          // registered for the base type
            Assert.AreSame(shape, circle.CreateInterface<Shape>());
            Assert.AreEqual("red", shape.Color);
            shape.Color = "blue";
            Assert.AreEqual("blue", circle.GetAttribute("color"));

            Assert.AreEqual("b", circle.CreateInterface<INameable>().Name);   // pridaren.dom.editors name='name'
            Assert.IsNull(circle.GetChild("label").CreateInterface<Shape>());
        }

        [Test]
        public void ConstraintsRunWhenTheirInputsChange()
        {
            DomCollection collection = TestSchema.ReadDocument(TestSchema.Document);
            DomObject a = collection.RootDomObject.GetChildren("shape")[0], b = collection.RootDomObject.GetChildren("shape")[1];
            DomInterfaceRegistry.RegisterInterface<SameColor>(Shape.Type);
            SameColor constraint = a.CreateInterface<SameColor>();
            DomConstraintManager manager = collection.Repository.ConstraintManager;
            constraint.Inputs.Add(a);
            constraint.Outputs.Add(b);
            manager.AddConstraint(constraint);

            manager.Tick();
            Assert.AreEqual("blue", b.GetAttribute("color"));
            a.SetAttribute("color", "red");
            manager.Tick();
            Assert.AreEqual("red", b.GetAttribute("color"));
        }

        [Test]
        public void AConstraintRemovedBeforeTheTickIsNotRun()
        {
            DomCollection collection = TestSchema.ReadDocument(TestSchema.Document);
            DomObject a = collection.RootDomObject.GetChildren("shape")[0], b = collection.RootDomObject.GetChildren("shape")[1];
            DomInterfaceRegistry.RegisterInterface<SameColor>(Shape.Type);
            SameColor constraint = a.CreateInterface<SameColor>();
            DomConstraintManager manager = collection.Repository.ConstraintManager;
            constraint.Inputs.Add(a);
            constraint.Outputs.Add(b);
            manager.AddConstraint(constraint);
            manager.RemoveConstraint(constraint);

            manager.Tick();
            Assert.AreEqual("red", b.GetAttribute("color"));
        }

        [Test]
        public void ConstraintsThatFeedEachOtherTick()
        {
            DomCollection collection = TestSchema.ReadDocument(TestSchema.Document);
            DomObject a = collection.RootDomObject.GetChildren("shape")[0], b = collection.RootDomObject.GetChildren("shape")[1];
            DomInterfaceRegistry.RegisterInterface<SameColor>(Shape.Type);
            SameColor toB = a.CreateInterface<SameColor>(), toA = b.CreateInterface<SameColor>();
            DomConstraintManager manager = collection.Repository.ConstraintManager;
            toB.Inputs.Add(a);
            toB.Outputs.Add(b);
            toA.Inputs.Add(b);
            toA.Outputs.Add(a);
            manager.AddConstraint(toB);
            manager.AddConstraint(toA);

            manager.Tick();
            Assert.AreEqual(a.GetAttribute("color"), b.GetAttribute("color"));
        }

        [Test]
        public void BinaryPersisterWritesAttributesThenChildren()
        {
            DomCollection collection = TestSchema.ReadDocument(TestSchema.Document);
            DomPersister.RegisterPersister(new DomBinaryPersister("bin"));
            string path = Path.ChangeExtension(collection.Uri.LocalPath, ".bin");
            DomPersister.Write(new Uri(path), collection.RootDomObject, null);

            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                Assert.AreEqual("root", reader.ReadString());     // name, color, opacity, position, target
                Assert.AreEqual("red", reader.ReadString());
                Assert.AreEqual(100, reader.ReadInt32());
                Assert.AreEqual(0, reader.ReadInt32());            // no position items
                Assert.AreEqual("", reader.ReadString());
                Assert.AreEqual(2, reader.ReadInt32());            // two shapes follow
                Assert.AreEqual("a", reader.ReadString());
            }
        }
    }
}
