/*
 * Runs a three-node pipeline, read from XML, over a small data document, then checks the binary
 * memory image and the C++ header it writes. A one-time setup writes two schemas and the input
 * documents into a new temp folder and points the schema registry's resolver at that folder. It
 * then loads the schemas and registers the XML persister and the pipeline node interfaces. The
 * tests share the resulting repository, in which collection 0 is the pipeline and collection 1 the
 * data. Image words are read with BitConverter in the machine's byte order.
 */
using System;
using System.IO;
using NUnit.Framework;
using Pridaren.Dom;
using Pridaren.Pipelines;
using Pridaren.Pipelines.MemoryImage;

namespace PridarenPipelines.Tests
{
    [TestFixture]
    public class PipelineTests
    {
        /// <summary>
        /// The item's int, float and string attributes and the list's short count set the record
        /// fields the image test reads: a 32-bit item count and a 32-bit array offset, then the
        /// 16-bit count at offset 8.
        /// </summary>
        private const string DataXsd = @"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns='urn:test:data' targetNamespace='urn:test:data' elementFormDefault='qualified'>
  <xs:complexType name='itemType'>
    <xs:attribute name='id' type='xs:int'/><xs:attribute name='weight' type='xs:float'/><xs:attribute name='label' type='xs:string'/>
  </xs:complexType>
  <xs:complexType name='listType'>
    <xs:sequence><xs:element name='item' type='itemType' maxOccurs='unbounded'/></xs:sequence>
    <xs:attribute name='count' type='xs:short'/>
  </xs:complexType>
  <xs:element name='list' type='listType'/>
</xs:schema>";

        /// <summary>
        /// The holder's anyURI attribute main can refer to its own part child, so one part record
        /// can be the target of two slots.
        /// </summary>
        private const string LinksXsd = @"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns='urn:test:links' targetNamespace='urn:test:links' elementFormDefault='qualified'>
  <xs:complexType name='partType'><xs:attribute name='name' type='xs:string'/></xs:complexType>
  <xs:complexType name='holderType'>
    <xs:sequence><xs:element name='part' type='partType'/></xs:sequence>
    <xs:attribute name='main' type='xs:anyURI'/>
  </xs:complexType>
  <xs:element name='holder' type='holderType'/>
</xs:schema>";

        /// <summary>
        /// A GUID in "N" form makes the folder name unique, and every input and output file of the
        /// fixture lives in it.
        /// </summary>
        private string m_folder;
        /// <summary>
        /// Collection 0 is the pipeline document and collection 1 the data document, in the order
        /// of the Add calls in setup.
        /// </summary>
        private DomRepository m_repository;

