/*
 * Tests for ObjectUpdater.DoObjectUpdate that work on objects persisted to disk. Each test builds
 * an object with a component and local resources, writes it, and writes a scene-info XML of Alias
 * key/value pairs. It then runs the update and reloads the object through a cleared ObjectManager
 * cache, so the assertions see what the update saved rather than the instance the test still
 * holds. A "Prop" update is expected to rebuild furniture seats from the SEAT| keys, and a "Char"
 * update to map MAT| materials onto every clothing object using the model. All tests share
 * ObjectManager.Instance and ObjectsFolder.Top.
 */
using System.Collections.Generic;
using System.IO;
using DccObjectUpdate;
using Home.Object;
using NUnit.Framework;

namespace Home.Tests
{
    /// <summary>
    /// An exported scene updates the objects that use its model: the scene info is written as the
    /// exporter writes it (Aliases/Alias key value), the objects are read back from disk.
    /// </summary>
    public class ObjectUpdaterTests
    {
        /// <summary>
        /// keyValues is flattened as key, value, key, value, so its length must be even: each pass
        /// reads keyValues[i] and keyValues[i + 1]. For example, SceneInfo("stool", "SEAT|NUM",
        /// "1") writes ObjectsFolder.Top/stool_info.xml holding four Alias elements (GENDER,
        /// CHAR_COMP_ID, SCENE_NAME, then SEAT|NUM) and returns that path.
        /// </summary>
        private static string SceneInfo(string sceneName, params string[] keyValues)
        {
            string aliases = "";
            for (int i = 0; i < keyValues.Length; i += 2)
                aliases += "<Alias key=\"" + keyValues[i] + "\" value=\"" + keyValues[i + 1] + "\" />";
            string path = Path.Combine(ObjectsFolder.Top, sceneName + "_info.xml");
            // GENDER, an empty CHAR_COMP_ID and SCENE_NAME are written ahead of the caller's pairs
            // in every file, so callers pass only the SEAT| and MAT| keys.
            File.WriteAllText(path, "<SceneInfo><Aliases><Alias key=\"GENDER\" value=\"male\" /><Alias key=\"CHAR_COMP_ID\" value=\"\" />"
                + "<Alias key=\"SCENE_NAME\" value=\"" + sceneName + "\" />" + aliases + "</Aliases></SceneInfo>");
            return path;
        }

        /// <summary>
        /// Clearing the cache first makes GetObject read the object again by its Uuid, instead of
        /// handing back the instance the test built and still holds.
        /// </summary>
        private static IObjectDef Reload(IObjectDef obj)
        {
            ObjectManager.Instance.ClearCache();
            return ObjectManager.Instance.GetObject(obj.Uuid);
        }

        [Test]
        public void PropSceneReplacesTheSeatsOfTheFurnitureUsingItsModel()
        {
            // The chair starts with two seats at angles 0 and 90, and its model resource points at
            // furniture/chairs/stool.mdl, the same folder and name that are passed to the update
            // below.
            IObjectDef chair = ObjectManager.Instance.CreateObject();
            chair.AddComponent(chair.CreateComponent("furniture"));
            ObjectList seats = (ObjectList)chair.GetComponent("furniture").GetData("seats");
            for (int i = 0; i < 2; i++)
                ((ObjectBag)chair.CreateListItem(seats))["angle"] = 90f * i;
            chair.AddLocalResource(new ObjectLocalResource("model", "model", "furniture/chairs/stool.mdl", false));
            chair.Write();

            // SEAT|NUM 1 declares a single seat, whose value "3 0 1.5 180" the assertions below
            // read as x, y, z and then angle; MAT|NUM 0 declares no materials.
            new ObjectUpdater().DoObjectUpdate("Prop", "furniture/chairs", "stool", ".ma",
                SceneInfo("stool", "SEAT|NUM", "1", "SEAT|0", "3 0 1.5 180", "MAT|NUM", "0"));

            // Both original seats are expected to be gone, replaced by the scene's one seat at (3,
            // 0, 1.5) with angle 180.
            seats = (ObjectList)Reload(chair).GetComponent("furniture").GetData("seats");
            Assert.That(seats.Count, Is.EqualTo(1));
            Assert.That(((ObjectBag)seats[0])["position"], Is.EqualTo(new float[] { 3f, 0f, 1.5f }));
            Assert.That(((ObjectBag)seats[0])["angle"], Is.EqualTo(180f));
        }

