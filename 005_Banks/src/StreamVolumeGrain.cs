/*
 * Holds per-track volume, pan mode, delta and active settings for eight stream tracks, and turns
 * them into a MultiTrackVolumesEx payload or XML. The four parallel arrays are indexed by track
 * number. They are exposed both as named properties such as Volume0 or Mode3 and through indexed
 * Get and Set methods that build the same property names. WritePayload merges mode and volume into
 * one slot per track, packs the active flags into a bit mask and byte-swaps the result for PS3. In
 * XML each array is a space-separated list, and deltas and active flags appear only from file
 * version 1.22.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Pridaren.Pipelines;
using Pridaren.Utilities;
using System.Xml;
using static Banks.Runtime;
using System.ComponentModel;
using SoundFiles;
using System.Runtime.InteropServices;
using System.Globalization;

namespace Banks
{
    public class StreamVolumeGrain : Grain
    {
        /// <summary>
        /// This track count sizes every array and bounds every loop here. Indices 0..7 are valid
        /// for the Get and Set methods; any other index throws IndexOutOfRangeException.
        /// </summary>
        public const int kNumVolumes = 8;
        private const int kDefaultVolume = 120;
        private const float kDefaultDelta = 0f;
        private const VolumePanMode kDefaultMode = VolumePanMode.Direct;

        /// <summary>
        /// These are parallel arrays: element i of each one belongs to track i.
        /// </summary>
        private int[] m_volumes = new int[kNumVolumes];
        private float[] m_deltas = new float[kNumVolumes];
        private bool[] m_active = new bool[kNumVolumes];
        private VolumePanMode[] m_modes = new VolumePanMode[kNumVolumes];

        /// <summary>
        /// Defaults are volume 120, Direct mode, delta 0 and every track active.
        /// </summary>
        public StreamVolumeGrain()
        {
            for (int i = 0; i < m_volumes.Length; i++)
            {
                m_volumes[i] = kDefaultVolume;
            }
            for (int i = 0; i < m_modes.Length; i++)
            {
                m_modes[i] = kDefaultMode;
            }
            for (int i = 0; i < m_deltas.Length; i++)
            {
                m_deltas[i] = kDefaultDelta;
            }
            for (int i = 0; i < m_active.Length; i++)
            {
                m_active[i] = true;
            }
        }

        #region Properties

        [DefaultValue(kDefaultVolume)]
        public int Volume0
        {
            get { return m_volumes[0]; }
            // The ref passes the array element itself, so SetProperty updates the slot in
            // m_volumes. Unlike SetVolume, this setter stores the value without clamping.
            set { SetProperty<int>("Volume0", ref m_volumes[0], value); }
        }

        [DefaultValue(kDefaultVolume)]
        public int Volume1
        {
            get { return m_volumes[1]; }
            set { SetProperty<int>("Volume1", ref m_volumes[1], value); }
        }

        [DefaultValue(kDefaultVolume)]
        public int Volume2
        {
            get { return m_volumes[2]; }
            set { SetProperty<int>("Volume2", ref m_volumes[2], value); }
        }

        [DefaultValue(kDefaultVolume)]
        public int Volume3
        {
            get { return m_volumes[3]; }
            set { SetProperty<int>("Volume3", ref m_volumes[3], value); }
        }

        [DefaultValue(kDefaultVolume)]
        public int Volume4
        {
            get { return m_volumes[4]; }
            set { SetProperty<int>("Volume4", ref m_volumes[4], value); }
        }

        [DefaultValue(kDefaultVolume)]
        public int Volume5
        {
            get { return m_volumes[5]; }
            set { SetProperty<int>("Volume5", ref m_volumes[5], value); }
        }

        [DefaultValue(kDefaultVolume)]
        public int Volume6
        {
            get { return m_volumes[6]; }
            set { SetProperty<int>("Volume6", ref m_volumes[6], value); }
        }

        [DefaultValue(kDefaultVolume)]
        public int Volume7
        {
            get { return m_volumes[7]; }
            set { SetProperty<int>("Volume7", ref m_volumes[7], value); }
        }

        [DefaultValue(kDefaultDelta)]
        public float Delta0
        {
            get { return m_deltas[0]; }
            set { SetProperty<float>("Delta0", ref m_deltas[0], value); }
        }

        [DefaultValue(kDefaultDelta)]
        public float Delta1
        {
            get { return m_deltas[1]; }
            set { SetProperty<float>("Delta1", ref m_deltas[1], value); }
        }

        [DefaultValue(kDefaultDelta)]
        public float Delta2
        {
            get { return m_deltas[2]; }
            set { SetProperty<float>("Delta2", ref m_deltas[2], value); }
        }

        [DefaultValue(kDefaultDelta)]
        public float Delta3
        {
            get { return m_deltas[3]; }
            set { SetProperty<float>("Delta3", ref m_deltas[3], value); }
        }

        [DefaultValue(kDefaultDelta)]
        public float Delta4
        {
            get { return m_deltas[4]; }
            set { SetProperty<float>("Delta4", ref m_deltas[4], value); }
        }

        [DefaultValue(kDefaultDelta)]
        public float Delta5
        {
            get { return m_deltas[5]; }
            set { SetProperty<float>("Delta5", ref m_deltas[5], value); }
        }

        [DefaultValue(kDefaultDelta)]
        public float Delta6
        {
            get { return m_deltas[6]; }
            set { SetProperty<float>("Delta6", ref m_deltas[6], value); }
        }

        [DefaultValue(kDefaultDelta)]
        public float Delta7
        {
            get { return m_deltas[7]; }
            set { SetProperty<float>("Delta7", ref m_deltas[7], value); }
        }

        [DefaultValue(true)]
        public bool Active0
        {
            get { return m_active[0]; }
            set { SetProperty<bool>("Active0", ref m_active[0], value); }
        }

        [DefaultValue(true)]
        public bool Active1
        {
            get { return m_active[1]; }
            set { SetProperty<bool>("Active1", ref m_active[1], value); }
        }

        [DefaultValue(true)]
        public bool Active2
        {
            get { return m_active[2]; }
            set { SetProperty<bool>("Active2", ref m_active[2], value); }
        }

        [DefaultValue(true)]
        public bool Active3
        {
            get { return m_active[3]; }
            set { SetProperty<bool>("Active3", ref m_active[3], value); }
        }

        [DefaultValue(true)]
        public bool Active4
        {
            get { return m_active[4]; }
            set { SetProperty<bool>("Active4", ref m_active[4], value); }
        }

        [DefaultValue(true)]
        public bool Active5
        {
            get { return m_active[5]; }
            set { SetProperty<bool>("Active5", ref m_active[5], value); }
        }

        [DefaultValue(true)]
        public bool Active6
        {
            get { return m_active[6]; }
            set { SetProperty<bool>("Active6", ref m_active[6], value); }
        }

        [DefaultValue(true)]
        public bool Active7
        {
            get { return m_active[7]; }
            set { SetProperty<bool>("Active7", ref m_active[7], value); }
        }

        public int GetVolume(int i)
        {
            return m_volumes[i];
        }

        public void SetVolume(int i, int value)
        {
            // Clamps to 0..127 before storing, so SetVolume(2, 150) stores 127. The property name
            // is built as Volume plus the index, so index 2 gives Volume2, the same name as the
            // named property.
            SetProperty("Volume" + i, ref m_volumes[i], MathUtil.Clamp(value, 0, 127));
        }

        public float GetDelta(int i)
        {
            return m_deltas[i];
        }

        public void SetDelta(int i, float value)
        {
            // Uses the same naming scheme as SetVolume; the delta is stored without clamping.
            SetProperty("Delta" + i, ref m_deltas[i], value);
        }

        public bool GetActive(int i)
        {
            return m_active[i];
        }

        public void SetActive(int i, bool value)
        {
            SetProperty("Active" + i, ref m_active[i], value);
        }

        [DefaultValue(kDefaultMode)]
        public VolumePanMode Mode0
        {
            get { return m_modes[0]; }
            set { SetProperty<VolumePanMode>("Mode0", ref m_modes[0], value); }
        }

        [DefaultValue(kDefaultMode)]
        public VolumePanMode Mode1
        {
            get { return m_modes[1]; }
            set { SetProperty<VolumePanMode>("Mode1", ref m_modes[1], value); }
        }

        [DefaultValue(kDefaultMode)]
        public VolumePanMode Mode2
        {
            get { return m_modes[2]; }
            set { SetProperty<VolumePanMode>("Mode2", ref m_modes[2], value); }
        }

        [DefaultValue(kDefaultMode)]
        public VolumePanMode Mode3
        {
            get { return m_modes[3]; }
            set { SetProperty<VolumePanMode>("Mode3", ref m_modes[3], value); }
        }

        [DefaultValue(kDefaultMode)]
        public VolumePanMode Mode4
        {
            get { return m_modes[4]; }
            set { SetProperty<VolumePanMode>("Mode4", ref m_modes[4], value); }
        }

        [DefaultValue(kDefaultMode)]
        public VolumePanMode Mode5
        {
            get { return m_modes[5]; }
            set { SetProperty<VolumePanMode>("Mode5", ref m_modes[5], value); }
        }

        [DefaultValue(kDefaultMode)]
        public VolumePanMode Mode6
        {
            get { return m_modes[6]; }
            set { SetProperty<VolumePanMode>("Mode6", ref m_modes[6], value); }
        }

        [DefaultValue(kDefaultMode)]
        public VolumePanMode Mode7
        {
            get { return m_modes[7]; }
            set { SetProperty<VolumePanMode>("Mode7", ref m_modes[7], value); }
        }

        public VolumePanMode GetMode(int i)
        {
            return m_modes[i];
        }

        public void SetMode(int i, VolumePanMode mode)
        {
            // Builds Mode plus the index, so SetMode(3, m) uses the same property name as
            // assigning Mode3.
            SetProperty<VolumePanMode>("Mode" + i, ref m_modes[i], mode);
        }

        #endregion

        #region Overrides from Grain

        public override byte GetRuntimeType(Platform platform)
        {
            return (byte)Runtime.RuntimeType.STREAM_VOLUME;
        }

        public override int GetPayloadSize(Platform platform)
        {
            // The payload size is the marshalled size of MultiTrackVolumesEx and does not depend
            // on the platform.
            return Marshal.SizeOf(typeof(Runtime.MultiTrackVolumesEx));
        }

        protected override void WritePayload(System.IO.Stream payloadStream, Platform platform, int waveformBaseAddr)
        {
            MultiTrackVolumesEx volumes = new MultiTrackVolumesEx();

            // Starts with no flags and no active tracks; the loop below adds one bit for each
            // active track.
            volumes.flags = 0;
            volumes.track_mask = 0;

            for (int i = 0; i < kNumVolumes; i++)
            {
                VolumePanMode mode = GetMode(i);
                // Direct mode sends the stored volume. Any other mode is sent in the volume slot
                // as its numeric enum value, so that track's stored volume is not written.
                if (mode == VolumePanMode.Direct)
                {
                    volumes.SetVolume(i, GetVolume(i));
                }
                else
                {
                    volumes.SetVolume(i, (int)mode);
                }
                volumes.SetDelta(i, GetDelta(i));
                if (GetActive(i))
                {
                    // Track i sets bit i: tracks 0 and 2 active give mask 5, and all eight active
                    // give 255.
                    volumes.track_mask |= (ushort)(1 << i);
                }
            }

            // For PS3 the fields are byte-swapped in place: the flags, the mask, and the volume
            // and delta entries at indices 0 to 15, read back through the GetSwapped accessors.
            if (platform == Platform.PS3)
            {
                volumes.flags = Swapper.Swap(volumes.flags);
                volumes.track_mask = Swapper.Swap(volumes.track_mask);

                for (int i = 0; i < 16; i++)
                {
                    volumes.SetVolume(i, volumes.GetSwappedVolume(i));
                    volumes.SetDelta(i, volumes.GetSwappedDelta(i));
                }
            }

            // Swapping is already done above, so the final argument is false on every platform,
            // unlike ReverbGrain, which passes the PS3 test.
            MarshalUtil.Write(payloadStream, volumes, false);
        }

        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            // Each value is followed by a space, so eight default volumes give 120 repeated eight
            // times with a trailing space.
            string str = "";
            foreach (int volume in m_volumes)
            {
                str += volume;
                str += " ";
            }
            writer.WriteElementString("volumes", str);

            str = "";
            foreach (VolumePanMode mode in m_modes)
            {
                int value = (int)mode;
                // For files older than 1.21, Math.Max raises each mode to at least
                // VolumePanMode.Nothing, so any value numerically below Nothing is written as
                // Nothing.
                if (fileVersion < new Version(1, 21))
                {
                    value = Math.Max(value, (int)VolumePanMode.Nothing);
                }
                str += value;
                str += " ";
            }
            writer.WriteElementString("modes", str);

            // Deltas and active flags are written only for version 1.22 and later, which matches
            // the version check in ReadXmlSub.
            if (fileVersion >= new Version(1, 22))
            {
                str = "";
                foreach (float delta in m_deltas)
                {
                    // The "G" format uses the invariant culture, and the read tries it first, so the
                    // file reads the same under any culture settings.
                    str += delta.ToString("G", CultureInfo.InvariantCulture);
                    str += " ";
                }
                writer.WriteElementString("deltas", str);

                str = "";
                foreach (bool active in m_active)
                {
                    // bool.ToString gives True or False, which Boolean.Parse reads back.
                    str += active.ToString();
                    str += " ";
                }
                writer.WriteElementString("active", str);
            }
        }

        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            var volumesStr = XmlUtil.ReadElement(reader, "volumes");
            // Splitting on the trailing space leaves an empty last entry, which is ignored because
            // the loop reads only the first eight. Fewer than eight entries throw
            // IndexOutOfRangeException, and non-numeric text makes Int32.Parse throw.
            string[] parsed = volumesStr.Split(' ');
            for (int i = 0; i < m_volumes.Length; i++)
            {
                // Values go straight into the arrays, with no clamping and no SetProperty call.
                m_volumes[i] = Int32.Parse(parsed[i]);
            }

            var modesStr = XmlUtil.ReadElement(reader, "modes");
            parsed = modesStr.Split(' ');
            for (int i = 0; i < m_modes.Length; i++)
            {
                // Mode numbers are cast without a range check, so any integer becomes a
                // VolumePanMode value.
                m_modes[i] = (VolumePanMode)Int32.Parse(parsed[i]);
            }

            if (fileVersion >= new Version(1, 22))
            {
                var deltasStr = XmlUtil.ReadElement(reader, "deltas");
                parsed = deltasStr.Split(' ');
                for (int i = 0; i < m_deltas.Length; i++)
                {
                    m_deltas[i] = XmlUtil.ParseFloat(parsed[i]);
                }

                var activeStr = XmlUtil.ReadElement(reader, "active");
                parsed = activeStr.Split(' ');
                for (int i = 0; i < m_active.Length; i++)
                {
                    m_active[i] = Boolean.Parse(parsed[i]);
                }
            }
            else
            {
                // Older files carry no deltas or active flags, so these are reset to the
                // constructor defaults instead of keeping values from before the read.
                for (int i = 0; i < m_deltas.Length; i++)
                {
                    m_deltas[i] = kDefaultDelta;
                }
                for (int i = 0; i < m_active.Length; i++)
                {
                    m_active[i] = true;
                }
            }
        }

        #endregion
    }
}
