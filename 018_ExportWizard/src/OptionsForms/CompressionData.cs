/*
 * Holds per-joint compression settings and the shared settings of a compression group.
 * JointCompInfo is a plain record whose setters only store values. CompressionData raises
 * OnDataChanged from its Enable, GroupNumber, CompressionValue and IncludeDescendants setters, and
 * only when the new value differs from the stored one. Its Joints list is replaced by reference
 * without any notification.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ExportWizard;
using Home.Editors;
using Home.Core;


namespace ExportWizard.OptionsForms
{
    /// <summary>
    /// Per-joint record with no validation; a new instance starts disabled, unset and unnamed, with
    /// compression 0 and GroupNumber int.MaxValue.
    /// </summary>
    public class JointCompInfo
    {
        public bool Enable
        {
            get
            {
                return m_enable;
            }
            set
            {
                m_enable = value;
            }

        }

        public bool Set
        {
            get
            {
                return m_set;
            }
            set
            {
                m_set = value;
            }

        }

        public String Name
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

        public int GroupNumber
        {
            get
            {
                return m_groupNumber;
            }
            set
            {
                m_groupNumber = value;
            }

        }

        public bool IncludeDescendants
        {
            get
            {
                return m_includeDescendants;
            }
            set
            {
                m_includeDescendants = value;
            }

        }

        public int CompressionValue
        {
            get
            {
                return m_compressionValue;
            }
            set
            {
                m_compressionValue = value;
            }
        }

        private String m_name = "";
        /// <summary>
        /// Default group is int.MaxValue, so an enabled joint that keeps it is shown by JointInfo
        /// with the priority text "2147483647".
        /// </summary>
        private int m_groupNumber = int.MaxValue;
        private bool m_enable = false;
        private bool m_set = false;
        private int m_compressionValue = 0;
        private bool m_includeDescendants = false;
    }


    /// <summary>
    /// Observable group settings: each change-checking setter stores the new value before calling
    /// FireOnDataChanged, so handlers read the updated state.
    /// </summary>
    public class CompressionData
    {
        public delegate void DataChanged();

        public event DataChanged OnDataChanged;

        public bool Enable
        {
            get
            {
                return m_enable;
            }
            set
            {
                // The equality check means that assigning the current value raises no event, for
                // example setting Enable to true on a new instance.
                if (m_enable != value)
                {
                    m_enable = value;
                    FireOnDataChanged();
                }
            }

        }

        public int GroupNumber
        {
            get
            {
                return m_groupNumber;
            }
            set
            {
                if (m_groupNumber != value)
                {
                    m_groupNumber = value;
                    FireOnDataChanged();
                }
            }

        }

        public int CompressionValue
        {
            get
            {
                return m_compressionValue;
            }
            set
            {
                if (m_compressionValue != value)
                {
                    m_compressionValue = value;
                    FireOnDataChanged();
                }
            }
        }

        public bool IncludeDescendants
        {
            get
            {
                return m_includeDescendants;                 
            }
            set
            {
                if (m_includeDescendants != value)
                {
                    m_includeDescendants = value;
                    FireOnDataChanged();
                }
            }
        }


        /// <summary>
        /// The getter returns the stored list itself, so callers that add to it change this object
        /// without raising OnDataChanged; it is null until assigned.
        /// </summary>
        public List<string> Joints
        {
            get
            {
                return m_joints;
            }
            set
            {
                m_joints = value;
            }

        }
  
        /// <summary>
        /// Invokes every subscribed handler synchronously; with no subscribers, the null check
        /// skips the call instead of throwing NullReferenceException.
        /// </summary>
        void FireOnDataChanged()
        {
            if (OnDataChanged != null)
            {
                OnDataChanged();
            }
        }

        /// <summary>
        /// Groups start enabled, unlike JointCompInfo, which starts disabled.
        /// </summary>
        private bool m_enable = true;
        private int m_groupNumber;
        private int m_compressionValue;
        private bool m_includeDescendants = false;
        private List<string> m_joints;
    }
}
