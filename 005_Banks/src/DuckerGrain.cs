/*
 * Holds the settings of a ducking grain and turns them into two forms: a fixed-size binary payload
 * for the runtime and a block of XML elements for the project file. Property setters clamp most
 * values before storing them. WritePayload converts the float level and times to integers with 16
 * fractional bits. The XML writer trims some values for older file versions, while the reader
 * restores fields directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.IO;
using System.Globalization;
using System.Xml;
using Pridaren.Utilities;

namespace Banks
{
    public class DuckerGrain : Grain
    {
        /// <summary>
        /// Kept in 0..31 by the Ducker setter. It is written to the payload as a short, and to XML,
        /// where files older than 1.21 cap it at 3.
        /// </summary>
        int m_ducker;
        int m_triggerGroup;
        /// <summary>
        /// Treated as a bit field. The setter does not clamp it, and files older than 1.18 keep
        /// only its low 15 bits.
        /// </summary>
        UInt32 m_targetGroups;
        float m_attackTime = 0.25f;
        float m_releaseTime = 1.0f;
        float m_level = 0.5f;

        public DuckerGrain()
        {
        }
        [DefaultValue(0)]
        public int Ducker
        {
            get
            {
                return m_ducker;
            }
            set
            {
                // Clamping happens before SetProperty, so an out-of-range assignment such as 40
                // stores 31 rather than being rejected.
                SetProperty<int>("Ducker", ref m_ducker, MathUtil.Clamp(value, 0, 31));
            }
        }
        [DefaultValue(0)]
        public int TriggerGroup
        {
            get
            {
                return m_triggerGroup;
            }
            set
            {
                // Unlike Ducker, there is no range clamp here. Only the XML writer limits it, and
                // only for files older than 1.18.
                SetProperty<int>("TriggerGroup", ref m_triggerGroup, value);
            }
        }
        [DefaultValue(0.25f)]
        public float AttackTime
        {
            get
            {
                return m_attackTime;
            }
            set
            {
                // The 0..100 clamp keeps the fixed-point conversion in WritePayload within int
                // range: 100 * 65536 = 6553600.
                SetProperty<float>("AttackTime", ref m_attackTime, MathUtil.Clamp(value, 0, 100));
            }
        }
        [DefaultValue(1.0f)]
        public float ReleaseTime
        {
            get
            {
                return m_releaseTime;
            }
            set
            {
                SetProperty<float>("ReleaseTime", ref m_releaseTime, MathUtil.Clamp(value, 0, 100));
            }
        }
        [DefaultValue(0.5f)]
        public float Level
        {
            get
            {
                return m_level;
            }
            set
            {
                // Level is a 0..1 fraction. WritePayload scales it, so 0.5 becomes 32768 and 1.0
                // becomes 65536.
                SetProperty<float>("Level", ref m_level, MathUtil.Clamp(value, 0, 1));
            }
        }
        [DefaultValue(0)]
        public uint TargetGroups
        {
            get
            {
                return m_targetGroups;
            }
            set
            {
                SetProperty<uint>("TargetGroups", ref m_targetGroups, value);
            }
        }
        public override byte GetRuntimeType(Platform platform)
        {
            return Runtime.SFX_GRAIN_TYPE_DUCKER_SETUP; // CSound1::DUCKER
        }
        public override int GetPayloadSize(Platform platform)
        {
            return Marshal.SizeOf(typeof(Runtime.DuckerParams));
        }
        protected override void WritePayload(Stream payloadStream, Platform platform, int waveformBaseAddr)
        {
            Runtime.DuckerParams duckerParams = new Banks.Runtime.DuckerParams();

            duckerParams.which_ducker = (short)Ducker;
            duckerParams.source_group = (short)TriggerGroup;
            duckerParams.target_groups = TargetGroups;
            // Each float is multiplied by 65536 and truncated toward zero. The defaults give level
            // 0.5 → 32768, attack 0.25 → 16384 and release 1.0 → 65536.
            duckerParams.full_duck_mult = (int)(Level * 65536 /* 1 << 16 */);
            duckerParams.attack_time = (int)(AttackTime * 65536 /* 1 << 16 */);
            duckerParams.release_time = (int)(ReleaseTime * 65536 /* 1 << 16 */);

            // The last argument is true for just one platform value and false for every other.
            MarshalUtil.Write(payloadStream, duckerParams, platform == Platform.PS3);
        }
        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            // Work on local copies so the down-level trimming below changes only what is written,
            // never the grain's own properties.
            int ducker = this.Ducker;
            int triggerGroup = this.TriggerGroup;
            uint targetGroups = this.TargetGroups;

            // Files below 1.21 get the ducker capped at 3, so 10 is written as 3.
            if (fileVersion < new Version(1, 21))
            {
                ducker = Math.Min(ducker, 3);
            }

            // Files below 1.18 cap the trigger group at 14 and mask target groups to 15 bits, so
            // 0x18001 is written as 0x0001.
            if (fileVersion < new Version(1, 18))
            {
                triggerGroup = Math.Min(triggerGroup, 14);
                targetGroups &= 0x7fff;
            }
            writer.WriteElementString("ducker", ducker.ToString());
            writer.WriteElementString("trigger-group", triggerGroup.ToString());
            // Floats use the invariant culture so a decimal point, not a locale comma, is written.
            // ReadXmlSub parses them back with XmlUtil.ParseFloat.
            writer.WriteElementString("attack-time", this.AttackTime.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("release-time", this.ReleaseTime.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("level", this.Level.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("target-groups", targetGroups.ToString());
        }
        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            // Reads the elements in the order WriteXmlSub emits them and assigns fields directly,
            // bypassing the setters, so file values are stored without clamping. Int32.Parse and
            // UInt32.Parse throw on text that is not a number.
            m_ducker = Int32.Parse(XmlUtil.ReadElement(reader, "ducker"));
            m_triggerGroup = Int32.Parse(XmlUtil.ReadElement(reader, "trigger-group"));
            m_attackTime = XmlUtil.ParseFloat(XmlUtil.ReadElement(reader, "attack-time"));
            m_releaseTime = XmlUtil.ParseFloat(XmlUtil.ReadElement(reader, "release-time"));
            m_level = XmlUtil.ParseFloat(XmlUtil.ReadElement(reader, "level"));
            m_targetGroups = UInt32.Parse(XmlUtil.ReadElement(reader, "target-groups"));
        }
    }
}
