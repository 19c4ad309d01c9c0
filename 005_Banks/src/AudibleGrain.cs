/*
 * Holds the playback settings shared by grains that produce sound: volume, pan, priority, routing
 * flags, envelope, four filter slots and distortion. It turns these settings into runtime data.
 * SetToneBase packs the basic settings into a ToneBase record. WritePayload writes the subclass's
 * WriteParams output and then, on platforms other than PS2, optional filter and distortion packets
 * with a terminating header. GetAdvancedPacketSize predicts that packet block and must agree with
 * WriteAdvancedPackets. WriteXmlSub and ReadXmlSub save and load the same fields in a fixed order
 * that depends on the file version.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Globalization;
using Pridaren.Utilities;

namespace Banks
{
	public abstract class AudibleGrain : Grain
	{
		protected AudibleGrain() {}

		[DefaultValue(VolumePanMode.Direct)]
		public VolumePanMode VolumeMode
		{
			get { return m_volumeMode; }
			set { SetProperty("VolumeMode", ref m_volumeMode, value); }
		}

		[DefaultValue(110)]
		public int Volume
		{
			get { return m_volume; }
			set
			{
				// Out-of-range input is pinned rather than rejected: 200 is stored as 127 and -5
				// as 0, before SetProperty compares the value and reports the change.
				value = MathUtil.Clamp(value, 0, 127);
				SetProperty("Volume", ref m_volume, value);
			}
		}

		[DefaultValue(VolumePanMode.Direct)]
		public VolumePanMode PanMode
		{
			get { return m_panMode; }
			set { SetProperty("PanMode", ref m_panMode, value); }
		}

		[DefaultValue(0)]
		public int Pan
		{
			get { return m_pan; }
			set { SetProperty("Pan", ref m_pan, value); }
		}

		[DefaultValue(0)]
		public int Priority
		{
			get { return m_priority; }
			set
			{
				// Limited to 0..126, so the later (byte) cast in SetToneBase keeps the value
				// intact.
				value = MathUtil.Clamp(value, 0, 126);
				SetProperty("Priority", ref m_priority, value);
			}
		}

		[DefaultValue(false)]
		public bool KeepVoice
		{
			get { return m_keepVoice; }
			set { SetProperty("KeepVoice", ref m_keepVoice, value); }
		}

		[DefaultValue(EffectsRouting.Dry)]
		public EffectsRouting EffectsRouting
		{
			get { return m_effectsRouting; }
			set { SetProperty("EffectsRouting", ref m_effectsRouting, value); }
		}

		[DefaultValue(PriorityScaling.None)]
		public PriorityScaling PriorityScaling
		{
			get { return m_priorityScaling; }
			set { SetProperty("PriorityScaling", ref m_priorityScaling, value); }
		}

		public ADSR ADSR
		{
			get { return m_ADSR; }
			set { SetProperty("ADSR", ref m_ADSR, value); }
		}

		[DefaultValue(false)]
		public bool Distortion
		{
			get { return m_distortion; }
			set { SetProperty("Distortion", ref m_distortion, value); }
		}

		[DefaultValue(0.0f)]
		public float DistortionDrive
		{
			get { return m_distortionDrive; }
			// The drive is clamped to -24..96 before it is stored; WriteAdvancedPackets later
			// turns it into a linear factor.
			set { SetProperty("DistortionDrive", ref m_distortionDrive, MathUtil.Clamp(value, -24.0f, 96.0f)); }
		}

		/// <summary>
		/// Filter0 to Filter3 each expose one slot of m_filters under the same property name that
		/// SetFilter builds from its index, so an edit through either path reports the same
		/// property.
		/// </summary>
		public IirFilter Filter0
		{
			get { return m_filters[0]; }
			set { SetProperty("Filter0", ref m_filters[0], value); }
		}

		public IirFilter Filter1
		{
			get { return m_filters[1]; }
			set { SetProperty("Filter1", ref m_filters[1], value); }
		}

		public IirFilter Filter2
		{
			get { return m_filters[2]; }
			set { SetProperty("Filter2", ref m_filters[2], value); }
		}

		public IirFilter Filter3
		{
			get { return m_filters[3]; }
			set { SetProperty("Filter3", ref m_filters[3], value); }
		}

		/// <summary>
		/// The index must be 0..3, because m_filters has four slots; any other index throws from
		/// the array access.
		/// </summary>
		public IirFilter GetFilter(int i)
		{
			return m_filters[i];
		}

		public void SetFilter(int i, IirFilter filter)
		{
			SetProperty("Filter" + i, ref m_filters[i], filter);
		}

		[DefaultValue(false)]
		public bool CenterOnly
		{
			get { return m_centerOnly; }
			set { SetProperty("CenterOnly", ref m_centerOnly, value); }
		}

		[DefaultValue(false)]
		public bool SendToLFE
		{
			get { return m_sendToLfe; }
			set { SetProperty("SendToLFE", ref m_sendToLfe, value); }
		}

		[DefaultValue(false)]
		public bool SpeakerOverride
		{
			get { return m_speakerOverride; }
			set { SetProperty("SpeakerOverride", ref m_speakerOverride, value); }
		}

		[DefaultValue(Speaker.FrontRight)]
		public Speaker Speaker
		{
			get { return m_speaker; }
			set { SetProperty("Speaker", ref m_speaker, value); }
		}

		/// <summary>
		/// Counts the bytes the advanced packets will take. That is one APIIRFilterSet per filter
		/// whose type is not None, one APDistortionSet if Distortion is on, and one APHeader
		/// terminator only when at least one packet was counted. PS2 and PS2DECI2 always get 0. An
		/// override here or in WriteAdvancedPackets must keep the two methods in step, because
		/// SetToneBase sets flag 256 from this size.
		/// </summary>
		protected virtual int GetAdvancedPacketSize(Platform platform)
		{
			int size = 0;
			if (platform != Platform.PS2 && platform != Platform.PS2DECI2)
			{
				// prevSize is still 0, so the terminator test below only asks whether any packet
				// was counted.
				int prevSize = size;
				for (int i = 0; i < m_filters.Length; ++i)
				{
					var filter = m_filters[i];
					if (filter.Type != IirFilterType.None)
						size += Marshal.SizeOf(typeof(Runtime.APIIRFilterSet));
				}
				if (Distortion)
					size += Marshal.SizeOf(typeof(Runtime.APDistortionSet));

				// add size of terminal packet
				if (size > prevSize)
					size += Marshal.SizeOf(typeof(Runtime.APHeader));
			}
			return size;
		}

		private VolumePanMode m_volumeMode;
		private VolumePanMode m_panMode;
		private int m_pan;
		private int m_priority;
		private bool m_keepVoice;
		private PriorityScaling m_priorityScaling;
		private bool m_distortion;
		private float m_distortionDrive;
		private bool m_centerOnly;
		private bool m_sendToLfe;
		private bool m_speakerOverride;
		private int m_volume = 110;
		private EffectsRouting m_effectsRouting = EffectsRouting.Dry;
		private ADSR m_ADSR = ADSR.Default;
		/// <summary>
		/// Four filter slots, each starting as IirFilter.Default; the slot index becomes the Band
		/// field of that slot's exported packet.
		/// </summary>
		private IirFilter[] m_filters = new[] { IirFilter.Default, IirFilter.Default, IirFilter.Default, IirFilter.Default };
		private Speaker m_speaker = Speaker.FrontRight;

		/// <summary>
		/// The parameter block from WriteParams always comes first, and the advanced packets follow
		/// it in the same stream. The empty APHeader closes the packet list. It is written only
		/// when at least one packet was written, which matches GetAdvancedPacketSize.
		/// </summary>
		protected override void WritePayload(Stream payloadStream, Platform platform, int waveformBaseAddr)
		{
			WriteParams(payloadStream, platform, waveformBaseAddr);

			if (platform != Platform.PS2 && platform != Platform.PS2DECI2)
			{
				// Only PS3 output is byte-swapped; other platforms outside the PS2 family get the
				// structs unswapped.
				bool byteSwap = platform == Platform.PS3;
				if (WriteAdvancedPackets(payloadStream, byteSwap) > 0)
					MarshalUtil.Write(payloadStream, new Runtime.APHeader(), byteSwap);
			}
		}

		protected abstract void WriteParams(Stream payloadStream, Platform platform, int waveformBaseAddr);

		/// <summary>
		/// Fills in a ToneBase supplied by the caller. Flags are ORed in, so any bits the caller
		/// already set stay set.
		/// </summary>
		protected void SetToneBase(ref Runtime.ToneBase toneBase, Platform platform)
		{
			toneBase.Priority = (byte)Priority;
			// A mode other than Direct stores the mode's own integer value in Vol in place of the
			// numeric Volume.
			if (VolumeMode != VolumePanMode.Direct)
				toneBase.Vol = (byte)VolumeMode;
			else
				toneBase.Vol = (byte)Volume;

			int pan;
			// Speaker override takes precedence over pan mode, and pan mode over the numeric Pan.
			// Only the numeric Pan goes through MathUtil.Wrap with bounds 0 and 360 before the
			// short cast.
			if (SpeakerOverride)
				pan = (int)Speaker;
			else if (PanMode != VolumePanMode.Direct)
				pan = (int)PanMode;
			else
				pan = MathUtil.Wrap(Pan, 0, 360);

			toneBase.Pan = (short)pan;
			toneBase.ADSR1 = ADSR.ADSR1;
			toneBase.ADSR2 = ADSR.ADSR2;

			// Scaling sets bit 2 for 20 percent, bit 4 for 50 percent, and both bits (6) for 100
			// percent; None and any unlisted value leave them clear.
			switch (PriorityScaling)
			{
				case PriorityScaling.Scale20Percent:
					toneBase.Flags |= 2;
					break;
				case PriorityScaling.Scale50Percent:
					toneBase.Flags |= 4;
					break;
				case PriorityScaling.Scale100Percent:
					toneBase.Flags |= 6;
					break;
				case PriorityScaling.None:
				default:
					break;
			}

			switch (EffectsRouting)
			{
				// Wet sets bits 1 and 16, WetAndDry sets only bit 1, and Dry or any unlisted value
				// sets neither.
				case EffectsRouting.Wet:	// [TTP 13972]
					toneBase.Flags |= 1 | 16;
					break;
				case EffectsRouting.WetAndDry:
					toneBase.Flags |= 1;
					break;
				case EffectsRouting.Dry:	// [TTP 13249]
				default:
					break;
			}

			if (KeepVoice)
				toneBase.Flags |= 32;

			if (CenterOnly)
				toneBase.Flags |= 1024;

			if (SendToLFE)
				toneBase.Flags |= 512;

			// Bit 256 is set exactly when GetAdvancedPacketSize reports packets, so the flag
			// agrees with what WritePayload emits for the same platform.
			if (GetAdvancedPacketSize(platform) > 0)
				toneBase.Flags |= 256;
		}

		/// <summary>
		/// Writes one packet per filter whose type is not None, then one for distortion, and
		/// returns the count so WritePayload can decide on the terminator. Each packet header
		/// carries its type id and its own marshalled size.
		/// </summary>
		protected virtual int WriteAdvancedPackets(Stream payloadStream, bool byteSwap)
		{
			int writtenPackets = 0;
			for (int i = 0; i < m_filters.Length; ++i)
			{
				IirFilter filter = m_filters[i];
				if (filter.Type != IirFilterType.None)
				{
					Runtime.APIIRFilterSet filterSet = new Runtime.APIIRFilterSet();
					filterSet.PacketHeader.TypeID = 1;
					filterSet.PacketHeader.Size = (uint)Marshal.SizeOf(typeof(Runtime.APIIRFilterSet));
					filterSet.Band = (ushort)i;
					filterSet.Cutoff = filter.Cutoff;
					// The single Resonance field carries whichever parameter the filter type uses.
					// Low, high and all pass use resonance; band pass, notch and peaking use
					// bandwidth. Shelves use slope divided by 12, so a slope of 12 gives 1.0 and 6
					// gives 0.5.
					switch (filter.Type)
					{
						case IirFilterType.LowPass:
						case IirFilterType.HighPass:
						case IirFilterType.AllPass:
							filterSet.Resonance = filter.Resonance;
							break;
						case IirFilterType.BandPass:
						case IirFilterType.Notch:
						case IirFilterType.Peaking:
							filterSet.Resonance = filter.Bandwidth;
							break;
						case IirFilterType.LowShelf:
						case IirFilterType.HighShelf:
							filterSet.Resonance = filter.Slope / 12.0f;
							break;
						case IirFilterType.None:
							break;
					}
					// Gain goes from decibels to a linear amplitude factor: 0 dB gives 1.0, 6 dB
					// about 1.995, and -20 dB gives 0.1.
					filterSet.Gain = (float)Math.Pow(10.0, filter.Gain / 20.0f);
					filterSet.Type = (int)filter.Type;

					MarshalUtil.Write(payloadStream, filterSet, byteSwap);

					++writtenPackets;
				}
			}

			if (Distortion)
			{
				Runtime.APDistortionSet distortionSet = new Runtime.APDistortionSet();
				distortionSet.PacketHeader.TypeID = 2;
				distortionSet.PacketHeader.Size = (uint)Marshal.SizeOf(typeof(Runtime.APDistortionSet));
				distortionSet.Flags = 1;
				// Drive uses the same decibel-to-linear conversion, so the clamped range -24..96
				// becomes about 0.063 up to about 63096.
				distortionSet.Drive = (float)Math.Pow(10.0, DistortionDrive / 20.0f);
				distortionSet.OutputGain = 1.0f;		// always 0dB

				MarshalUtil.Write(payloadStream, distortionSet, byteSwap);

				++writtenPackets;
			}
			return writtenPackets;
		}

		/// <summary>
		/// Writes child elements in a fixed order that ReadXmlSub reads back one at a time. An
		/// element added here must be added at the same position, under the same version test, in
		/// ReadXmlSub, or every later element is misread.
		/// </summary>
		protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
		{
			int volumeMode = (int)VolumeMode;
			// For files older than 1.21 the mode value is raised to at least -37, so any lower
			// mode is written as -37.
			if (fileVersion < new Version(1, 21))
				volumeMode = Math.Max(volumeMode, -37);
			writer.WriteElementString("volume-mode", volumeMode.ToString());

			writer.WriteElementString("volume", Volume.ToString());

			int panMode = (int)PanMode;
			if (fileVersion < new Version(1, 21))
				panMode = Math.Max(panMode, -37);
			writer.WriteElementString("pan-mode", panMode.ToString());

			writer.WriteElementString("pan", Pan.ToString());
			writer.WriteElementString("priority", Priority.ToString());
			writer.WriteElementString("keep-voice", KeepVoice.ToString());
			writer.WriteElementString("effects-routing", EffectsRouting.ToString());
			writer.WriteElementString("priority-scaling", PriorityScaling.ToString());
			writer.WriteElementString("adsr", ADSR.ToString());
			// Distortion and filter elements exist only from version 1.2. The constant
			// distortion-gain of 1.0 is written only for versions from 1.2 up to, but not
			// including, 1.15.
			if (fileVersion >= new Version(1, 2))
			{
				writer.WriteElementString("distortion", Distortion.ToString());
				writer.WriteElementString("distortion-drive", DistortionDrive.ToString(CultureInfo.InvariantCulture));
				if (fileVersion < new Version(1, 15))	// Dropped because it didn't allow gains > 0 dB
				{
					const float FilterGainDefault = 1.0f;
					writer.WriteElementString("distortion-gain", FilterGainDefault.ToString());
				}
				for (int i = 0; i < m_filters.Length; ++i)
					WriteFilterXml(m_filters[i], writer);
			}
			if (fileVersion >= new Version(1, 8))
			{
				writer.WriteElementString("center-only", CenterOnly.ToString());
				writer.WriteElementString("send-to-lfe", SendToLFE.ToString());
			}
			if (fileVersion >= new Version(1, 11))
			{
				writer.WriteElementString("speaker-override", SpeakerOverride.ToString());
				writer.WriteElementString("speaker", Speaker.ToString());
			}
		}

		/// <summary>
		/// Writes every field whatever the filter type, using the invariant culture so the decimal
		/// separator does not depend on locale.
		/// </summary>
		private static void WriteFilterXml(IirFilter filter, XmlWriter writer)
		{
			writer.WriteStartElement("filter");
			writer.WriteElementString("type", filter.Type.ToString());
			writer.WriteElementString("cutoff", filter.Cutoff.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("resonance", filter.Resonance.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("bandwidth", filter.Bandwidth.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("slope", filter.Slope.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("gain", filter.Gain.ToString(CultureInfo.InvariantCulture));
			writer.WriteFullEndElement();
		}

		/// <summary>
		/// Assigns the backing fields directly, so loaded values skip the setters' clamps and raise
		/// no PropertySet events. Each ReadElement call expects the element that WriteXmlSub wrote
		/// at that position.
		/// </summary>
		protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
		{
			m_volumeMode = (VolumePanMode)Int32.Parse(XmlUtil.ReadElement(reader, "volume-mode"));
			m_volume = Int32.Parse(XmlUtil.ReadElement(reader, "volume"));
			m_panMode = (VolumePanMode)Int32.Parse(XmlUtil.ReadElement(reader, "pan-mode"));
			m_pan = Int32.Parse(XmlUtil.ReadElement(reader, "pan"));
			m_priority = Int32.Parse(XmlUtil.ReadElement(reader, "priority"));
			m_keepVoice = Boolean.Parse(XmlUtil.ReadElement(reader, "keep-voice"));
			m_effectsRouting = (EffectsRouting)Enum.Parse(typeof(EffectsRouting), XmlUtil.ReadElement(reader, "effects-routing"));
			m_priorityScaling = (PriorityScaling)Enum.Parse(typeof(PriorityScaling), XmlUtil.ReadElement(reader, "priority-scaling"));
			m_ADSR = Banks.ADSR.Parse(XmlUtil.ReadElement(reader, "adsr"));
			if (fileVersion >= new Version(1, 2))
			{
				m_distortion = Boolean.Parse(XmlUtil.ReadElement(reader, "distortion"));
				m_distortionDrive = XmlUtil.ParseFloat(XmlUtil.ReadElement(reader, "distortion-drive"));
				if (fileVersion < new Version(1, 15))	// Dropped because it didn't allow gains > 0 dB
				{
					// Read only to step past the element; the value is discarded.
					XmlUtil.ReadElement(reader, "distortion-gain");
				}
				for (int i = 0; i < m_filters.Length; ++i)
					m_filters[i] = ReadFilterXml(reader);
			}
			if (fileVersion >= new Version(1, 8))
			{
				m_centerOnly = Boolean.Parse(XmlUtil.ReadElement(reader, "center-only"));
				m_sendToLfe = Boolean.Parse(XmlUtil.ReadElement(reader, "send-to-lfe"));
			}
			if (fileVersion >= new Version(1, 11))
			{
				m_speakerOverride = Boolean.Parse(XmlUtil.ReadElement(reader, "speaker-override"));
				m_speaker = (Speaker)Enum.Parse(typeof(Speaker), XmlUtil.ReadElement(reader, "speaker"));
			}
		}

		/// <summary>
		/// Expects exactly the six children in the order WriteFilterXml writes them, wrapped in a
		/// filter element.
		/// </summary>
		private static IirFilter ReadFilterXml(XmlReader reader)
		{
			IirFilter filter = new IirFilter();
			XmlUtil.ReadStartElement(reader, "filter");
			filter.Type = (IirFilterType)Enum.Parse(typeof(IirFilterType), XmlUtil.ReadElement(reader, "type"));
			filter.Cutoff = XmlUtil.ParseFloat(XmlUtil.ReadElement(reader, "cutoff"));
			filter.Resonance = XmlUtil.ParseFloat(XmlUtil.ReadElement(reader, "resonance"));
			filter.Bandwidth = XmlUtil.ParseFloat(XmlUtil.ReadElement(reader, "bandwidth"));
			filter.Slope = XmlUtil.ParseFloat(XmlUtil.ReadElement(reader, "slope"));
			filter.Gain = XmlUtil.ParseFloat(XmlUtil.ReadElement(reader, "gain"));
			XmlUtil.ReadEndElement(reader, "filter");
			return filter;
		}
	}
}
