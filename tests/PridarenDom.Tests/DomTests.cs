/*
 * Checks the DOM built from schema-typed XML. TestSchema.ReadDocument reads a document into a
 * DomCollection, or returns null when the read fails, and the tests walk its RootDomObject through
 * children, attributes, ids and types. They cover schema defaults and facets, required and unknown
 * elements, URI references, XPath navigation, repository events, collection URI clashes, subtype
 * attribute layout and unique id naming. Writing goes back to the collection's Uri, and reading
 * that text again must give an equal tree. Some tests build simple and complex types by hand
 * instead of reading them from the schema.
 */
using System;
using System.IO;
using System.Xml;
using NUnit.Framework;
using Pridaren.Dom;

namespace PridarenDom.Tests
{
    [TestFixture]
    public class DomTests
    {
        [Test]
        public void ReadsDocumentAgainstSchemaAndWritesItBack()
        {
            DomCollection collection = TestSchema.ReadDocument(TestSchema.Document);
            DomObject root = collection.RootDomObject;
            Assert.AreEqual("root", root.Id);
            var shapes = root.GetChildren("shape");
            Assert.AreEqual(2, shapes.Count);
            Assert.AreEqual("blue", shapes[0].GetAttribute("color"));
            Assert.AreEqual("red", root.GetAttribute("color"));            // schema default
            // A list-typed attribute comes back as a float array, here the three numbers of shape
            // a's position.
            CollectionAssert.AreEqual(new float[] { 1, 2, 3 }, (float[])shapes[0].GetAttribute("position"));
            // The second shape is typed circleType, a subtype whose own radius attribute and label
            // child are read below.
            Assert.AreEqual("circleType", shapes[1].Type.Name.Name);
            Assert.AreEqual(2.5f, shapes[1].GetAttribute("radius"));
            Assert.AreEqual("hello", shapes[1].GetChild("label").Value);
            // Objects below the root know the collection that holds them.
            Assert.AreSame(collection, shapes[1].Collection);

            shapes[0].SetAttribute("opacity", 50);
            // Write(null) writes to the collection's own Uri, which the next line reads back.
            collection.Write(null);
            string written = File.ReadAllText(collection.Uri.LocalPath);
            StringAssert.Contains("opacity=\"50\"", written);
            // The subtype is written with xsi:type, so reading the text again restores circleType
            // rather than the element's declared type.
            StringAssert.Contains("xsi:type=\"circleType\"", written);

            DomCollection again = TestSchema.ReadDocument(written);
            // AreEqual compares the whole trees, so the opacity set above must survive the round
            // trip.
            Assert.IsTrue(DomObject.AreEqual(root, again.RootDomObject));
        }

        [Test]
        public void FacetsRefuseValuesOutsideTheSchema()
        {
            DomObject shape = TestSchema.ReadDocument(TestSchema.Document).RootDomObject.GetChildren("shape")[0];
            // Each call breaks a facet or a type: green is not an allowed color, 101 is above
            // opacity's range, and "5" is a string rather than an integer. None of these values is
            // converted or clamped.
            Assert.Throws<InvalidOperationException>(() => shape.SetAttribute("color", "green"));
            Assert.Throws<InvalidOperationException>(() => shape.SetAttribute("opacity", 101));
            Assert.Throws<InvalidOperationException>(() => shape.SetAttribute("opacity", "5"));
            // 0 lies inside the range and is stored as given.
            shape.SetAttribute("opacity", 0);
            Assert.AreEqual(0, shape.GetAttribute("opacity"));
        }

        [Test]
        public void MissingRequiredAttributeFailsTheRead()
        {
            // Dropping the circle's radius, which the schema requires, makes the whole read fail
            // rather than return a partial tree.
            string text = TestSchema.Document.Replace(" radius='2.5'", "");
            Assert.IsNull(TestSchema.ReadDocument(text));
        }

        [Test]
        public void AnElementTheSchemaDoesNotKnowIsSkippedAlone()
        {
            // An unknown note element before shape a is skipped on its own, and both shapes after
            // it are still read.
            DomObject root = TestSchema.ReadDocument(TestSchema.Document.Replace("<shape name='a'", "<note/><shape name='a'")).RootDomObject;
            Assert.AreEqual(2, root.GetChildren("shape").Count);
        }

