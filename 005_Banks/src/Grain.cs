/*
 * Base for every grain in a sound. It keeps the owning Sound, a non-negative Delay, and the XML
 * and export framework that subclasses plug into. WriteXml and ReadXml frame a grain element with
 * type and delay attributes and pass the body to WriteXmlSub and ReadXmlSub; Clone reuses that
 * pair by writing to a string and reading it back. Export fills an SFXGrain2 record either inline
 * through SetSFXGrain2 or, when GetPayloadSize is non-zero, by pointing the opcode at bytes
 * written by WritePayload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Utilities;

namespace Banks
{
	public abstract class Grain : PropertyOwnerBase, IDisposable
	{
		public Grain() {}

		/// <summary>
		/// Serializes using the running assembly's version as the file version, so every
		/// version-gated element is included, then parses the text back into a new instance. The
		/// copy has no Sound, because ReadXml never assigns one.
		/// </summary>
		public Grain Clone()
		{
			Version requestedVersion = Assembly.GetExecutingAssembly().GetName().Version;

			IList<Waveform> waveforms = null;
			IList<StreamRef> streams = null;
			if (Bank != null)
			{
				waveforms = Bank.Waveforms;
				streams = Bank.Streams;
			}
			string xml = null;
			using (StringWriter buffer = new StringWriter())
			{
				using (XmlTextWriter writer = new XmlTextWriter(buffer))
				{
					WriteXml(writer, requestedVersion, waveforms, streams);
					xml = buffer.ToString();
				}
			}

			XmlReaderSettings readerSettings = new XmlReaderSettings();
			readerSettings.ConformanceLevel = ConformanceLevel.Fragment;
			readerSettings.IgnoreWhitespace = true;
			using (XmlReader reader = XmlReader.Create(new StringReader(xml), readerSettings))
			{
				// Moves the reader onto the grain element; ReadXml returns null unless it is
				// positioned there.
				reader.Read();
				return Grain.ReadXml(reader, requestedVersion, waveforms, streams);
			}
		}

		/// <summary>
		/// Null while the grain is not attached to a Sound.
		/// </summary>
		public Bank Bank
		{
			get
			{
				return (m_sound == null) ? null : m_sound.Bank;
			}
		}

		public Sound Sound
		{
			get { return m_sound; }
			internal set { m_sound = value; }
		}

		private Sound m_sound;

		public virtual void Dispose() {}
		public virtual bool HasRef(IAsset asset) { return false; }
		public virtual void SwapRefs(IAsset oldAsset, IAsset newAsset) {}

		[DefaultValue(0)]
		public int Delay
		{
			get
			{
				return m_delay;
			}
			set
			{
				value = Math.Max(value, 0);
				SetProperty("Delay", ref m_delay, value);
			}
		}

		private int m_delay;

		[field:NonSerialized]
		public event EventHandler<PropertySetEventArgs> PropertySet;

		/// <summary>
		/// The handler list is copied to a local first, so a subscriber removed between the null
		/// check and the call cannot cause a null invocation.
		/// </summary>
		protected override void OnPropertySet(PropertySetEventArgs e)
		{
			EventHandler<PropertySetEventArgs> handlers = PropertySet;
			if (handlers != null)
				handlers(this, e);
		}

		public void WriteXml(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
		{
			if (Bank != null)
			{
				if (waveforms == null)
					waveforms = Bank.Waveforms;
				if (streams == null)
					streams = Bank.Streams;
			}

			writer.WriteStartElement("grain");

			string grainType = GetType().FullName;
			// Before version 1.3 the LFO grain type is written under a differently cased name, and
			// ReadXml maps it back.
			if (fileVersion < new Version(1, 3) && grainType == "Banks.LfoGrain")
				grainType = "Banks.LFOGrain";

			writer.WriteAttributeString("type", grainType);
			writer.WriteAttributeString("delay", Delay.ToString());
			WriteXmlSub(writer, fileVersion, waveforms, streams);

			writer.WriteFullEndElement();
		}

		/// <summary>
		/// Returns null when the reader is not on a grain element. The type attribute must be a
		/// full type name that Type.GetType can resolve, and that type needs a public parameterless
		/// constructor for Activator. Delay is assigned to the field directly, which skips the
		/// setter's clamp. The reader then moves into the body, and ReadXmlSub must leave it on the
		/// closing grain tag.
		/// </summary>
		public static Grain ReadXml(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
		{
			if (reader.NodeType != XmlNodeType.Element || reader.Name != "grain")
				return null;

			string typeName = reader.GetAttribute("type");
			if (fileVersion < new Version(1, 3) && typeName == "Banks.LFOGrain")
				typeName = "Banks.LfoGrain";

			Type grainType = Type.GetType(typeName);
			if (grainType == null)
				throw new ApplicationException("Unknown grain type: " + typeName);

			Grain grain = (Grain)Activator.CreateInstance(grainType);
			grain.m_delay = Int32.Parse(reader.GetAttribute("delay"));
			reader.Read();
			grain.ReadXmlSub(reader, fileVersion, waveforms, streams);
			XmlUtil.ReadEndElement(reader, "grain");
			return grain;
		}

		protected virtual void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams) {}
		protected virtual void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams) {}

		public virtual void FinishRead() {}

		public virtual int GetPayloadSize(Platform platform) { return 0; }

		public void Export(out Runtime.SFXGrain2 sfxGrain2, Stream payloadStream, Platform platform, int waveformBaseAddr)
		{
			sfxGrain2 = new Runtime.SFXGrain2();
			sfxGrain2.Delay = Delay;
			sfxGrain2.OpcodeData.MicroOp.Type = GetRuntimeType(platform);
			if (GetPayloadSize(platform) == 0)
			{
				SetSFXGrain2(ref sfxGrain2, platform, waveformBaseAddr);

				// PS3 runtime processes args as little-endian
				if (platform == Platform.PS3)
				{
					sbyte temp = sfxGrain2.OpcodeData.MicroOp.Arg0;
					sfxGrain2.OpcodeData.MicroOp.Arg0 = sfxGrain2.OpcodeData.MicroOp.Arg2;
					sfxGrain2.OpcodeData.MicroOp.Arg2 = temp;
				}
			}
			else
			{
				// Only the low 24 bits of the payload offset are ORed into the opcode: position
				// 0x1234567 is stored as 0x234567.
				long payloadPosition = payloadStream.Position;
				sfxGrain2.OpcodeData.Opcode |= (uint)(payloadPosition & 0xffffff);

				WritePayload(payloadStream, platform, waveformBaseAddr);
			}
		}

		protected virtual void SetSFXGrain2(ref Runtime.SFXGrain2 sfxGrain2, Platform platform, int waveformBaseAddr) { }
		protected virtual void WritePayload(Stream payloadStream, Platform platform, int waveformBaseAddr) { }

		public abstract byte GetRuntimeType(Platform platform);
	}
}