        [Test]
        public void CharSceneMapsItsMaterialsOntoTheClothing()
        {
            IObjectDef shirt = ObjectManager.Instance.CreateObject();
            shirt.AddComponent(shirt.CreateComponent("clothing"));
            // Each AddObjectBag call appends a new bag to the given list, building the chain
            // clothing models → model → materials → material → maps → map.
            ObjectBag model = shirt.AddObjectBag("model", (ObjectList)shirt.GetComponent("clothing").GetData("models"));
            ObjectBag material = shirt.AddObjectBag("material", (ObjectList)model["materials"]);
            material["shadingGroup"] = "shirtSG";
            material["type"] = "cloth";
            ObjectBag map = shirt.AddObjectBag("map", (ObjectList)material["maps"]);
            map["name"] = "colourMap";
            map["source"] = "old";
            map["format"] = "resource";
            // "old" is the resource that the map's source names; "lod1" is a model under
            // characters/tops named after shirt, the folder and name given to the update.
            shirt.AddLocalResource(new ObjectLocalResource("old", "texture", "tex/shirt_c.dds", true));
            shirt.AddLocalResource(new ObjectLocalResource("lod1", "model", "characters/tops/shirt_lod1.mdl", true));
            shirt.Write();

            // The scene is named male_shirt and declares two materials. MAT|0 has the same shading
            // group and type as the shirt's existing material; MAT|1 (skinSG, skin) has no
            // counterpart on the shirt.
            new ObjectUpdater().DoObjectUpdate("Char", "characters/tops", "shirt", ".ma", SceneInfo("male_shirt",
                "SEAT|NUM", "0", "MAT|NUM", "2",
                "MAT|0|TYPE", "cloth", "MAT|0|SG", "shirtSG", "MAT|0|MAT", "cloth1", "MAT|0|colourMap", "tex/new_c.dds",
                "MAT|1|TYPE", "skin", "MAT|1|SG", "skinSG", "MAT|1|MAT", "skin1", "MAT|1|colourMap", "tex/skin_c.dds"));

            IObjectDef loaded = Reload(shirt);
            ObjectList materials = ObjNavHelper.GetMaterialsObjectList(loaded);
            Assert.That(materials.Count, Is.EqualTo(2));
            // the matched material keeps the object's texture; the scene's new skin material takes the scene's
            Assert.That(ObjNavHelper.GetTextureResourceFile(loaded, "male_shirt.shirtSG.colourMap"), Is.EqualTo("tex/shirt_c.dds"));
            Assert.That(ObjNavHelper.GetTextureResourceFile(loaded, "male_shirt.skinSG.colourMap"), Is.EqualTo("tex/skin_c.dds"));
            // The second material, the one added from the scene, has its first map's source set to
            // MaleSkinBodyColour.
            Assert.That(((ObjectBag)((ObjectList)((ObjectBag)materials[1])["maps"])[0])["source"], Is.EqualTo("MaleSkinBodyColour"));
            // After the update the "old" resource is expected to be gone, while the lod1 model
            // resource remains.
            Assert.That(loaded.GetResource("old"), Is.Null);
            Assert.That(loaded.GetResource("lod1"), Is.Not.Null);
        }

        [Test]
        public void CharSceneUpdatesEveryClothingUsingItsModelThoughEachLacksAMaterialOfTheOther()
        {
            // Two objects use the same vest model, and each holds only one of the scene's two
            // shading groups. The update must reach both, leaving each with two materials.
            var shirts = new List<IObjectDef>();
            foreach (string[] sgType in new[] { new[] { "shirtSG", "cloth" }, new[] { "skinSG", "skin" } })
            {
                IObjectDef shirt = ObjectManager.Instance.CreateObject();
                shirt.AddComponent(shirt.CreateComponent("clothing"));
                ObjectBag model = shirt.AddObjectBag("model", (ObjectList)shirt.GetComponent("clothing").GetData("models"));
                ObjectBag material = shirt.AddObjectBag("material", (ObjectList)model["materials"]);
                material["shadingGroup"] = sgType[0];
                material["type"] = sgType[1];
                shirt.AddLocalResource(new ObjectLocalResource("lod1", "model", "characters/tops/vest_lod1.mdl", true));
                shirt.Write();
                shirts.Add(shirt);
            }

            new ObjectUpdater().DoObjectUpdate("Char", "characters/tops", "vest", ".ma", SceneInfo("male_vest",
                "SEAT|NUM", "0", "MAT|NUM", "2",
                "MAT|0|TYPE", "cloth", "MAT|0|SG", "shirtSG", "MAT|0|MAT", "cloth1", "MAT|0|colourMap", "tex/new_c.dds",
                "MAT|1|TYPE", "skin", "MAT|1|SG", "skinSG", "MAT|1|MAT", "skin1", "MAT|1|colourMap", "tex/skin_c.dds"));

            foreach (IObjectDef shirt in shirts)
                Assert.That(ObjNavHelper.GetMaterialsObjectList(Reload(shirt)).Count, Is.EqualTo(2));
        }
    }
}