        [Test]
        public void UriAttributeResolvesToObjectById()
        {
            DomObject root = TestSchema.ReadDocument(TestSchema.Document).RootDomObject;
            // Shape b's target is read as a DomUri, and Resolve returns the object it names in the
            // same collection.
            DomUri target = (DomUri)root.GetChildren("shape")[1].GetAttribute("target");
            Assert.AreSame(root.GetChildren("shape")[0], target.Resolve());
        }

        [Test]
        public void XPathSelectsObjectsOfTheTree()
        {
            DomObject root = TestSchema.ReadDocument(TestSchema.Document).RootDomObject;
            // The navigator walks DomObjects as XPath nodes: shape[@name='b'] picks a child shape
            // by attribute, then its label. The result casts back to DomXPathNavigator to reach
            // the object.
            var nav = root.CreateNavigator().SelectSingleNode("shape[@name='b']/label") as DomXPathNavigator;
            Assert.AreEqual("hello", nav.InternalObject.Value);
        }

        [Test]
        public void ChildEventsReachTheRepositoryAndNewChildrenJoinTheCollection()
        {
            DomCollection collection = TestSchema.ReadDocument(TestSchema.Document);
            int inserted = 0;
            collection.Repository.ChildInserted += (s, e) => inserted++;
            // CreateChild only builds an object of the child's type. AddChild inserts it, raising
            // ChildInserted once on the repository and setting its Collection, and RemoveChild
            // clears that Collection again.
            DomObject child = collection.RootDomObject.CreateChild("shape");
            collection.RootDomObject.AddChild("shape", child);
            Assert.AreEqual(1, inserted);
            Assert.AreSame(collection, child.Collection);
            collection.RootDomObject.RemoveChild(child);
            Assert.IsNull(child.Collection);
        }

        [Test]
        public void SubtypeDefinedWithOwnAttributesOnlyKeepsInheritedOnesApart()
        {
            // These types are made by hand rather than read from a schema: the base declares
            // first, and the derived type declares only second.
            DomSimpleType text = new DomSimpleType(new XmlQualifiedName("text", TestSchema.Ns), new XmlNode[0], DomSimpleType.SimpleType.String, 1, null);
            DomComplexType baseType = new DomComplexType(new XmlQualifiedName("baseOfTest", TestSchema.Ns), new XmlNode[0], null, null,
                new[] { new DomMetaAttribute(new XmlQualifiedName("first"), text, null, null, false, new XmlNode[0]) }, null, false);
            DomComplexType derived = new DomComplexType(new XmlQualifiedName("derivedOfTest", TestSchema.Ns), new XmlNode[0], baseType, null,
                new[] { new DomMetaAttribute(new XmlQualifiedName("second"), text, null, null, false, new XmlNode[0]) }, null, false);

            DomObject instance = new DomObject(derived);
            instance.SetAttribute("first", "one");
            instance.SetAttribute("second", "two");
            // Both reads must return their own values, so the inherited attribute and the derived
            // one take separate places.
            Assert.AreEqual("one", instance.GetAttribute("first"));
            Assert.AreEqual("two", instance.GetAttribute("second"));
        }

        [Test]
        public void SubtypeDefaultOverrideLeavesTheBaseTypesDefault()
        {
            DomSimpleType text = new DomSimpleType(new XmlQualifiedName("text", TestSchema.Ns), new XmlNode[0], DomSimpleType.SimpleType.String, 1, null);
            DomMetaAttribute color = new DomMetaAttribute(new XmlQualifiedName("color"), text, "red", null, false, new XmlNode[0]);
            DomComplexType baseType = new DomComplexType(new XmlQualifiedName("paintedOfTest", TestSchema.Ns), new XmlNode[0], null, null,
                new[] { color }, null, false);
            DomComplexType derived = new DomComplexType(new XmlQualifiedName("bluePaintedOfTest", TestSchema.Ns), new XmlNode[0], baseType, null,
                new[] { new DomMetaAttribute(new XmlQualifiedName("color"), text, "blue", null, false, new XmlNode[0]) }, null, false);

            // The subtype redefines color with a default of blue, but the base type must still
            // default to red.
            Assert.AreEqual("red", new DomObject(baseType).GetAttribute("color"));
            DomObject blue = new DomObject(derived);
            Assert.AreEqual("blue", blue.GetAttribute("color"));
            Assert.AreEqual("blue", blue.GetAttribute(color));     // the base type's attribute reads the subtype's slot
        }

