/*
 * Grain that starts a child sound with its own volume, pan and inheritance settings. It extends
 * ParentGrain.SetParams: after the child is chosen, it fills vol and pan either from a negative
 * mode value or from the plain amount. On platforms other than PS2 and None it also packs the
 * inheritance settings into a bit mask. Its XML elements follow the parent's, and newer elements
 * are written and read only for file versions that have them.
 */
using System;
using System.Xml;
using System.ComponentModel;
using Pridaren.Utilities;
using System.Collections.Generic;
using static Banks.Runtime;

namespace Banks
{
	/// <summary>
	/// A start-child-sfx grain.
	/// </summary>
	public class StartChildGrain : ParentGrain
	{
        private VolumePanMode m_volumeMode;
        private int m_volume = 127;
        private InheritanceMode m_volInheritanceMode;
        private VolumePanMode m_panMode;
        private int m_pan = 0;
        private InheritanceMode m_panInheritanceMode;
        private bool m_inheritVolGroup = false;

        public StartChildGrain()
		{
        }

        [DefaultValue(VolumePanMode.Direct)]
        public VolumePanMode VolumeMode
        {
            get { return m_volumeMode; }
            set { this.SetProperty("VolumeMode", ref m_volumeMode, value); }
        }

        [DefaultValue(127)]
        public int Volume
        {
            get { return m_volume; }
            // Volume is clamped to 0..127 here, while Pan has no clamp in its setter.
            set { this.SetProperty<int>("Volume", ref m_volume, MathUtil.Clamp(value, 0, 127)); }
        }

        [DefaultValue(InheritanceMode.RelativeToParent)]
        public InheritanceMode VolumeInheritanceMode
        {
            get { return m_volInheritanceMode; }
            set { this.SetProperty("VolumeInheritanceMode", ref m_volInheritanceMode, value); }
        }

        [DefaultValue(VolumePanMode.Direct)]
        public VolumePanMode PanMode
        {
            get { return m_panMode; }
            set { this.SetProperty("PanMode", ref m_panMode, value); }
        }

        [DefaultValue(0)]
        public int Pan
        {
            get { return m_pan; }
            set { this.SetProperty("Pan", ref m_pan, value); }
        }

        [DefaultValue(InheritanceMode.RelativeToParent)]
        public InheritanceMode PanInheritanceMode
        {
            get { return m_panInheritanceMode; }
            set { this.SetProperty("PanInheritanceMode", ref m_panInheritanceMode, value); }
        }

        [DefaultValue(false)]
        public bool InheritVolumeGroup
        {
            get { return m_inheritVolGroup; }
            set { this.SetProperty("InheritVolumeGroup", ref m_inheritVolGroup, value); }
        }

        public override byte GetRuntimeType(Platform platform)
        {
            return (byte)SfxGrainType.START_CHILD_SFX;
        }

        // play a sound from the SoundList
        protected override void SetParams(ref PlaySoundParams playSoundParams, Platform platform)
        {
            // Set the sound ID or name based in the ChildMode
            base.SetParams(ref playSoundParams, platform);

            // Volume part
            if ((int)VolumeMode < 0)  // Combine Mode and amount in a byte
            {
                // A negative mode keeps only its low eight bits in the byte, so -37 becomes 219.
                playSoundParams.vol = (byte)VolumeMode;
            }
            else  // Amount only in a byte
            {
                playSoundParams.vol = (byte)this.Volume;
            }

            // Pan part
            if ((int)PanMode < 0) // Combine mode and amount in a 16bit int
            {
                playSoundParams.pan = (short)PanMode;
            }
            else // Direct mode, 0 - 359 in a 16bit int
            {
                // Because Pan is not limited in its setter, this call is the only thing that
                // bounds the value written.
                playSoundParams.pan = (short)MathUtil.Wrap(Pan, 0, 360);
            }

            // For PS2 and None this method leaves inheritance_mask untouched.
            if (platform != Platform.PS2 && platform != Platform.None)
            {
                // The shift binds tighter than the OR, so volume inheritance fills the low four
                // bits and pan inheritance the next four. For example, modes 1 and 2 give 0x21,
                // and adding the volume group sets bit 7 to give 0xA1, stored as sbyte -95.
                byte inheritanceMask = (byte)((int)VolumeInheritanceMode | (int)PanInheritanceMode << 4);
                if (InheritVolumeGroup)
                    inheritanceMask |= 128;

                playSoundParams.inheritance_mask = (sbyte)inheritanceMask;

            }
        }

        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            base.WriteXmlSub(writer, fileVersion, waveforms, streams);
            int volMode = (int)VolumeMode;
            int panMode = (int)PanMode;
            // For files older than 1.21, any mode below -37 is raised to -37, so those files never
            // receive the more negative mode values.
            if (fileVersion < new Version(1, 21)) // before version 1.21, CLIP volume/pan was unused and not exposed
            {
                volMode = Math.Max(volMode, -37);
                panMode = Math.Max(panMode, -37);
            }
            writer.WriteElementString("volume-mode", volMode.ToString());
            writer.WriteElementString("volume", Volume.ToString());
            // Inheritance elements exist only from version 1.15, and the reader applies the same
            // gate.
            if (fileVersion >= new Version(1, 15))
                writer.WriteElementString("volume-inheritance-mode", VolumeInheritanceMode.ToString());
            writer.WriteElementString("pan-mode", panMode.ToString());
            writer.WriteElementString("pan", Pan.ToString());
            if (fileVersion >= new Version(1, 15))
            {
                writer.WriteElementString("pan-inheritance-mode", PanInheritanceMode.ToString());
                writer.WriteElementString("inherit-volume-group", InheritVolumeGroup.ToString());
            }
        }

        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            base.ReadXmlSub(reader, fileVersion, waveforms, streams);
            // Fields are assigned directly, skipping the volume clamp. For files before 1.15, the
            // inheritance fields keep whatever values they already had.
            m_volumeMode = (VolumePanMode)int.Parse(XmlUtil.ReadElement(reader, "volume-mode"));
            m_volume = int.Parse(XmlUtil.ReadElement(reader, "volume"));
            if (fileVersion >= new Version(1, 15))
                m_volInheritanceMode = (InheritanceMode)Enum.Parse(typeof(InheritanceMode), XmlUtil.ReadElement(reader, "volume-inheritance-mode"));
            m_panMode = (VolumePanMode)int.Parse(XmlUtil.ReadElement(reader, "pan-mode"));
            m_pan = int.Parse(XmlUtil.ReadElement(reader, "pan"));
            if (fileVersion >= new Version(1, 15))
            {
                m_panInheritanceMode = (InheritanceMode)Enum.Parse(typeof(InheritanceMode), XmlUtil.ReadElement(reader, "pan-inheritance-mode"));
                m_inheritVolGroup = bool.Parse(XmlUtil.ReadElement(reader, "inherit-volume-group"));
            }
        }
	}
}
