/*
 * Base for grains that start another sound in the same bank. The child is chosen by index or by
 * name according to ChildMode. The index is never stored; it is looked up from SoundGuid each
 * time, so reordering sounds keeps the link. The payload is a PlaySoundParams struct filled by
 * SetParams, which subclasses extend. Files older than 1.12 hold no GUID, so reading stashes their
 * index, and FinishRead must run once the bank's sounds are loaded to turn that index into a GUID.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.ComponentModel;
using static Banks.Runtime;

namespace Banks
{
    public abstract class ParentGrain : Grain
    {
        private ChildMode m_childMode = ChildMode.ByIndex;
        private Guid m_soundGuid = Guid.Empty;
        private string m_soundName = "";
        /// <summary>
        /// This holds an index only between ReadXmlSub on a pre-1.12 file and FinishRead, and is -1
        /// at all other times.
        /// </summary>
        private int m_soundIndex = -1;

        [DefaultValue(ChildMode.ByIndex)]
        public ChildMode ChildMode
        {
            get { return m_childMode; }
            set { SetProperty("ChildMode", ref m_childMode, value); }
        }

        [DefaultValue(typeof(Guid), "00000000-0000-0000-0000-000000000000")]
        public Guid SoundGuid
        {
            get { return m_soundGuid; }
            set
            {
                SetProperty("SoundGuid", ref m_soundGuid, value);
            }
        }


        [DefaultValue("")]
        public string SoundName
        {
            get { return m_soundName; }
            set { SetProperty("SoundName", ref m_soundName, value); }
        }

        /// <summary>
        /// A linear search over the bank's sounds. It gives -1 when there is no bank or no sound
        /// has this GUID, for example while SoundGuid is still empty.
        /// </summary>
        public int SoundIndex
        {
            get
            {
                Bank bank = Bank;
                if (bank != null)
                {
                    for (int i = 0; i < bank.Sounds.Count; i++)
                    {
                        Sound s = bank.Sounds[i];
                        if (s.Guid == SoundGuid)
                            return i;
                    }
                }
                return -1;
            }
        }

        public override int GetPayloadSize(Platform platform)
        {
            return Marshal.SizeOf(typeof(PlaySoundParams));
        }

        protected virtual void SetParams(ref PlaySoundParams playSoundParams, Platform platform)
        {
            // The default volume is full scale, and subclasses may overwrite it after calling
            // this.
            playSoundParams.vol = 127;
            // Child is a sound playing; Set the sound ID or name based on the ChildMode.
            if (ChildMode == ChildMode.ByIndex)
            {
                playSoundParams.sound_id = SoundIndex;
            }
            else
            {
                // An ID of -1 tells the runtime to use the name field.
                playSoundParams.sound_id = -1; // child specified by name
                playSoundParams.SoundName = this.SoundName;
            }
        }

        protected override void WritePayload(Stream payloadStream, Platform platform, int waveformBaseAddr)
        {
            // Start a new sound as a child grain.
            PlaySoundParams playSoundParams = new PlaySoundParams();
            SetParams(ref playSoundParams, platform);
            // The flag passed to MarshalUtil is true only for the PS3 target.
            MarshalUtil.Write(payloadStream, playSoundParams, platform==Platform.PS3);
        }

        protected override void WriteXmlSub(XmlWriter writer,  Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            writer.WriteElementString("child-mode", ChildMode.ToString());
            // The written index is recomputed from the GUID, so it can be -1 when the GUID matches
            // no sound.
            writer.WriteElementString("sound-index", SoundIndex.ToString());
            writer.WriteElementString("sound-name", SoundName.ToString());
            if (fileVersion >= new Version(1, 12))
            {
                writer.WriteElementString("sound-guid", SoundGuid.ToString());
            }
        }

        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            // Elements are read in the same order WriteXmlSub writes them, and these assignments
            // bypass the property setters.
            m_childMode = (ChildMode)Enum.Parse(typeof(ChildMode), XmlUtil.ReadElement(reader, "child-mode"));
            int index = int.Parse(XmlUtil.ReadElement(reader, "sound-index"));
            // For 1.12 and later files the index just read is discarded, because the GUID read
            // below identifies the sound.
            if (fileVersion < new Version(1, 12))
            {
                // Warning: before version 1.12, GUIDs weren't yet saved in the xml, so we can't set the GUID here.
                m_soundIndex = index;
            }
            m_soundName = XmlUtil.ReadElement(reader, "sound-name");
            if (fileVersion >= new Version(1, 12))
            {
                m_soundGuid = new Guid(XmlUtil.ReadElement(reader, "sound-guid"));
            }
        }

        public override void FinishRead()
        {
            // This fills the GUID only if it is still empty and the stashed index is in range. For
            // example, index 3 in a bank of five sounds takes sound 3's GUID. The index is then
            // reset so a later call does nothing.
            if (m_soundGuid == System.Guid.Empty && m_soundIndex >= 0 && m_soundIndex < this.Bank.Sounds.Count)
            {
                m_soundGuid = Bank.Sounds[m_soundIndex].Guid;
            }
            m_soundIndex = -1;
        }
    }
}