        [Test]
        public void RefusedSingleChildLeavesTheOldChildInPlace()
        {
            DomObject root = TestSchema.ReadDocument(TestSchema.Document).RootDomObject;
            DomObject circle = root.GetChildren("shape")[1];
            DomObject label = circle.GetChild("label");
            // Putting a shape in the circle's label slot is refused, and the refusal must leave
            // the existing label in place with its parent unchanged.
            Assert.Throws<InvalidOperationException>(() => circle.AddChild("label", root.CreateChild("shape")));
            Assert.AreSame(label, circle.GetChild("label"));
            Assert.AreSame(circle, label.Parent);
        }

        [Test]
        public void ReplacingACollectionWithOneWhoseUriIsTakenChangesNothing()
        {
            DomCollection first = TestSchema.ReadDocument(TestSchema.Document);
            DomRepository repository = first.Repository;
            XmlQualifiedName scene = new XmlQualifiedName("scene", TestSchema.Ns);
            // The second URI resolves next to the first collection's file, and Add places this
            // collection at index 1.
            DomCollection second = new DomCollection(new Uri(first.Uri, "second.xml"), scene);
            repository.Add(second);

            // Putting a collection with first's URI at index 1 is refused. The list stays first,
            // second, and second keeps its repository.
            Assert.Throws<InvalidOperationException>(() => repository[1] = new DomCollection(first.Uri, scene));
            CollectionAssert.AreEqual(new[] { first, second }, repository);
            Assert.AreSame(repository, second.Repository);

            // a collection of another repository moves here, as Add moves it
            DomCollection other = TestSchema.ReadDocument(TestSchema.Document);
            DomRepository otherRepository = other.Repository;
            repository[1] = other;
            Assert.AreSame(repository, other.Repository);
            // otherRepository held only other, so moving it leaves that repository empty.
            Assert.AreEqual(0, otherRepository.Count);
        }

        [Test]
        public void RenamingACollectionToATakenUriChangesNothing()
        {
            DomCollection first = TestSchema.ReadDocument(TestSchema.Document);
            DomRepository repository = first.Repository;
            Uri secondUri = new Uri(first.Uri, "second.xml");
            DomCollection second = new DomCollection(secondUri, new XmlQualifiedName("scene", TestSchema.Ns));
            repository.Add(second);

            // Renaming second to first's URI is refused, and its URI and both lookups by URI stay
            // as they were.
            Assert.Throws<InvalidOperationException>(() => second.Uri = first.Uri);
            Assert.AreEqual(secondUri, second.Uri);
            Assert.AreSame(second, repository[secondUri]);
            Assert.AreSame(first, repository[first.Uri]);
        }

        [Test]
        public void UniqueNamerKeepsIdsUniqueInTheCollection()
        {
            DomCollection collection = TestSchema.ReadDocument(TestSchema.Document);
            // The namer is set before the copy is added, so the insert below is named by it.
            collection.Namer = new DomUniqueNamer();
            DomObject root = collection.RootDomObject;

            DomObject copy = root.GetChildren("shape")[0].Clone();
            root.AddChild("shape", copy);
            // The clone keeps shape a's name, whose id a is taken, so the namer gives a_1, and
            // FindId finds the copy under that id.
            Assert.AreEqual("a_1", copy.Id);
            Assert.AreSame(copy, collection.FindId("a_1"));

            copy.SetAttribute("name", "b");
            // Renaming to b clashes with shape b, so the id becomes b_1, and a_1 no longer finds
            // anything.
            Assert.AreEqual("b_1", copy.Id);
            Assert.AreSame(copy, collection.FindId("b_1"));
            Assert.IsNull(collection.FindId("a_1"));
        }
    }
}
