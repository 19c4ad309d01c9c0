/*
 * Defines a reverb command grain whose settings are edited through properties, saved to and loaded
 * from XML, and packed into a ReverbParams struct for the runtime. Type, depth, delay and feedback
 * each have a paired Set flag, and WritePayload emits a value only when its flag is on, writing -1
 * otherwise. The two core flags are combined into one bitmask. Property setters go through
 * SetProperty and clamp the numeric ranges, while ReadXmlSub assigns the fields directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using static Banks.Runtime;
using Pridaren.Pipelines;
using Pridaren.Utilities;
using SoundFiles;

namespace Banks
{
    public class ReverbGrain : Grain
    {
        /// <summary>
        /// The core flags map to bits 0 and 1 of the payload's core field; with neither set, that
        /// field stays 0.
        /// </summary>
        private bool m_core0;
        private bool m_core1;
        /// <summary>
        /// Each m_set flag decides whether the value after it reaches the payload; when the flag is
        /// false the runtime field gets -1, whatever value is stored.
        /// </summary>
        private bool m_setReverbType;
        private ReverbType m_reverbType;
        private bool m_setDepth;
        private int m_depth;
        private bool m_setDelay;
        private int m_reverbDelay;
        private bool m_setFeedback;
        private int m_feedback;

        public ReverbGrain()
        {
        }

        #region Properties

        [DefaultValue(false)]
        public bool Core0
        {
            get { return m_core0; }
            set { SetProperty("Core0", ref m_core0, value); }
        }

        [DefaultValue(false)]
        public bool Core1
        {
            get { return m_core1; }
            set { SetProperty("Core1", ref m_core1, value); }
        }

        [DefaultValue(false)]
        public bool SetReverbType
        {
            get { return m_setReverbType; }
            set { SetProperty("SetReverbType", ref m_setReverbType, value); }
        }

        [DefaultValue(ReverbType.Off)]
        public ReverbType ReverbType
        {
            get { return m_reverbType; }
            set { SetProperty("ReverbType", ref m_reverbType, value); }
        }

        [DefaultValue(false)]
        public bool SetDepth
        {
            get { return m_setDepth; }
            set { SetProperty("SetDepth", ref m_setDepth, value); }
        }

        [DefaultValue(0)]
        public int Depth
        {
            get { return m_depth; }
            // Clamped to 0..1024, so assigning 2000 stores 1024 and -5 stores 0.
            set { SetProperty("Depth", ref m_depth, MathUtil.Clamp(value, 0, 1024)); }
        }

        [DefaultValue(false)]
        public bool SetDelay
        {
            get { return m_setDelay; }
            set { SetProperty("SetDelay", ref m_setDelay, value); }
        }

        [DefaultValue(0)]
        public int ReverbDelay
        {
            get { return m_reverbDelay; }
            // Clamped to 0..127, the same range as Feedback, so 200 becomes 127.
            set { SetProperty("ReverbDelay", ref m_reverbDelay, MathUtil.Clamp(value, 0, 127)); }
        }

        [DefaultValue(false)]
        public bool SetFeedback
        {
            get { return m_setFeedback; }
            set { SetProperty("SetFeedback", ref m_setFeedback, value); }
        }

        [DefaultValue(0)]
        public int Feedback
        {
            get { return m_feedback; }
            set { SetProperty("Feedback", ref m_feedback, MathUtil.Clamp(value, 0, 127)); }
        }
        #endregion
        #region Overrides from Grain

        public override byte GetRuntimeType(Platform platform)
        {
            return (byte)RuntimeType.REVERB;
        }

        public override int GetPayloadSize(Platform platform)
        {
            // The size comes from the marshalled layout of ReverbParams, the same struct
            // WritePayload writes, so the reported size matches the bytes written.
            return Marshal.SizeOf(typeof(ReverbParams));
        }

        protected override void WritePayload(Stream payloadStream, Platform platform, int waveformBaseAddr)
        {
            ReverbParams reverb = new ReverbParams();

            // Core0 sets bit 0 and Core1 sets bit 1: both on gives core 3, and only Core1 gives 2.
            if (Core0)
            {
                reverb.core = reverb.core | 1;
            }
            if (Core1)
            {
                reverb.core = reverb.core | 2;
            }
            // Unset values are sent as -1. For example, SetDepth false with Depth 500 writes depth
            // -1, and SetDepth true writes 500. The enum is cast to its numeric value.
            reverb.type = SetReverbType ? (int)ReverbType : -1;
            reverb.depth = SetDepth ? Depth : -1;
            reverb.delay = SetDelay ? ReverbDelay : -1;
            reverb.feedback = SetFeedback ? Feedback : -1;

            // Byte order follows the last argument, which is true only for PS3.
            MarshalUtil.Write(payloadStream, reverb, platform == Platform.PS3);
        }

        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            // Booleans are written as True or False and the reverb type as its enum name;
            // ReadXmlSub reads them back with bool.Parse and Enum.Parse under the same element
            // names.
            writer.WriteElementString("core0", Core0.ToString());
            writer.WriteElementString("core1", Core1.ToString());
            writer.WriteElementString("set-reverb-type", SetReverbType.ToString());
            writer.WriteElementString("reverb-type", ReverbType.ToString());
            writer.WriteElementString("set-depth", SetDepth.ToString());
            writer.WriteElementString("depth", Depth.ToString());
            writer.WriteElementString("set-delay", SetDelay.ToString());
            writer.WriteElementString("reverb-delay", ReverbDelay.ToString());
            writer.WriteElementString("set-feedback", SetFeedback.ToString());
            writer.WriteElementString("feedback", Feedback.ToString().ToString());
        }

        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            // Fields are assigned directly, bypassing SetProperty and the setter clamps, so
            // numbers are taken as stored. A malformed value makes the matching Parse call throw.
            m_core0           =     bool.Parse(XmlUtil.ReadElement(reader, "core0"));
            m_core1           =     bool.Parse(XmlUtil.ReadElement(reader, "core1"));
            m_setReverbType   =     bool.Parse(XmlUtil.ReadElement(reader, "set-reverb-type"));
            m_reverbType      = (ReverbType)Enum.Parse(typeof(ReverbType), XmlUtil.ReadElement(reader, "reverb-type"));
            m_setDepth        =     bool.Parse(XmlUtil.ReadElement(reader, "set-depth"));
            m_depth           =      int.Parse(XmlUtil.ReadElement(reader, "depth"));
            m_setDelay        =     bool.Parse(XmlUtil.ReadElement(reader, "set-delay"));
            m_reverbDelay      =      int.Parse(XmlUtil.ReadElement(reader, "reverb-delay"));
            m_setFeedback     =     bool.Parse(XmlUtil.ReadElement(reader, "set-feedback"));
            m_feedback        =      int.Parse(XmlUtil.ReadElement(reader, "feedback"));
        }
        #endregion
    }
}