        [OneTimeSetUp]
        public void LoadSchemas()
        {
            m_folder = Path.Combine(Path.GetTempPath(), "pipelines" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_folder);
            File.WriteAllText(Path.Combine(m_folder, "data.xsd"), DataXsd);
            File.WriteAllText(Path.Combine(m_folder, "links.xsd"), LinksXsd);
            // The resolver is installed before the loads that pass bare names, and those files
            // were written into m_folder just above.
            DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(m_folder);
            DomSchemaRegistry.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schemas", "pipelines.xsd"));
            DomSchemaRegistry.Load("data.xsd");
            DomSchemaRegistry.Load("links.xsd");
            // The persister and node interfaces are registered before ReadCollection and
            // CreateInterface use them below.
            DomPersister.RegisterPersister(new DomXmlPersister("xml"));
            DomInterfaceRegistry.RegisterInterface<Pipeline>();
            DomInterfaceRegistry.RegisterInterface<SchemaToMemoryImageNode>();
            DomInterfaceRegistry.RegisterInterface<BuildMemoryImageNode>();
            DomInterfaceRegistry.RegisterInterface<MemoryImageToCppHeaderNode>();

            // The output paths in the node attributes are absolute paths built from m_folder, and
            // the header node is given guard DATA_H and namespaces 'game;data'.
            File.WriteAllText(Path.Combine(m_folder, "pipeline.xml"), @"<pipeline xmlns='pipelines' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>
  <node xsi:type='schemaToMemoryImageNodeType' name='types' namespace='urn:test:data'/>
  <node xsi:type='buildMemoryImageNodeType' name='image' out='" + Path.Combine(m_folder, "data.bin") + @"'/>
  <node xsi:type='memoryImageToCppHeaderNodeType' name='header' headerFilename='" + Path.Combine(m_folder, "data.h") + @"' headerGuardName='DATA_H' headerNamespaces='game;data'/>
</pipeline>");
            // Two items and count 7 give the values the image test expects: item count 2, count 7,
            // and a second item with id 2, weight 1.5 and label "bc".
            File.WriteAllText(Path.Combine(m_folder, "data.xml"), @"<list xmlns='urn:test:data' count='7'>
  <item id='1' weight='0.5' label='a'/><item id='2' weight='1.5' label='bc'/>
</list>");
            m_repository = new DomRepository();
            // Read before the data document so that the pipeline is collection 0.
            m_repository.Add(m_repository.ReadCollection(new Uri(Path.Combine(m_folder, "pipeline.xml"))));
            m_repository.Add(m_repository.ReadCollection(new Uri(Path.Combine(m_folder, "data.xml"))));
        }

        private Pipeline Pipeline
        {
            // Creates a new interface on every access, and each test calls Do on the shared
            // repository, so the output files are written again by each test.
            get { return m_repository[0].RootDomObject.CreateInterface<Pipeline>(); }
        }

        [Test]
        public void BuildsTheImageOfTheDataWithItsRelocationTable()
        {
            Pipeline.Do(m_repository);
            byte[] image = File.ReadAllBytes(Path.Combine(m_folder, "data.bin"));

            // root record: item count, pointer to the item array, then the count attribute
            Assert.AreEqual(2, BitConverter.ToInt32(image, 0));
            // Root record trace: at 0 the int32 item count (2), at 4 the int32 offset of the item
            // pointer array, at 8 the int16 count (7).
            int items = BitConverter.ToInt32(image, 4);
            Assert.AreEqual(7, BitConverter.ToInt16(image, 8));
            // item records: label pointer, id, weight
            int second = BitConverter.ToInt32(image, items + 4);
            // items is the offset of an array of 4-byte item offsets, so entry 1 at items + 4 is
            // the second record. Its fields follow the header's order: label pointer at +0, id at
            // +4, weight at +8.
            Assert.AreEqual(2, BitConverter.ToInt32(image, second + 4));
            Assert.AreEqual(1.5f, BitConverter.ToSingle(image, second + 8));
            // The label pointer leads to a NUL-terminated ASCII string, so three bytes cover 'b',
            // 'c' and the terminator.
            int label = BitConverter.ToInt32(image, second);
            Assert.AreEqual("bc\0", System.Text.Encoding.ASCII.GetString(image, label, 3));

            // relocation table at the end: the offset of every pointer (the array, the two items in
            // it, the two labels), then their count
            int relocations = BitConverter.ToInt32(image, image.Length - 4);
            // The table sits just before the trailing count, so for an image of N bytes with 5
            // entries it starts at N - 4 - 20.
            int table = image.Length - 4 - 4 * relocations;
            // Offset 4 holds the root's pointer to the item array, so it has to be among the
            // listed offsets.
            CollectionAssert.Contains(ReadInts(image, table, relocations), 4);
            // Five entries: the array pointer, the two entries of the array and one label pointer
            // per item.
            Assert.AreEqual(5, relocations);

            // a second run writes the same image, not the first run's records again
            Pipeline.Do(m_repository);
            // Comparing the whole byte array also catches any change in length or in offsets
            // between the two runs.
            CollectionAssert.AreEqual(image, File.ReadAllBytes(Path.Combine(m_folder, "data.bin")));
        }

        [Test]
        public void AChildAlreadyBuiltThroughAUriIsPointedAtNotBuiltAgain()
        {
            // main='#p' refers to the part whose name is p, and that part is also the holder's
            // child, so a single record can fill both slots.
            File.WriteAllText(Path.Combine(m_folder, "links.xml"), "<holder xmlns='urn:test:links' main='#p'><part name='p'/></holder>");
            File.WriteAllText(Path.Combine(m_folder, "links-pipeline.xml"), @"<pipeline xmlns='pipelines' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>
  <node xsi:type='schemaToMemoryImageNodeType' name='types' namespace='urn:test:links'/>
  <node xsi:type='buildMemoryImageNodeType' name='image' out='" + Path.Combine(m_folder, "links.bin") + @"'/>
</pipeline>");
            // A separate repository keeps these documents out of the shared one, whose collection
            // order the Pipeline property relies on.
            var repository = new DomRepository();
            repository.Add(repository.ReadCollection(new Uri(Path.Combine(m_folder, "links-pipeline.xml"))));
            repository.Add(repository.ReadCollection(new Uri(Path.Combine(m_folder, "links.xml"))));

            repository[0].RootDomObject.CreateInterface<Pipeline>().Do(repository);
            // The first two int32 slots of the holder record are its main and part pointers, and
            // equal values mean a single part record.
            byte[] image = File.ReadAllBytes(Path.Combine(m_folder, "links.bin"));

            // the holder's "main" and "part" slots point at the one part record
            Assert.AreEqual(BitConverter.ToInt32(image, 0), BitConverter.ToInt32(image, 4));
        }

        [Test]
        public void WritesAHeaderWhoseStructsMirrorTheRecords()
        {
            Pipeline.Do(m_repository);
            string header = File.ReadAllText(Path.Combine(m_folder, "data.h"));
            StringAssert.Contains("#ifndef DATA_H", header);
            StringAssert.Contains("namespace game", header);
            // The expected text uses \r\n replaced by the platform newline, so it matches on any
            // OS. The struct order mirrors the image: int32 item count, then the
            // pointer-to-pointer item array, then the int16 count.
            StringAssert.Contains("struct listType\r\n{\r\n\tint32_t itemCount;\r\n\titemType** item;\r\n\tint16_t count;\r\n};".Replace("\r\n", Environment.NewLine), header);
            // The item fields come in the order label, id, weight, matching the offsets +0, +4 and
            // +8 read in the image test rather than the schema's id, weight, label.
            StringAssert.Contains("\tchar const* label;" + Environment.NewLine + "\tint32_t id;" + Environment.NewLine + "\tfloat weight;", header);
        }

        [Test]
        public void HeaderDefinesAParentBeforeATypeDerivedFromIt()
        {
            // The two registry types only serve as distinct dictionary keys, because the emitted
            // structs take their names from the MemoryImageType values.
            DomComplexType[] keys = DomSchemaRegistry.GetComplexTypes();
            var types = new System.Collections.Generic.Dictionary<DomComplexType, MemoryImageType>();
            // chairType names seatType as its parent but is added before it, so the emitter has to
            // order the structs itself for the assertion to hold.
            types.Add(keys[0], new MemoryImageType("chairType", "seatType", new MemoryImageField[0]));
            types.Add(keys[1], new MemoryImageType("seatType", "", new MemoryImageField[0]));

            string header = CppHeaderFactory.EmitHeader(types.Values, new string[0], "SEATS_H", new MemoryImageTypeSet(types));

            Assert.Less(header.IndexOf("struct seatType" + Environment.NewLine), header.IndexOf("struct chairType : public seatType"));
        }

        /// <summary>
        /// Reads count consecutive int32 values starting at offset; it is used for the relocation
        /// table, whose entries are 4 bytes each.
        /// </summary>
        private static int[] ReadInts(byte[] bytes, int offset, int count)
        {
            var result = new int[count];
            for (int i = 0; i < count; i++)
                result[i] = BitConverter.ToInt32(bytes, offset + 4 * i);
            return result;
        }
    }
}
