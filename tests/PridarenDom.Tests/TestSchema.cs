/*
 * Provides the shapes schema and document that the DOM tests load, written to a unique temp folder
 * on first use. Reading Folder the first time writes the schema, points the schema resolver at
 * that folder, loads the schema and registers the XML persister. ReadDocument goes through Folder,
 * so the schema is always loaded before a document is parsed. Each ReadDocument call writes a new
 * file and reads it into its own repository.
 */
using System;
using System.IO;
using Pridaren.Dom;

namespace PridarenDom.Tests
{
    /// <summary>A small schema and document that the tests load (written to a temp folder once)</summary>
    public static class TestSchema
    {
        public const string Ns = "urn:test:shapes";

        /// <summary>
        /// circleType extends shapeType with an optional label and a required radius; the color
        /// default red and opacity default 100 are what tests see when a shape leaves them out.
        /// </summary>
        public const string Xsd = @"<?xml version='1.0'?>
<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns='urn:test:shapes' targetNamespace='urn:test:shapes' elementFormDefault='qualified'>
  <xs:simpleType name='colorType'>
    <xs:restriction base='xs:string'><xs:enumeration value='red'/><xs:enumeration value='blue'/></xs:restriction>
  </xs:simpleType>
  <xs:simpleType name='percentType'>
    <xs:restriction base='xs:int'><xs:minInclusive value='0'/><xs:maxInclusive value='100'/></xs:restriction>
  </xs:simpleType>
  <xs:simpleType name='vectorType'><xs:list itemType='xs:float'/></xs:simpleType>
  <xs:complexType name='shapeType'>
    <xs:annotation><xs:appinfo><pridaren.dom.editors name='name' image='shape'/></xs:appinfo></xs:annotation>
    <xs:sequence>
      <xs:element name='shape' type='shapeType' minOccurs='0' maxOccurs='unbounded'/>
    </xs:sequence>
    <xs:attribute name='name' type='xs:string'/>
    <xs:attribute name='color' type='colorType' default='red'/>
    <xs:attribute name='opacity' type='percentType' default='100'/>
    <xs:attribute name='position' type='vectorType'/>
    <xs:attribute name='target' type='xs:anyURI'/>
  </xs:complexType>
  <xs:complexType name='circleType'>
    <xs:complexContent><xs:extension base='shapeType'>
      <xs:sequence><xs:element name='label' type='xs:string' minOccurs='0'/></xs:sequence>
      <xs:attribute name='radius' type='xs:float' use='required'/>
    </xs:extension></xs:complexContent>
  </xs:complexType>
  <xs:element name='scene' type='shapeType'/>
</xs:schema>";

        /// <summary>
        /// a sets color and position, while circle b leaves color and opacity at their defaults and
        /// carries a label child.
        /// </summary>
        public const string Document = @"<?xml version='1.0'?>
<scene xmlns='urn:test:shapes' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' name='root'>
  <shape name='a' color='blue' position='1 2 3'/>
  <shape xsi:type='circleType' name='b' radius='2.5' target='#a'><label>hello</label></shape>
</scene>";

        public static string Folder
        {
            get
            {
                // The setup below runs once per process, because s_folder stays set afterwards.
                if (s_folder == null)
                {
                    // A GUID in the name keeps separate runs from sharing a folder.
                    s_folder = Path.Combine(Path.GetTempPath(), "PridarenDomTests" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(s_folder);
                    File.WriteAllText(Path.Combine(s_folder, "shapes.xsd"), Xsd);
                    // The resolver is pointed at the folder before Load, so "shapes.xsd" is
                    // resolved there.
                    DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(s_folder);
                    DomSchemaRegistry.Load("shapes.xsd");
                    DomPersister.RegisterPersister(new DomXmlPersister("xml"));
                }
                return s_folder;
            }
        }

        /// <summary>Writes the document to a new file and reads it into a collection of a new repository</summary>
        public static DomCollection ReadDocument(string text)
        {
            // A new file name each time lets several tests read the same text without clashing.
            string path = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, text);
            DomRepository repository = new DomRepository();
            DomCollection collection = repository.ReadCollection(new Uri(path));
            // May return null when the file cannot be read, and then nothing is added to the
            // repository.
            if (collection != null)
                repository.Add(collection);
            return collection;
        }

        private static string s_folder;
    }
}
