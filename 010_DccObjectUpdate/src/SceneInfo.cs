/*
 * Gathers what the update needs from one scene: gender, character component, scene name, seat
 * strings, optional arcade-screen points and materials. Built from an alias dictionary it reads
 * all of these; built from an object it reads only the materials, leaving scene name and seats
 * null.
 */
using System;
using System.Collections.Generic;
using Home.Object;

namespace DccObjectUpdate
{
    public class SceneInfo
    {
        private List<Material> _materials = new List<Material>();
        private string _gender;
        private string _characterComponent;
        private string _sceneName;
        private List<string> _seats;
        private Dictionary<string, string> _arcadeScreenPoints = new Dictionary<string,string>();

        public Dictionary<string, string> ArcadeScreenPoints { get { return _arcadeScreenPoints; } set { _arcadeScreenPoints = value; } }
        public string Gender { get { return _gender; } set { _gender = value; } }
        public string CharacterComponent { get { return _characterComponent; } set { _characterComponent = value; } }
        public string SceneName { get { return _sceneName; } set { _sceneName = value; } }
        public List<Material> Materials { get { return _materials; } set { _materials = value; } }
        public List<string> Seats { get { return _seats; } set { _seats = value; } }

        /// <summary>
        /// GENDER, CHAR_COMP_ID, SCENE_NAME, SEAT|NUM and MAT|NUM must all be present, and both
        /// counts must be numeric, or construction throws.
        /// </summary>
        public SceneInfo(Dictionary<string, string> dictionary)
        {
            _gender = dictionary["GENDER"];
            _characterComponent = dictionary["CHAR_COMP_ID"];
            _sceneName = dictionary["SCENE_NAME"];
            _seats = GetSeats(dictionary);
            GetArcadeScreenPoints(dictionary);

            // Materials are read for indices 0 to MAT|NUM - 1; e.g. a count of 2 reads the MAT|0|
            // and MAT|1| keys, and each index's TYPE, SG and MAT keys must exist.
            int numMaterials = Convert.ToInt32(dictionary["MAT|NUM"]);

            for (int i = 0; i < numMaterials; i++)
            {
                _materials.Add(new Material(dictionary, i));
            }
        }

        /// <summary>
        /// Copies only the BR, BL and TL corners, each only when present, under the same keys.
        /// </summary>
        private void GetArcadeScreenPoints(Dictionary<string, string> dictionary)
        {
            // get br
            if (dictionary.ContainsKey("ARCADESCREEN|BR"))
            {
                _arcadeScreenPoints.Add("ARCADESCREEN|BR", dictionary["ARCADESCREEN|BR"]);
            }

            // get bl
            if (dictionary.ContainsKey("ARCADESCREEN|BL"))
            {
                _arcadeScreenPoints.Add("ARCADESCREEN|BL", dictionary["ARCADESCREEN|BL"]);
            }

            // get tl
            if (dictionary.ContainsKey("ARCADESCREEN|TL"))
            {
                _arcadeScreenPoints.Add("ARCADESCREEN|TL", dictionary["ARCADESCREEN|TL"]);
            }
        }

        /// <summary>
        /// Materials come from the object's first-model material list; the arcade points stay
        /// empty.
        /// </summary>
        public SceneInfo(IObjectDef obj)
        {
            _gender = "";
            _characterComponent = "";
            ObjectList matList = ObjNavHelper.GetMaterialsObjectList(obj);

            foreach (ObjectBag matBag in matList)
            {
                _materials.Add(new Material(matBag, obj));
            }
        }

        /// <summary>
        /// Reads SEAT|0 through SEAT|n-1, where n is SEAT|NUM; each of those entries must exist.
        /// </summary>
        private List<string> GetSeats(Dictionary<string, string> dictionary)
        {
            int numSeats = Convert.ToInt32(dictionary["SEAT|NUM"]);
            List<string> seats = new List<string>();
            for (int i = 0; i < numSeats; i++)
            {
                seats.Add(dictionary["SEAT|" + i]);
            }
            return seats;
        }
    }
}
