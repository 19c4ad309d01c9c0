using System;
namespace SceneEditor
{
    /// <summary>
    /// A small class that decorates launch options for the native client
    /// </summary>
    public class TargetLaunchOptions
    {
        /// <summary>
        /// Plain holder with no validation: every field keeps whatever was last assigned, and
        /// nothing here checks that the values agree with each other.
        /// </summary>
        private string m_name;
        private string m_path;
        private string m_type;
        private string m_sceneId;
        /// <summary>
        /// Reference fields start null, bools false and the capacity 0 until a caller sets them.
        /// </summary>
        private bool m_online;
        /// <summary>
        /// Any int is accepted here, including zero or a negative value; range checks, if any,
        /// belong to whoever builds the launch.
        /// </summary>
        private int m_capacity;
        private bool m_enableLuaDebugging;
        private string m_kit;
        /// <summary>
        /// Profile is a separate flag from ProfileId, so a profile id can be set while profiling is
        /// off, and the reverse.
        /// </summary>
        private bool m_profile;
        private string m_profileId;
        private bool m_memoryPanel;
        private bool m_networkPanel;
        /// <summary>
        /// Identifies an object by id inside the scene named by SceneID, so the two should be set
        /// together.
        /// </summary>
        private string m_accessObjectUuid;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        public string Path
        {
            get
            {
                return m_path;
            }
            set
            {
                m_path = value;
            }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public string Type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }

        /// <summary>
        /// Gets or sets the Scene ID.
        /// </summary>
        public string SceneID
        {
            get
            {
                return m_sceneId;
            }
            set
            {
                m_sceneId = value;
            }
        }

        /// <summary>
        /// Gets or sets the online (true/false).
        /// </summary>
        public bool Online
        {
            get
            {
                return m_online;
            }
            set
            {
                m_online = value;
            }
        }

        /// <summary>
        /// Gets or sets enable lua debugging (true/false).
        /// </summary>
        public bool EnableLuaDebugging
        {
            get
            {
                return m_enableLuaDebugging;
            }
            set
            {
                m_enableLuaDebugging = value;
            }
        }

        /// <summary>
        /// Gets or sets the capacity.
        /// </summary>
        public int Capacity
        {
            // No lower or upper bound is enforced on set.
            get
            {
                return m_capacity;
            }
            set
            {
                m_capacity = value;
            }
        }

        /// <summary>
        /// Gets or sets the Kit.
        /// </summary>
        public string Kit
        {
            get
            {
                return m_kit;
            }
            set
            {
                m_kit = value;
            }
        }
        
        /// <summary>
        /// Gets or sets profile (true/false).
        /// </summary>
        public bool Profile
        {
            get
            {
                return m_profile;
            }
            set
            {
                m_profile = value;
            }
        }

        /// <summary>
        /// Gets or sets profile.
        /// </summary>
        public string ProfileId
        {
            get
            {
                return m_profileId;
            }
            set
            {
                m_profileId = value;
            }
        }

        /// <summary>
        /// Gets or sets memoryPanel (true/false).
        /// </summary>
        public bool MemoryPanel
        {
            get
            {
                return m_memoryPanel;
            }
            set
            {
                m_memoryPanel = value;
            }
        }
        
        /// <summary>
        /// Gets or sets networkPanel (true/false).
        /// </summary>
        public bool NetworkPanel
        {
            get
            {
                return m_networkPanel;
            }
            set
            {
                m_networkPanel = value;
            }
        }

        /// <summary>
        /// Gets or sets the id of the access object within the current scene that represents the user.
        /// </summary>
        public string AccessObjectUuid
        {
            get
            {
                return m_accessObjectUuid;
            }
            set
            {
                m_accessObjectUuid = value;
            }
        }
    }
}
