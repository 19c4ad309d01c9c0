/*
 * Checks that the scene validator reports scene problems, using a small scene schema built on the
 * game schema. LoadSchemas runs once and fills the shared folder: it writes the schemas, loads
 * them into the static DomSchemaRegistry, registers the persister and interfaces, and writes the
 * bank and links files. ReadScene then writes a level file into that same folder for each test and
 * reads it through a DomRepository. The validator is run on that collection, and the test compares
 * the messages it returns, in order.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using NUnit.Framework;
using Pridaren.Dom;
using SceneValidation;

namespace SceneValidationTests
{
    [TestFixture]
    public class SceneValidatorTests
    {
        /// <summary>
        /// Target namespace of the scene schema, bound to the prefix s in each level file, so
        /// xsi:type values such as s:pointSoundType resolve to the types declared below.
        /// </summary>
        private const string Ns = "http://home.soltaza.net/schema/sceneeditor/1_3_0";

        // the scene types the validator looks at, on the game schema's object type
        private const string SceneXsd = @"<?xml version='1.0'?>
<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns:gap='gap' targetNamespace='" + Ns + @"' elementFormDefault='qualified'>
  <xs:import namespace='gap'/>
  <xs:complexType name='soundBankType'><xs:complexContent><xs:extension base='gap:gameObjectType'>
    <xs:sequence><xs:element name='file' type='gap:objectRefType' minOccurs='0'/></xs:sequence></xs:extension></xs:complexContent></xs:complexType>
  <xs:complexType name='pointSoundType'><xs:complexContent><xs:extension base='gap:gameObjectType'>
    <xs:attribute name='sound' type='xs:string' default=''/><xs:attribute name='sound_type' type='xs:string' default=''/></xs:extension></xs:complexContent></xs:complexType>
  <xs:complexType name='ambientSoundType'><xs:complexContent><xs:extension base='gap:gameObjectType'>
    <xs:attribute name='ambient_sound' type='xs:string' default=''/><xs:attribute name='sound_type' type='xs:string' default=''/></xs:extension></xs:complexContent></xs:complexType>
  <xs:complexType name='soundZone2Type'><xs:complexContent><xs:extension base='gap:gameObjectType'>
    <xs:attribute name='sound' type='xs:string' default=''/><xs:attribute name='sound_type' type='xs:string' default=''/></xs:extension></xs:complexContent></xs:complexType>
  <xs:complexType name='videoScreenType'><xs:complexContent><xs:extension base='gap:gameObjectType'>
    <xs:attribute name='screenId' type='xs:string'/></xs:extension></xs:complexContent></xs:complexType>
  <xs:complexType name='screenLinksFileType'><xs:complexContent><xs:extension base='gap:gameObjectType'>
    <xs:sequence><xs:element name='file' type='gap:objectRefType' minOccurs='0'/></xs:sequence></xs:extension></xs:complexContent></xs:complexType>
  <xs:complexType name='ZALLENIXParticleEffectType'><xs:complexContent><xs:extension base='gap:gameObjectType'>
    <xs:attribute name='efx_filename' type='xs:string'/></xs:extension></xs:complexContent></xs:complexType>
  <xs:complexType name='arcadeGameType'><xs:complexContent><xs:extension base='gap:gameObjectType'>
    <xs:attribute name='game' type='xs:string' default=''/></xs:extension></xs:complexContent></xs:complexType>
  <xs:complexType name='luaGameType'><xs:complexContent><xs:extension base='gap:gameObjectType'>
    <xs:attribute name='game' type='xs:string' default=''/></xs:extension></xs:complexContent></xs:complexType>
</xs:schema>";

        /// <summary>
        /// One folder per run, named with a fresh GUID, holding the schemas, the bank, the links
        /// file and level.gap; every call of ReadScene overwrites the same level file in it.
        /// </summary>
        private static string s_folder;

        /// <summary>
        /// Runs before any test, because the registries and persister it sets up are static and
        /// ReadScene needs them to parse gap and scene elements.
        /// </summary>
        [OneTimeSetUp]
        public void LoadSchemas()
        {
            s_folder = Path.Combine(Path.GetTempPath(), "SceneValidationTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(s_folder);
            // gap.xsd is shipped in a schemas folder next to the test assembly; only the scene
            // schema is written from the constant above.
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "schemas", "gap.xsd"), Path.Combine(s_folder, "gap.xsd"));
            File.WriteAllText(Path.Combine(s_folder, "scene.xsd"), SceneXsd);
            // The resolver must point at the folder before Load, so that loading a schema by bare
            // file name, and its import of the gap namespace, can find files there.
            DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(s_folder);
            DomSchemaRegistry.Load("gap.xsd");
            // The scene schema loads after gap.xsd because each of its types extends
            // gap:gameObjectType.
            DomSchemaRegistry.Load("scene.xsd");
            DomPersister.RegisterPersister(new DomXmlPersister("gap"));
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.ObjectRef>();
            DomInterfaceRegistry.RegisterInterface<SceneInterfaces.Asset>();
            // The bank declares a single sound named door.
            File.WriteAllText(Path.Combine(s_folder, "sfx.bank"), "<bank><sounds><sound><name>door</name></sound></sounds></bank>");
            // Writes four SCREEN entries, s1 to s4, all of TYPE VIDEO, to match the four video
            // screens the first test places.
            File.WriteAllText(Path.Combine(s_folder, "links.xml"),
                "<LINKS>" + string.Concat(Enumerable.Range(1, 4).Select(i => "<SCREEN ID='s" + i + "'><TYPE>VIDEO</TYPE></SCREEN>")) + "</LINKS>");
        }

        /// <summary>
        /// Wraps the given gameObject elements in a game with one object folder and an asset
        /// folder; the assets are named sfx and links, and s:file elements reference them as #sfx
        /// and #links.
        /// </summary>
        private static DomCollection ReadScene(string objects)
        {
            string path = Path.Combine(s_folder, "level.gap");
            File.WriteAllText(path, "<gap:game xmlns:gap='gap' xmlns:s='" + Ns + "' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' name='level'>" +
                "<gap:gameObjectFolder name='objects'>" + objects + "</gap:gameObjectFolder>" +
                "<gap:assetFolder name='assets'><gap:asset name='sfx' source='" + new Uri(Path.Combine(s_folder, "sfx.bnk")) + "'/>" +
                "<gap:asset name='links' source='" + new Uri(Path.Combine(s_folder, "links.xml")) + "'/></gap:assetFolder></gap:game>");
            // The collection is added to the repository it was read from before it is returned, so
            // it lives in a repository when the validator gets it.
            var repository = new DomRepository();
            DomCollection collection = repository.ReadCollection(new Uri(path));
            repository.Add(collection);
            return collection;
        }

        [Test]
        public void SoundsMissingFromTheBanksAndTooManyVideoScreensAreReported()
        {
            // A bank object pointing at sfx, a point sound using door, an ambient sound using
            // rain, a links object pointing at the links file, four video screens v1 to v4 with
            // screenIds s1 to s4, and an arcade game whose game is pong.
            DomCollection scene = ReadScene(
                "<gap:gameObject xsi:type='s:soundBankType' name='bank'><s:file ref='#sfx'/></gap:gameObject>" +
                "<gap:gameObject xsi:type='s:pointSoundType' name='p' sound='door'/>" +
                "<gap:gameObject xsi:type='s:ambientSoundType' name='a' ambient_sound='rain'/>" +
                "<gap:gameObject xsi:type='s:screenLinksFileType' name='l'><s:file ref='#links'/></gap:gameObject>" +
                string.Concat(Enumerable.Range(1, 4).Select(i => "<gap:gameObject xsi:type='s:videoScreenType' name='v" + i + "' screenId='s" + i + "'/>")) +
                "<gap:gameObject xsi:type='s:arcadeGameType' name='arcade' game='pong'/>");

            SceneValidatorResult result = new SceneValidator(scene, new SceneValidatorOptions()).Validate();

            Assert.IsFalse(result.Success);
            // Exactly three messages are expected, in this order: rain is not found in a
            // referenced bank, four video-linked screens exceed the maximum of 3, and the arcade
            // game's ID pong is rejected. No message is expected for door.
            CollectionAssert.AreEqual(new[]
            {
                "Sound rain is referenced in an object but it isn't in a referenced SoundBank",
                "More than the maximum of 3 screens linked to videos in the scene. Some screens may fail to load due to bandwidth/memory limits.",
                "ID of Arcade Game \"arcade\" is not a valid format.",
            }, result.Results.Select(r => r.Message).ToArray());
        }

        [Test]
        public void ACollectionThatIsNoGameHasNothingToValidate()
        {
            // The root is a gameObjectFolder rather than a game, so the validator is expected to
            // succeed with no results at all.
            var other = new DomCollection(new Uri(Path.Combine(s_folder, "f.gap")), new XmlQualifiedName("gameObjectFolder", "gap"));
            SceneValidatorResult result = new SceneValidator(other, new SceneValidatorOptions()).Validate();
            Assert.IsTrue(result.Success);
            Assert.IsEmpty(result.Results);
        }
    }
}
