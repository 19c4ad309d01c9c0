/*
 * Loads achievement packs from JSON, lets callers edit them, saves them back and prints them as
 * indented text. AchievementManager reads a file or a string through a file provider and a JSON
 * provider. The result is a tree: an AchievementPack holds Achievements, and each Achievement
 * holds Stages. Saving serializes that tree back to a file. The providers live in static fields
 * that every constructor resets to the file-system, Json.NET and console defaults, so the internal
 * setters must be used after construction. Describe walks the same tree through IDescribe, each
 * level writing CRLF-terminated lines and handing indent + 1 to its children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

using Home.Core.Formatting;
using Home.Scripting.Attributes;
using Newtonsoft.Json;

namespace HdkApi.AchievementEditor
{
    /// <summary>
    /// Entry point for scripts. Its state is only the three static provider fields, so every
    /// instance shares the same providers.
    /// </summary>
    [HdkAccess(HdkAccessType.All)]
    [HDKLibrary("AchievementEditor")]
    [HdkClassDoc("AchievementManager", "")]
    [HdkSeeAlso(typeof(AchievementPack), typeof(Achievement), typeof(Stage))]
    [HdkExample("achievementmanager_example.py")]
    [HdkTest("Tests/achievementmanager_tests.py")]
    [HdkAuthor("dev@studio.example")]
    [HdkVersion("1.65")]
    public class AchievementManager
    {
        /// <summary>
        /// Each new manager reinstalls the default providers. Replacements assigned earlier through
        /// any instance are lost once another manager is constructed.
        /// </summary>
        [HdkAuthor("dev@studio.example")]
        [HdkVersion("1.65")]
        [HdkAccess(HdkAccessType.All)]
        public AchievementManager()
        {
            LoadDepenencies();
        }

        /// <summary>
        /// Writes static fields, so the defaults apply to every instance, not just the one being
        /// built.
        /// </summary>
        private static void LoadDepenencies()
        {
            m_jsonProvider = new JSONProvider();
            m_fileProvider = new FileProvider();
            m_logProvider = new ConsoleLogProvider();
        }

        /// <summary>
        /// Write-only and internal, so code outside the assembly cannot replace the JSON provider.
        /// Because the backing field is static, setting it on one instance changes it for all
        /// instances.
        /// </summary>
        internal IJSONProvider SetJSONProvider
        {
            set { m_jsonProvider = value; }
        }

        /// <summary>
        /// Replaces the shared file provider for every instance until the next constructor call
        /// resets it.
        /// </summary>
        internal IFileProvider SetFileProvider
        {
            set { m_fileProvider = value; }
        }

        /// <summary>
        /// Replaces the shared log provider for every instance until the next constructor call
        /// resets it.
        /// </summary>
        internal ILogProvider SetLogProvider
        {
            set { m_logProvider = value; }
        }

        /// <summary>
        /// Nothing here catches exceptions, so a missing file or malformed JSON reaches the caller
        /// as an exception rather than a null result.
        /// </summary>
        [HdkMethodDoc("Load", "Load an AchievementPack from a specified location")]
        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        [HdkAuthor("dev@studio.example")]
        public AchievementPack LoadFile([HdkParameterDoc("path", "Location of AchievementPack *.json file")] string path)
        {
            string data = m_fileProvider.ReadFileToEnd(path);
            // With the default JSON provider, a file containing only the literal null gives a null
            // pack rather than an exception.
            return m_jsonProvider.Deserialize<AchievementPack>(data);
        }

        /// <summary>
        /// Same as LoadFile but skips the file read. A null or malformed string propagates as an
        /// exception from the JSON provider.
        /// </summary>
        [HdkMethodDoc("LoadString", "Load an AchievementPack from a string")]
        [HdkAuthor("dev@studio.example")]
        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        public AchievementPack LoadString([HdkParameterDoc("datastring", "string representing json data")] string datastring)
        {
            return m_jsonProvider.Deserialize<AchievementPack>(datastring);
        }

        /// <summary>
        /// Reports failure through the return value instead of throwing. Callers must check the
        /// bool, because the exception detail is discarded.
        /// </summary>
        [HdkMethodDoc("Save", "Saves the AchievementPack to a specified location")]
        [HdkAuthor("dev@studio.example")]
        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        public bool Save([HdkParameterDoc("pack", "The AchievementPack to save")] AchievementPack pack,
            [HdkParameterDoc("location", "The filename and location at which to save the AchievementPackk")] string location)
        {
            try
            {
                // Serialization runs before the file is opened, so a serialization failure leaves
                // any existing file at that location untouched.
                string data = m_jsonProvider.Serialize(pack);
                // The default provider creates or overwrites the target file. A write that fails
                // partway can leave a partly written file even though false is returned.
                m_fileProvider.SaveStringToFile(data, location);
                return true;
            }
            catch (Exception)
            {
                // Catches every exception type, including a null pack or a bad path, and maps it
                // to false.
                return false;
            }
        }

        /// <summary>
        /// Starts the recursive description at indent 0. A null pack throws, because pack.Describe
        /// is called directly.
        /// </summary>
        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        [HdkMethodDoc("Describe", "Describes the AchievementPack")]
        [HdkAuthor("dev@studio.example")]
        public string Describe([HdkParameterDoc("pack", "The AchievementPack to describe")] AchievementPack pack)
        {
            StringBuilder ab = new StringBuilder();
            pack.Describe(ab, 0);
            return ab.ToString();
        }
        private static IJSONProvider m_jsonProvider;
        private static IFileProvider m_fileProvider;
        private static ILogProvider m_logProvider;
    }

    /// <summary>
    /// Shared by pack, achievement and stage. Each implementation appends its own lines and passes
    /// indent + 1 to its children, so nesting depth matches the data tree.
    /// </summary>
    public interface IDescribe
    {
        void Describe(StringBuilder builder, int indent);
    }

    /// <summary>
    /// Seam for swapping serialization in tests or other hosts. The manager uses only this
    /// interface, never Json.NET directly.
    /// </summary>
    public interface IJSONProvider
    {
        T Deserialize<T>(string json);
        string Serialize<T>(T obj);
    }

    public interface ILogProvider
    {
        void Log(string message);
    }

    /// <summary>
    /// Lets the manager's file I/O be replaced, for example with an in-memory implementation.
    /// </summary>
    public interface IFileProvider
    {
        string ReadFileToEnd(string path);
        void SaveStringToFile(string data, string path);
    }

    public class FileProvider : IFileProvider
    {
        /// <summary>
        /// Reads the whole file as a string. The using block closes the reader even if reading
        /// throws; a missing file throws from the StreamReader constructor.
        /// </summary>
        public string ReadFileToEnd(string path)
        {
            var data = string.Empty;
            using( StreamReader reader = new StreamReader(path) )
            {
                data = reader.ReadToEnd();
                reader.Close();
            }
            return data;
        }

        public void SaveStringToFile(string data, string path)
        {
            // This StreamWriter constructor creates the file, or truncates an existing one, and
            // writes UTF-8 text.
            using (StreamWriter writer = new StreamWriter(path))
            {
                writer.Write(data);
                writer.Close();
            }
        }
    }

    /// <summary>
    /// Default log provider; each message is written as one console line.
    /// </summary>
    public class ConsoleLogProvider : ILogProvider
    {
        public void Log(string message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// Thin wrapper over Json.NET with default settings. Because the model classes carry
    /// DataContract, only their DataMember properties are serialized, under the names given there.
    /// </summary>
    public class JSONProvider : IJSONProvider
    {
        /// <summary>
        /// Throws on malformed JSON. With default settings, properties that are missing from the
        /// JSON keep the values set by the model constructors.
        /// </summary>
        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// The output is compact JSON without indentation. T only fixes the parameter type; the
        /// object's runtime type still drives serialization.
        /// </summary>
        public string Serialize<T>(T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }

    /// <summary>
    /// Root of the serialized tree. JSON keys are packid, title, achievements and metadata, taken
    /// from the DataMember names rather than the property names.
    /// </summary>
    [Serializable]
    [HdkAccess(HdkAccessType.All)]
    [HDKLibrary("AchievementEditor")]
    [DataContract]
    [HdkClassDoc("AchievementPack", "")]
    [HdkSeeAlso(typeof(AchievementManager), typeof(Achievement), typeof(Stage))]
    [HdkExample("achievementpack_example.py")]
    [HdkTest("Tests/achievementpack_tests.py")]
    [HdkAuthor("dev@studio.example")]
    [HdkVersion("1.65")]
    public class AchievementPack : IDescribe
    {
        /// <summary>
        /// Starts every collection empty, so a new pack can be filled and described without null
        /// checks. With default Json.NET settings, deserialization fills these existing instances.
        /// </summary>
        [HdkAuthor("dev@studio.example")]
        [HdkVersion("1.65")]
        [HdkAccess(HdkAccessType.All)]
        public AchievementPack()
        {
            m_title = new Dictionary<string, string>();
            m_achievements = new List<Achievement>();
            m_metadata = new Dictionary<string, string>();
        }

        /// <summary>
        /// Pack identifier. It stays null until set or loaded, and Describe then prints an empty
        /// value.
        /// </summary>
        [HdkVersion("1.65")]
        [HdkAccess(HdkAccessType.All)]
        [HdkPropertyDoc("PackId", "The AchievementPack Id")]
        [DataMember(Name = "packid")]
        public string PackId
        {
            get { return m_packId; }
            set { m_packId = value; }
        }

        /// <summary>
        /// The setter accepts null, for example from an explicit JSON null, which is why Describe
        /// checks each collection before looping.
        /// </summary>
        [HdkVersion("1.65")]
        [HdkAccess(HdkAccessType.All)]
        [HdkPropertyDoc("Title", "The Title(s) of the AchievementPack")]
        [DataMember(Name = "title")]
        public Dictionary<string, string> Title
        {
            get { return m_title; }
            set { m_title = value; }
        }

        [HdkVersion("1.65")]
        [HdkAccess(HdkAccessType.All)]
        [HdkPropertyDoc("Achievement", "The Achievements within the AchievementPack")]
        [DataMember(Name = "achievements")]
        public List<Achievement> Achievements
        {
            get { return m_achievements; }
            set { m_achievements = value; }
        }

        [HdkVersion("1.65")]
        [HdkAccess(HdkAccessType.All)]
        [HdkPropertyDoc("MetaData", "MetaData Key/Value Pairs")]
        [DataMember(Name = "metadata")]
        public Dictionary<string, string> MetaData
        {
            get { return m_metadata; }
            set { m_metadata = value; }
        }

        /// <summary>
        /// Output order is PackId, Titles, MetaData, then Achievements, each header at the current
        /// indent and its entries one level deeper. For example, at indent 0 a pack with PackId p1
        /// and title en=Gold gives PackId: p1, Titles:, then an indented line en Gold.
        /// </summary>
        public void Describe(StringBuilder builder, int indent)
        {
            builder.Append(string.Format("{0}PackId: {1}\r\n", TextFormatting.CreateIndent(indent), m_packId));

            builder.Append(string.Format("{0}Titles:\r\n", TextFormatting.CreateIndent(indent)));
            // A null collection still prints its header, just with no entries beneath it.
            if( m_title != null )
            {
                foreach (KeyValuePair<string, string> kvp in m_title)
                {
                    // Key and value are joined by a single space, so a key that contains a space
                    // cannot be told apart from its value in the text.
                    builder.Append(string.Format("{0}{1} {2}\r\n", TextFormatting.CreateIndent(indent + 1), kvp.Key, kvp.Value));
                }
            }
            builder.Append(string.Format("{0}MetaData:\r\n", TextFormatting.CreateIndent(indent)));

            if( m_metadata != null )
            {
                foreach (KeyValuePair<string, string> kvp in m_metadata)
                {
                    builder.Append(string.Format("{0}{1} {2}\r\n", TextFormatting.CreateIndent(indent + 1), kvp.Key, kvp.Value));
                }
            }
            builder.Append(string.Format("{0}Achievements:\r\n", TextFormatting.CreateIndent(indent)));

            if( m_achievements != null )
            {
                foreach (Achievement a in m_achievements)
                {
                    // Each achievement writes its own block one level deeper, so achievement
                    // fields line up under the Achievements header.
                    a.Describe(builder, indent + 1);
                }
            }
        }

        /// <summary>
        /// Backing fields are not DataMembers. Only the properties above are serialized.
        /// </summary>
        private List<Achievement> m_achievements;
        private string m_packId;
        private Dictionary<string, string> m_metadata;
        private Dictionary<string, string> m_title;
    }

    /// <summary>
    /// One achievement inside a pack. JSON keys are aid, visibility, achievementType, reward,
    /// score, stages, icon, title and description.
    /// </summary>
    [Serializable]
    [HdkAccess(HdkAccessType.All)]
    [HDKLibrary("AchievementEditor")]
    [DataContract]
    [HdkClassDoc("Achievement", "")]
    [HdkSeeAlso(typeof(AchievementManager), typeof(AchievementPack), typeof(Stage))]
    [HdkExample("achievement_example.py")]
    [HdkTest("Tests/achievement_tests.py")]
    [HdkAuthor("dev@studio.example")]
    [HdkVersion("1.65")]
    public class Achievement : IDescribe
    {
        /// <summary>
        /// Creates the stages, title and description collections empty. Visibility defaults to
        /// normal, the enum's zero value.
        /// </summary>
        [HdkAuthor("dev@studio.example")]
        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        public Achievement()
        {
            m_stages = new List<Stage>();
            m_title = new Dictionary<string, string>();
            m_description = new Dictionary<string, string>();
        }

        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        [HdkPropertyDoc("AchievementId", "The Id of the Achievement")]
        [DataMember(Name = "aid")]
        public string AchievementId
        {
            get { return m_aid; }
            set { m_aid = value; }
        }

        /// <summary>
        /// StringEnumConverter writes the member name, for example "secret", instead of its number.
        /// It also reads names back when loading.
        /// </summary>
        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        [HdkPropertyDoc("Visibility", "The visibility state of the Achievement")]
        [DataMember(Name = "visibility")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public AchievementVisibility Visibility
        {
            get { return m_visibility; }
            set { m_visibility = value; }
        }

        /// <summary>
        /// Stored and serialized as a plain int, so a value such as 2 is written as 2. Describe
        /// prints the number too.
        /// </summary>
        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        [HdkPropertyDoc("AchievementType", "The Achievement Type")]
        [DataMember(Name = "achievementType")]
        public int AchievementType
        {
            get { return m_achievementType; }
            set { m_achievementType = value; }
        }

        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        [HdkPropertyDoc("Reward", "The reqard object id")]
        [DataMember(Name = "reward")]
        public string Reward
        {
            get { return m_reward; }
            set { m_reward = value; }
        }

        /// <summary>
        /// Kept as a string, so the JSON holds a string value such as "10" rather than a number.
        /// </summary>
        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        [HdkPropertyDoc("Score", "The Score")]
        [DataMember(Name = "score")]
        public string Score
        {
            get { return m_score; }
            set { m_score = value; }
        }

        /// <summary>
        /// The stages in list order. Describe prints them in this order, nested one level below the
        /// Stages header.
        /// </summary>
        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        [HdkPropertyDoc("Stages", "The stages within the Achievement")]
        [DataMember(Name = "stages")]
        public List<Stage> Stages
        {
            get { return m_stages; }
            set { m_stages = value; }
        }

        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        [HdkPropertyDoc("Icon", "The Icon for the Achievement")]
        [DataMember(Name = "icon")]
        public string Icon
        {
            get { return m_icon; }
            set { m_icon = value; }
        }

        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        [HdkPropertyDoc("Title", "The Title(s) of the Achievement")]
        [DataMember(Name = "title")]
        public Dictionary<string, string> Title
        {
            get { return m_title; }
            set { m_title = value; }
        }

        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        [HdkPropertyDoc("Description", "The Description(s) of the Achievement")]
        [DataMember(Name = "description")]
        public Dictionary<string, string> Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        /// <summary>
        /// Scalar fields come first, then the nested stages. Icon is printed after the stage
        /// blocks, so it appears below all stage lines at the achievement's own indent.
        /// </summary>
        public void Describe(StringBuilder builder, int indent)
        {
            builder.Append(string.Format("{0}AchievementId: {1}\r\n", TextFormatting.CreateIndent(indent), m_aid));
            // Formatting an enum with string.Format prints its member name, for example secret.
            builder.Append(string.Format("{0}Visibility: {1}\r\n", TextFormatting.CreateIndent(indent), m_visibility));
            builder.Append(string.Format("{0}AchievementType: {1}\r\n", TextFormatting.CreateIndent(indent), m_achievementType));
            builder.Append(string.Format("{0}Reward: {1}\r\n", TextFormatting.CreateIndent(indent), m_reward));
            builder.Append(string.Format("{0}Score: {1}\r\n", TextFormatting.CreateIndent(indent), m_score));
            builder.Append(string.Format("{0}Stages:\r\n", TextFormatting.CreateIndent(indent)));

            // A null stage list prints only the header. A null element inside the list would throw
            // when its Describe is called.
            if (m_stages != null)
            {
                foreach (var s in m_stages)
                {
                    s.Describe(builder, indent + 1);
                }
            }

            // Icon, Title and Description return to the achievement's indent after the deeper
            // stage lines.
            builder.Append(string.Format("{0}Icon: {1}\r\n", TextFormatting.CreateIndent(indent), m_icon));
            builder.Append(string.Format("{0}Title:\r\n", TextFormatting.CreateIndent(indent)));

            if( m_title != null )
            {
                foreach (KeyValuePair<string, string> kvp in m_title)
                {
                    builder.Append(string.Format("{0}{1} {2}\r\n", TextFormatting.CreateIndent(indent + 1), kvp.Key, kvp.Value));
                }
            }
            builder.Append(string.Format("{0}Description:\r\n", TextFormatting.CreateIndent(indent)));

            if (m_description != null)
            {
                foreach (KeyValuePair<string, string> kvp in m_description)
                {
                    builder.Append(string.Format("{0}{1} {2}\r\n", TextFormatting.CreateIndent(indent + 1), kvp.Key, kvp.Value));
                }
            }
        }

        /// <summary>
        /// Backing storage only. Serialization goes through the DataMember properties above.
        /// </summary>
        private List<Stage> m_stages;
        private string m_aid;
        private Dictionary<string, string> m_title;
        private Dictionary<string, string> m_description;
        private string m_icon;
        private AchievementVisibility m_visibility;
        private string m_reward;
        private string m_score;
        private int m_achievementType;
    }

    /// <summary>
    /// One step of an achievement: a count plus localized descriptions. Serialized under the keys
    /// description and count.
    /// </summary>
    [Serializable]
    [HdkAccess(HdkAccessType.All)]
    [HDKLibrary("AchievementEditor")]
    [DataContract]
    [HdkClassDoc("Stage", "")]
    [HdkSeeAlso(typeof(AchievementManager), typeof(AchievementPack), typeof(Achievement))]
    [HdkExample("stage_example.py")]
    [HdkTest("Tests/stage_tests.py")]
    [HdkAuthor("dev@studio.example")]
    [HdkVersion("1.65")]
    public class Stage : IDescribe
    {
        /// <summary>
        /// Count starts at 0 and the description map starts empty.
        /// </summary>
        [HdkAuthor("dev@studio.example")]
        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        public Stage()
        {
            m_description = new Dictionary<string, string>();
        }

        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        [HdkPropertyDoc("Description", "The Description(s) of the Stage")]
        [DataMember(Name = "description")]
        public Dictionary<string, string> Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        /// <summary>
        /// Plain integer with no range check here. It is 0 until set or loaded.
        /// </summary>
        [HdkAccess(HdkAccessType.All)]
        [HdkVersion("1.65")]
        [HdkPropertyDoc("Count", "The count")]
        [DataMember(Name = "count")]
        public int Count
        {
            get { return m_count; }
            set { m_count = value; }
        }

        /// <summary>
        /// Prints Count, then a Descriptions header with each key-value pair one level deeper. For
        /// example, at indent 2 it prints Count: 3 at indent 2 and en Collect three at indent 3.
        /// </summary>
        public void Describe(StringBuilder builder, int indent)
        {
            builder.Append(string.Format("{0}Count: {1}\r\n", TextFormatting.CreateIndent(indent), m_count));
            builder.Append(string.Format("{0}Descriptions:\r\n", TextFormatting.CreateIndent(indent)));

            if( m_description != null )
            {
                foreach (KeyValuePair<string, string> kvp in m_description)
                {
                    builder.Append(string.Format("{0}{1} {2}\r\n", TextFormatting.CreateIndent(indent + 1), kvp.Key, kvp.Value));
                }
            }
        }

        /// <summary>
        /// Backing fields; the DataMember properties carry the serialized names.
        /// </summary>
        private int m_count;
        private Dictionary<string, string> m_description;
    }

    /// <summary>
    /// No member here has the value 0, so default(AchievementType) is 0, a value with no name.
    /// Achievement.AchievementType holds an int, not this enum.
    /// </summary>
    [HdkAccess(HdkAccessType.All)]
    [HdkEnumDoc("AchievementType", "The Type of Achievement")]
    [HdkVersion("1.65")]
    [HdkAuthor("dev@studio.example")]
    public enum AchievementType
    {
        /// <summary>
        /// Values start at 1 and are numbered explicitly, so their numbers stay the same if members
        /// are reordered.
        /// </summary>
        [HdkFieldDoc("NORMAL_ACHIEVEMENT", "normal achievement")]
        NORMAL_ACHIEVEMENT = 1,
        [HdkFieldDoc("NORMAL_ACHIEVEMENT_ORDERED", "normal achievement where there are multiple steps to be completed, and each step must be completed in order")]
        NORMAL_ACHIEVEMENT_ORDERED = 2,
        [HdkFieldDoc("SEQUENCE_ACHIEVEMENT", "sequence achievement - chain normal achievements")]
        SEQUENCE_ACHIEVEMENT = 3,
        [HdkFieldDoc("META_ACHIEVEMENT", "meta achievement - normal achievements in any order to achieve a 'meta' achievement.")]
        META_ACHIEVEMENT = 4,
    }

    /// <summary>
    /// Members take the implicit values 0 to 3, so normal is the default for a new Achievement.
    /// </summary>
    [HdkAccess(HdkAccessType.All)]
    [HdkAuthor("dev@studio.example")]
    [HdkVersion("1.65")]
    public enum AchievementVisibility
    {
        /// <summary>
        /// With StringEnumConverter these lowercase names appear verbatim in the JSON file.
        /// </summary>
        normal,
        secret,
        hidden,
        dependency
    }
}
