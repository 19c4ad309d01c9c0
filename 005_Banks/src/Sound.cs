/*
 * Keeps one sound's settings and the ordered list of grains it plays. The constructor hooks the
 * grain list's events so that a grain added to the list, or put in place of another, gets this
 * sound as its owner. Its property changes then come back as GrainPropertySet, and removing or
 * clearing grains undoes this. Export packs the settings into the runtime SFX2 record. WriteXml
 * and ReadXml store the settings as a fixed sequence of elements, which the two methods must keep
 * in the same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Pridaren.Collections;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Utilities;

namespace Banks
{
	/// <summary>
	/// A sound of the bank: its playback settings and the grains it plays in order. Changes to
	/// the sound and to its grains are raised as events, which the bank passes on.
	/// </summary>
	public class Sound : PropertyOwnerBase
	{
		/// <summary>
		/// Set only from inside the assembly, by the bank that holds the sound.
		/// </summary>
		private Bank m_bank;
		private string m_name = "";
		private Guid m_guid = Guid.NewGuid();
		private string m_comment = "";
		private int m_volume = 127;
		private int m_pan;
		private int m_volumeGroup;
		private bool m_voiceLimit;
		private bool m_hide;
		private bool m_smartPan;
		/// <summary>
		/// Indexed 0 to 3 when the sound is written to or read from XML.
		/// </summary>
		private UserData m_userData;
		private int m_instanceLimit = 1;
		private InstanceLimitMode m_instanceLimitMode = InstanceLimitMode.None;
		private bool m_calcLooping = true;
		private LoopState m_looping = LoopState.NotLooping;
		private readonly GrainList m_grains = new GrainList();

		public event EventHandler<PropertySetEventArgs> PropertySet;
		public event EventHandler<PropertySetEventArgs> GrainPropertySet;
		public event EventHandler<ElementEventArgs<Grain>> GrainInserted;
		public event EventHandler<ElementEventArgs<Grain>> GrainRemoved;
		public event EventHandler<ElementChangedEventArgs<Grain>> GrainChanged;
		public event EventHandler GrainsCleared;

		public Sound()
		{
			// Ownership is taken in the Inserting handler; the public event is raised from
			// Inserted.
			m_grains.ElementInserting += (s, e) => Own(e.Element);
			m_grains.ElementInserted += (s, e) => Raise(GrainInserted, e);
			m_grains.ElementRemoving += (s, e) => Disown(e.Element);
			m_grains.ElementRemoved += (s, e) => Raise(GrainRemoved, e);
			// On replacement the old grain stops forwarding its property changes before the new
			// grain starts.
			m_grains.ElementChanging += (s, e) => { Disown(e.OldElement); Own(e.NewElement); };
			m_grains.ElementChanged += (s, e) => Raise(GrainChanged, e);
			// This handler walks m_grains, so it has to run while the grains are still in the
			// list.
			m_grains.Clearing += (s, e) => { foreach (Grain grain in m_grains) Disown(grain); };
			m_grains.Cleared += (s, e) => Raise(GrainsCleared, e);
		}

		[Browsable(false)]
		public Bank Bank
		{
			get { return m_bank; }
			internal set { m_bank = value; }
		}

		[Browsable(false)]
		public GrainList Grains { get { return m_grains; } }

		[Browsable(false)]
		public Guid Guid { get { return m_guid; } }

		/// <summary>Gives the sound a new Guid, so it differs from a copy's.</summary>
		public void ResetGuid()
		{
			m_guid = Guid.NewGuid();
		}

		public string Name
		{
			get { return m_name; }
			set { SetProperty("Name", ref m_name, value); }
		}

		[DefaultValue("")]
		public string Comment
		{
			get { return m_comment; }
			set { SetProperty("Comment", ref m_comment, value); }
		}

		[DefaultValue(127)]
		public int Volume
		{
			get { return m_volume; }
			// The clamped value is what gets stored and reported; setting 200 stores 127.
			set { SetProperty("Volume", ref m_volume, MathUtil.Clamp(value, 0, 127)); }
		}

		[DefaultValue(0)]
		public int Pan
		{
			get { return m_pan; }
			// Out-of-range values are clamped, not wrapped: -10 becomes 0 and 400 becomes 359.
			set { SetProperty("Pan", ref m_pan, MathUtil.Clamp(value, 0, 359)); }
		}

		[DefaultValue(0)]
		public int VolumeGroup
		{
			get { return m_volumeGroup; }
			set { SetProperty("VolumeGroup", ref m_volumeGroup, MathUtil.Clamp(value, 0, 127)); }
		}

		[DefaultValue(false)]
		public bool VoiceLimit
		{
			get { return m_voiceLimit; }
			set { SetProperty("VoiceLimit", ref m_voiceLimit, value); }
		}

		[DefaultValue(false)]
		public bool Hide
		{
			get { return m_hide; }
			set { SetProperty("Hide", ref m_hide, value); }
		}

		[DefaultValue(false)]
		public bool SmartPan
		{
			get { return m_smartPan; }
			set { SetProperty("SmartPan", ref m_smartPan, value); }
		}

		public UserData UserData
		{
			get { return m_userData; }
			set { SetProperty("UserData", ref m_userData, value); }
		}

		[DefaultValue(1)]
		public int InstanceLimit
		{
			get { return m_instanceLimit; }
			// The lower bound is 1, so a sound always allows at least one instance.
			set { SetProperty("InstanceLimit", ref m_instanceLimit, MathUtil.Clamp(value, 1, 127)); }
		}

		[DefaultValue(InstanceLimitMode.None)]
		public InstanceLimitMode InstanceLimitMode
		{
			get { return m_instanceLimitMode; }
			set { SetProperty("InstanceLimitMode", ref m_instanceLimitMode, value); }
		}

		/// <summary>When set, whether the sound loops is worked out from its grains.</summary>
		[DefaultValue(true)]
		public bool CalcLooping
		{
			get { return m_calcLooping; }
			set { SetProperty("CalcLooping", ref m_calcLooping, value); }
		}

		[DefaultValue(LoopState.NotLooping)]
		public LoopState Looping
		{
			get { return m_looping; }
			set { SetProperty("Looping", ref m_looping, value); }
		}

		/// <summary>
		/// Loops as set, or, with CalcLooping, when a grain starts a loop or plays a looping
		/// waveform.
		/// </summary>
		private bool Loops
		{
			get
			{
				// The stored Looping value counts only when CalcLooping is off.
				if (!m_calcLooping)
					return m_looping == LoopState.Looping;
				// Returns true at the first loop-start grain or looping waveform. An empty grain
				// list gives false.
				foreach (Grain grain in m_grains)
				{
					var waveformGrain = grain as WaveformGrain;
					if (grain is LoopStartGrain || (waveformGrain != null && waveformGrain.Waveform != null && waveformGrain.Waveform.Looping))
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// The byte casts rely on the setters' clamps to 0..127. ReadXml assigns the fields
		/// directly, without those clamps.
		/// </summary>
		public void Export(out Runtime.SFX2 sfx)
		{
			sfx = new Runtime.SFX2();
			sfx.Vol = (byte)Volume;
			sfx.VolGroup = (byte)VolumeGroup;
			sfx.Pan = (short)Pan;
			// In an unchecked context a count above 255 keeps only the low byte; 256 grains would
			// give 0.
			sfx.NumGrains = (byte)m_grains.Count;
			sfx.InstanceLimit = (byte)InstanceLimit;
			int flags = 0;
			if (Loops) flags |= Runtime.SFX_FLAG_LOOPS;
			if (VoiceLimit) flags |= Runtime.SFX_FLAG_V_LIMIT;
			if (SmartPan) flags |= Runtime.SFX_FLAG_PAN_ADJUST;
			// Any mode other than None sets the limit flag. StopOldest and StopSoftest each add
			// their own kill flag, so StopOldest gives INSTANCE_LIMIT | KILL_OLDEST.
			if (InstanceLimitMode != InstanceLimitMode.None) flags |= Runtime.SFX_FLAG_INSTANCE_LIMIT;
			if (InstanceLimitMode == InstanceLimitMode.StopOldest) flags |= Runtime.SFX_FLAG_KILL_OLDEST;
			if (InstanceLimitMode == InstanceLimitMode.StopSoftest) flags |= Runtime.SFX_FLAG_KILL_SOFTEST;
			if (Hide) flags |= Runtime.SFX_FLAG_HIDE;
			sfx.Flags = (ushort)flags;
		}

		public void WriteXml(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
		{
			writer.WriteStartElement("sound");
			writer.WriteElementString("name", m_name);
			writer.WriteElementString("guid", m_guid.ToString());
			writer.WriteElementString("comment", m_comment);
			writer.WriteElementString("volume", m_volume.ToString());
			writer.WriteElementString("pan", m_pan.ToString());
			writer.WriteElementString("volume-group", m_volumeGroup.ToString());
			writer.WriteElementString("voice-limit", m_voiceLimit.ToString());
			writer.WriteElementString("hide", m_hide.ToString());
			writer.WriteElementString("smart-pan", m_smartPan.ToString());
			// Four same-named elements are written, and their order carries the index.
			for (int i = 0; i < 4; i++)
				writer.WriteElementString("user-data", m_userData[i].ToString());
			writer.WriteElementString("instance-limit", m_instanceLimit.ToString());
			writer.WriteElementString("instance-limit-mode", m_instanceLimitMode.ToString());
			writer.WriteElementString("calc-looping", m_calcLooping.ToString());
			writer.WriteElementString("looping", m_looping.ToString());
			writer.WriteStartElement("grains");
			foreach (Grain grain in m_grains)
				grain.WriteXml(writer, fileVersion, waveforms, streams);
			// Writes an explicit end tag even when there are no grains, which matches the separate
			// start and end reads in ReadXml.
			writer.WriteFullEndElement();
			writer.WriteFullEndElement();
		}

		/// <summary>Reads a sound element; returns null when the reader is not on one.</summary>
		public static Sound ReadXml(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
		{
			// Returning null rather than throwing lets a caller read sounds in a loop until one is
			// absent, as this method does with grains.
			if (reader.NodeType != XmlNodeType.Element || reader.Name != "sound")
				return null;
			// Moves past the sound start tag to the first child element.
			reader.Read();
			// The new Sound's own Guid is replaced from the file just below. Fields are set
			// directly, so no PropertySet events fire while loading.
			var sound = new Sound();
			sound.m_name = XmlUtil.ReadElement(reader, "name");
			sound.m_guid = new Guid(XmlUtil.ReadElement(reader, "guid"));
			sound.m_comment = XmlUtil.ReadElement(reader, "comment");
			sound.m_volume = int.Parse(XmlUtil.ReadElement(reader, "volume"));
			sound.m_pan = int.Parse(XmlUtil.ReadElement(reader, "pan"));
			sound.m_volumeGroup = int.Parse(XmlUtil.ReadElement(reader, "volume-group"));
			sound.m_voiceLimit = bool.Parse(XmlUtil.ReadElement(reader, "voice-limit"));
			sound.m_hide = bool.Parse(XmlUtil.ReadElement(reader, "hide"));
			sound.m_smartPan = bool.Parse(XmlUtil.ReadElement(reader, "smart-pan"));
			for (int i = 0; i < 4; i++)
				sound.m_userData[i] = uint.Parse(XmlUtil.ReadElement(reader, "user-data"));
			sound.m_instanceLimit = int.Parse(XmlUtil.ReadElement(reader, "instance-limit"));
			sound.m_instanceLimitMode = (InstanceLimitMode)Enum.Parse(typeof(InstanceLimitMode), XmlUtil.ReadElement(reader, "instance-limit-mode"));
			sound.m_calcLooping = bool.Parse(XmlUtil.ReadElement(reader, "calc-looping"));
			sound.m_looping = (LoopState)Enum.Parse(typeof(LoopState), XmlUtil.ReadElement(reader, "looping"));
			XmlUtil.ReadStartElement(reader, "grains");
			Grain grain;
			// Add goes through m_grains, so the handlers hooked in the constructor own each loaded
			// grain.
			while ((grain = Grain.ReadXml(reader, fileVersion, waveforms, streams)) != null)
				sound.m_grains.Add(grain);
			XmlUtil.ReadEndElement(reader, "grains");
			XmlUtil.ReadEndElement(reader, "sound");
			return sound;
		}

		public override string ToString()
		{
			return m_name;
		}

		protected override void OnPropertySet(PropertySetEventArgs e)
		{
			Raise(PropertySet, e);
		}

		/// <summary>
		/// Own and Disown mirror each other, so a grain forwards changes only to the sound that
		/// currently holds it.
		/// </summary>
		private void Own(Grain grain)
		{
			grain.Sound = this;
			grain.PropertySet += grain_PropertySet;
		}

		private void Disown(Grain grain)
		{
			grain.PropertySet -= grain_PropertySet;
			grain.Sound = null;
		}

		/// <summary>
		/// Passes on the grain as sender, so listeners can tell which grain changed.
		/// </summary>
		private void grain_PropertySet(object sender, PropertySetEventArgs e)
		{
			if (GrainPropertySet != null)
				GrainPropertySet(sender, e);
		}

		private void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
		{
			if (handler != null)
				handler(this, e);
		}

		private void Raise(EventHandler handler, EventArgs e)
		{
			if (handler != null)
				handler(this, e);
		}
	}
}
