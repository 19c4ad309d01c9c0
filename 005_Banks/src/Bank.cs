/*
 * Bank holds a bank's settings and three owned collections (sounds, waveforms and streams). It
 * keeps each item's Bank back-reference and event subscriptions in step with list changes, and
 * re-raises item and grain events as bank-level events. It saves and loads itself as XML, with
 * some elements gated by file version. Loading reads settings, then waveforms, then streams, then
 * sounds, then a per-grain FinishRead step, because sounds are parsed against the already-loaded
 * asset lists. Cloning round-trips the settings and sounds through an XML fragment, while
 * waveforms and streams are copied through their copy constructors. Export fills a runtime block
 * header from the settings and item counts.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;

using Pridaren.Editors.PropertyEditing;
using Pridaren.Collections;


namespace Banks
{
    /// <summary>
    /// Setters route through the base class's SetProperty, and OnPropertySet forwards the base
    /// class's notifications to the PropertySet event; list and item changes arrive through the
    /// handlers that Watch attaches.
    /// </summary>
    public class Bank : PropertyOwnerBase, ICloneable
    {
        /// <summary>
        /// The minimum fixed memory allocation.
        /// </summary>
        private const uint kMinAddr = 0x5040;

        /// <summary>
        /// The minimum page size.
        /// </summary>
        private const uint kMinPage = 0x40;

        /// <summary>
        /// The default fixed memory address.
        /// </summary>
        private const uint kDefaultAddr = 0x5040;

        /// <summary>
        /// Public constructor.
        /// </summary>
        public Bank()
        {
            // Waveforms are registered first and streams second, and Assets exposes this combined
            // view of the two live lists.
            m_assets.AddList(m_waveforms);
            m_assets.AddList(m_streams);

            // The lists are still empty here, so only the list-level handlers are attached; every
            // later Add, including those made by ReadXml and the copy constructor, then passes
            // through the inserting handlers that set Bank and subscribe to the item.
            Watch();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="bank"></param>
        public Bank(Bank bank) : this()
        {
            // copy everything but the actual waveforms/streams
            Version executingVersion = Assembly.GetExecutingAssembly().GetName().Version;
            // The executing version is used for both writing and reading, so every version-gated
            // element is present in the fragment and is read back.
            string xmlBuffer = null;
            using (StringWriter buf = new StringWriter())
            {
                using (XmlTextWriter bw = new XmlTextWriter(buf))
                {
                    // Only settings and sounds are written, with no enclosing bank element or
                    // version attribute, so the text is a fragment; this is why the reader below
                    // uses ConformanceLevel.Fragment.
                    bank.WriteBankXml(bw, executingVersion);
                    bank.WriteSoundsXml(bw, executingVersion);
                    xmlBuffer = buf.ToString();
                }
            }

            // copy waveforms and streams
            foreach (Waveform w in bank.Waveforms)
            {
                // Each copy is added through the list, so waveforms_ElementInserting points its
                // Bank at this bank; the copies must exist before ReadSoundsXml, which resolves
                // sounds against this bank's own m_waveforms and m_streams rather than the source
                // bank's lists.
                this.Waveforms.Add(new Waveform(w));
            }
            foreach (StreamRef s in bank.Streams)
            {
                // Added the same way as waveforms, so streams_ElementInserting sets Bank on each
                // copy and watches it.
                this.Streams.Add(new StreamRef(s));
            }

            // finally, add the sound and modified xml
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlBuffer),
                new XmlReaderSettings() { ConformanceLevel = ConformanceLevel.Fragment, IgnoreWhitespace = true }))
            {
                // Settings are assigned straight to the fields, so no PropertySet events fire and
                // the setters' clamping and truncation are not applied.
                ReadBankXml(reader, executingVersion);
                // FinishRead runs after the sounds are read, as in ReadXml, so grains of copied
                // sounds get that post-parse step.
                ReadSoundsXml(reader, executingVersion);
                FinishRead();
            }
        }

        #region ICloneable Members

        public object Clone()
        {
            // A deep copy: the new bank gets new waveform and stream objects and sounds rebuilt
            // from XML.
            return new Bank(this);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised for changes to the bank's own properties, through OnPropertySet.
        /// </summary>
        public event EventHandler<PropertySetEventArgs> PropertySet;

        /// <summary>
        /// The sound list's events are re-raised with the list as sender, not the bank.
        /// </summary>
        public event EventHandler<ElementEventArgs<Sound>> SoundInserted;
        public event EventHandler<ElementEventArgs<Sound>> SoundRemoved;
        public event EventHandler<ElementChangedEventArgs<Sound>> SoundChanged;
        public event EventHandler SoundsCleared;
        /// <summary>
        /// Raised with the changed Sound as sender.
        /// </summary>
        public event EventHandler<PropertySetEventArgs> SoundPropertySet;

        /// <summary>
        /// Grain events are relayed from each watched Sound, so they only arrive for sounds that
        /// are currently in this bank.
        /// </summary>
        public event EventHandler<ElementEventArgs<Grain>> GrainInserted;
        public event EventHandler<ElementEventArgs<Grain>> GrainRemoved;
        public event EventHandler<ElementChangedEventArgs<Grain>> GrainChanged;
        public event EventHandler GrainsCleared;
        public event EventHandler<PropertySetEventArgs> GrainPropertySet;

        /// <summary>
        /// Relayed from the waveform list; WaveformPropertySet comes from each watched Waveform.
        /// </summary>
        public event EventHandler<ElementEventArgs<Waveform>> WaveformInserted;
        public event EventHandler<ElementEventArgs<Waveform>> WaveformRemoved;
        public event EventHandler<ElementChangedEventArgs<Waveform>> WaveformChanged;
        public event EventHandler WaveformsCleared;
        public event EventHandler<PropertySetEventArgs> WaveformPropertySet;

        /// <summary>
        /// Relayed from the stream list; StreamPropertySet comes from each watched StreamRef.
        /// </summary>
        public event EventHandler<ElementEventArgs<StreamRef>> StreamInserted;
        public event EventHandler<ElementEventArgs<StreamRef>> StreamRemoved;
        public event EventHandler<ElementChangedEventArgs<StreamRef>> StreamChanged;
        public event EventHandler StreamsCleared;
        public event EventHandler<PropertySetEventArgs> StreamPropertySet;

        #endregion

        #region Property Set Handler

        protected override void OnPropertySet(PropertySetEventArgs e)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot leave a null to invoke.
            EventHandler<PropertySetEventArgs> handler = this.PropertySet;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        public void WriteXml(XmlWriter writer)
        {
            // A null version means the current executing version is written.
            WriteXml(writer, null);
        }

        public void WriteXml(XmlWriter writer, Version fileVersion)
        {
            // The bank element is opened before the version check, so an unsupported version
            // throws after the start tag has been written.
            writer.WriteStartElement("bank");

            Version executingVersion = Assembly.GetExecutingAssembly().GetName().Version;

            if (fileVersion == null)
            {
                fileVersion = executingVersion;
            }

            // make sure we aren't trying to write out a file a future version
            if (new Version(fileVersion.Major, fileVersion.Minor) > new Version(executingVersion.Major, executingVersion.Minor))
            {
                throw new ApplicationException("Unsupported file version");
            }

            // ReadXml parses this attribute to decide which version-gated elements it expects.
            writer.WriteAttributeString("version", fileVersion.ToString());

            // The section order must match ReadXml exactly, because the reader consumes the
            // elements in sequence by name.
            WriteBankXml(writer, fileVersion);
            WriteWaveformsXml(writer, fileVersion);
            WriteStreamsXml(writer, fileVersion);
            WriteSoundsXml(writer, fileVersion);

            writer.WriteFullEndElement();
        }

        public void ReadXml(XmlReader reader)
        {
            // The caller must leave the reader positioned on the bank start element itself.
            if (reader.NodeType != XmlNodeType.Element || reader.Name != "bank")
            {
                throw new ApplicationException("Can't read bank file");
            }

            // A missing version attribute makes the Version constructor throw.
            Version currentVersion = new Version(reader.GetAttribute("version"));
            Version executingVersion = Assembly.GetExecutingAssembly().GetName().Version;

            // compare at the minor level, ie. ignore build and revision
            if (new Version(currentVersion.Major, currentVersion.Minor) >
                new Version(executingVersion.Major, executingVersion.Minor))
            {
                throw new ApplicationException(
                    string.Format("File is from a newer version (file format {0}.{1})", currentVersion.Major, currentVersion.Minor));
            }

            ReadBankXml(reader, currentVersion);
            ReadWaveformsXml(reader, currentVersion);
            ReadStreamsXml(reader, currentVersion);
            // Sounds come after waveforms and streams because Sound.ReadXml is given both lists to
            // resolve against.
            ReadSoundsXml(reader, currentVersion);
            // Runs only after every section is loaded, so each grain's post-parse step can see the
            // complete bank.
            FinishRead();
        }

        public void Export(out Runtime.SFXBlock2 block2)
        {
            // A new block is created on every call; nothing is carried over from earlier exports.
            block2 = new Runtime.SFXBlock2();

            // block id: 'SBlk'
            block2.DataID = 1802256979;
            // block version
            block2.Version = 3;

            // flags
            if (!m_fixedAlloc)
            {
                // This flag is set when allocation is not fixed; FixedAddress, PageAlloc and
                // PageSize are not part of this header.
                block2.Flags |= 4;
            }
            if (m_hasNames)
            {
                block2.Flags |= 256;
            }
            if (m_hasUserData)
            {
                block2.Flags |= 512;
            }

            // block id
            block2.BlockID = m_ID.ToUInt();

            // block number
            block2.BlockNum = 0;

            // number of sounds
            block2.NumSounds = (short)Sounds.Count;

            // number of grains
            block2.NumGrains = (short)CountGrains();

            // number of waveforms
            block2.NumWaveforms = (short)Waveforms.Count;
        }

        /// <summary>
        /// A null value fails at the Length check, before SetProperty is reached.
        /// </summary>
        [DefaultValue("")]
        public string Name
        {
            get { return m_name; }
            set
            {
                if (value.Length > 7)
                {
                    // Names are cut to seven characters; for example, "ReverbHall" is stored as
                    // "ReverbH".
                    value = value.Substring(0, 7);
                }

                SetProperty("Name", ref m_name, value);
            }
        }

        public BankId ID
        {
            get { return m_ID; }
            set { SetProperty("ID", ref m_ID, value); }
        }

        /// <summary>
        /// Matches the field's initial value of true.
        /// </summary>
        [DefaultValue(true)]
        public bool HasNames
        {
            get { return m_hasNames; }
            set { SetProperty("HasNames", ref m_hasNames, value); }
        }

        [DefaultValue(false)]
        public bool HasUserData
        {
            get { return m_hasUserData; }
            set { SetProperty("HasUserData", ref m_hasUserData, value); }
        }

        /// <summary>
        /// When this is false, Export sets flag bit 4.
        /// </summary>
        [DefaultValue(false)]
        public bool FixedAlloc
        {
            get { return m_fixedAlloc; }
            set { SetProperty("FixedAlloc", ref m_fixedAlloc, value); }
        }

        /// <summary>
        /// There is no upper bound. Any value below kMinAddr, such as 0, is stored as kMinAddr.
        /// </summary>
        [DefaultValue(kDefaultAddr)]
        public uint FixedAddress
        {
            get { return m_fixedAddress; }
            set
            {
                if (value < kMinAddr)
                {
                    value = kMinAddr;
                }
                SetProperty("FixedAddress", ref m_fixedAddress, value);
            }
        }

        [DefaultValue(false)]
        public bool PageAlloc
        {
            get { return m_pageAlloc; }
            set { SetProperty("PageAlloc", ref m_pageAlloc, value); }
        }

        /// <summary>
        /// Any value below kMinPage, such as 0, is stored as kMinPage; there is no upper bound.
        /// </summary>
        [DefaultValue(1000000L)]
        public uint PageSize
        {
            get { return m_pageSize; }
            set
            {
                if (value < kMinPage)
                {
                    value = kMinPage;
                }
                SetProperty("PageSize", ref m_pageSize, value);
            }
        }

        [DefaultValue("")]
        public string Notes
        {
            get { return m_notes; }
            set { SetProperty("Notes", ref m_notes, value); }
        }

        /// <summary>
        /// The result is the summed platform sizes of all waveforms before the index. For example,
        /// sizes 100, 200 and 50 give 0 for index 0 and 300 for index 2. An index equal to Count
        /// gives the total size.
        /// </summary>
        public uint GetWaveformOffset(int waveformIndex, Platform platform)
        {
            uint offset = 0;
            for (int i = 0; i < waveformIndex; i++)
            {
                offset += (uint)m_waveforms[i].GetSize(platform);
            }
            return offset;
        }

        public uint GetStreamOffset(int streamIndex, Platform platform)
        {
            // Streams are placed after every waveform. For example, with 350 bytes of waveforms
            // and streams of 1000 and 500, index 1 gives 1350.
            uint offset = this.GetWaveformOffset(Waveforms.Count, platform);
            for (int i = 0; i < streamIndex; i++)
            {
                offset += (uint)m_streams[i].GetSize(platform);
            }
            return offset;
        }

        public SoundList Sounds
        {
            get { return m_sounds; }
        }

        public IList<IAsset> Assets
        {
            get { return m_assets; }
        }

        /// <summary>
        /// Returns the live list itself, so changes made through it raise the bank's list events.
        /// </summary>
        public IList<T> GetAssets<T>()
            where T : IAsset
        {
            if (typeof(T) == typeof(Waveform))
            {
                return (IList<T>)m_waveforms;
            }
            if (typeof(T) == typeof(StreamRef))
            {
                return (IList<T>)m_streams;
            }
            // Only Waveform and StreamRef are supported; any other asset type throws.
            throw new ApplicationException("unknown asset type");
        }

        public AssetList<Waveform> Waveforms
        {
            get { return m_waveforms; }
        }

        public AssetList<StreamRef> Streams
        {
            get { return m_streams; }
        }

        /// <summary>
        /// The total number of grains across all sounds, used only by Export.
        /// </summary>
        private int CountGrains()
        {
            int grains = 0;
            foreach (Sound sound in this.Sounds)
            {
                grains += sound.Grains.Count;
            }
            return grains;
        }

        #region Event Handlers

        /// <summary>
        /// Attaches to list-level events and also to every item already present; Unwatch mirrors
        /// this subscription for subscription. Calling Watch twice without Unwatch would deliver
        /// each event twice.
        /// </summary>
        private void Watch()
        {
            m_sounds.ElementInserting += sounds_ElementInserting;
            m_sounds.ElementInserted += sounds_ElementInserted;
            m_sounds.ElementRemoving += sounds_ElementRemoving;
            m_sounds.ElementRemoved += sounds_ElementRemoved;
            m_sounds.ElementChanging += sounds_ElementChanging;
            m_sounds.ElementChanged += sounds_ElementChanged;
            m_sounds.Clearing += sounds_Clearing;
            m_sounds.Cleared += sounds_Cleared;
            foreach (Sound s in m_sounds)
            {
                Watch(s);
            }

            m_waveforms.ElementInserting += waveforms_ElementInserting;
            m_waveforms.ElementInserted += waveforms_ElementInserted;
            m_waveforms.ElementRemoving += waveforms_ElementRemoving;
            m_waveforms.ElementRemoved += waveforms_ElementRemoved;
            m_waveforms.ElementChanging += waveforms_ElementChanging;
            m_waveforms.ElementChanged += waveforms_ElementChanged;
            m_waveforms.Clearing += waveforms_Clearing;
            m_waveforms.Cleared += waveforms_Cleared;
            foreach (Waveform w in m_waveforms)
            {
                Watch(w);
            }

            m_streams.ElementInserting += streams_ElementInserting;
            m_streams.ElementInserted += streams_ElementInserted;
            m_streams.ElementRemoving += streams_ElementRemoving;
            m_streams.ElementRemoved += streams_ElementRemoved;
            m_streams.ElementChanging += streams_ElementChanging;
            m_streams.ElementChanged += streams_ElementChanged;
            m_streams.Clearing += streams_Clearing;
            m_streams.Cleared += streams_Cleared;
            foreach (StreamRef s in m_streams)
            {
                Watch(s);
            }
        }

        private void Unwatch()
        {
            m_sounds.ElementInserting -= sounds_ElementInserting;
            m_sounds.ElementInserted -= sounds_ElementInserted;
            m_sounds.ElementRemoving -= sounds_ElementRemoving;
            m_sounds.ElementRemoved -= sounds_ElementRemoved;
            m_sounds.ElementChanging -= sounds_ElementChanging;
            m_sounds.ElementChanged -= sounds_ElementChanged;
            m_sounds.Clearing -= sounds_Clearing;
            m_sounds.Cleared -= sounds_Cleared;
            foreach (Sound s in m_sounds)
            {
                Unwatch(s);
            }

            m_waveforms.ElementInserting -= waveforms_ElementInserting;
            m_waveforms.ElementInserted -= waveforms_ElementInserted;
            m_waveforms.ElementRemoving -= waveforms_ElementRemoving;
            m_waveforms.ElementRemoved -= waveforms_ElementRemoved;
            m_waveforms.ElementChanging -= waveforms_ElementChanging;
            m_waveforms.ElementChanged -= waveforms_ElementChanged;
            m_waveforms.Clearing -= waveforms_Clearing;
            m_waveforms.Cleared -= waveforms_Cleared;
            foreach (Waveform w in m_waveforms)
            {
                Unwatch(w);
            }

            m_streams.ElementInserting -= streams_ElementInserting;
            m_streams.ElementInserted -= streams_ElementInserted;
            m_streams.ElementRemoving -= streams_ElementRemoving;
            m_streams.ElementRemoved -= streams_ElementRemoved;
            m_streams.ElementChanging -= streams_ElementChanging;
            m_streams.ElementChanged -= streams_ElementChanged;
            m_streams.Clearing -= streams_Clearing;
            m_streams.Cleared -= streams_Cleared;
            foreach (StreamRef s in m_streams)
            {
                Unwatch(s);
            }
        }

        /// <summary>
        /// These six subscriptions are the source of the bank's SoundPropertySet and grain-level
        /// events.
        /// </summary>
        private void Watch(Sound sound)
        {
            sound.PropertySet += sound_PropertySet;
            sound.GrainPropertySet += sound_GrainPropertySet;
            sound.GrainInserted += sound_GrainInserted;
            sound.GrainRemoved += sound_GrainRemoved;
            sound.GrainChanged += sound_GrainChanged;
            sound.GrainsCleared += sound_GrainsCleared;
        }

        private void Unwatch(Sound sound)
        {
            sound.PropertySet -= sound_PropertySet;
            sound.GrainPropertySet -= sound_GrainPropertySet;
            sound.GrainInserted -= sound_GrainInserted;
            sound.GrainRemoved -= sound_GrainRemoved;
            sound.GrainChanged -= sound_GrainChanged;
            sound.GrainsCleared -= sound_GrainsCleared;
        }

        private void Watch(Waveform waveform)
        {
            waveform.PropertySet += waveform_PropertySet;
        }

        private void Unwatch(Waveform waveform)
        {
            waveform.PropertySet -= waveform_PropertySet;
        }

        private void Watch(StreamRef stream)
        {
            stream.PropertySet += stream_PropertySet;
        }

        private void Unwatch(StreamRef stream)
        {
            stream.PropertySet -= stream_PropertySet;
        }
        #endregion

        #region Sound Event Handlers

        void sounds_ElementInserting(object sender, ElementEventArgs<Sound> e)
        {
            // A duplicate Guid among the sounds already in the list is resolved by giving the
            // incoming sound a new one. Because the list is checked before the insert,
            // re-inserting an instance that is already present also resets its Guid.
            Sound sound = e.Element;
            foreach (Sound sndTmp in m_sounds)
            {
                if (sndTmp.Guid == sound.Guid)
                {
                    sound.ResetGuid();
                    break;
                }
            }

            // Ownership is set before the insert completes, so SoundInserted listeners already see
            // Bank pointing here.
            sound.Bank = this;
            Watch(sound);
        }

        void sounds_ElementInserted(object sender, ElementEventArgs<Sound> e)
        {
            // propagate the event
            if (this.SoundInserted != null)
            {
                this.SoundInserted(sender, e);
            }
        }

        void sounds_ElementRemoving(object sender, ElementEventArgs<Sound> e)
        {
            Sound sound = e.Element;
            // The sound is detached and unwatched before it leaves the list, so it raises no
            // further bank events.
            sound.Bank = null;
            Unwatch(sound);
        }

        void sounds_ElementRemoved(object sender, ElementEventArgs<Sound> e)
        {
            // propagate the event
            if (this.SoundRemoved != null)
            {
                this.SoundRemoved(sender, e);
            }
        }

        void sounds_ElementChanging(object sender, ElementChangedEventArgs<Sound> e)
        {
            Sound toInsert = e.NewElement;
            Sound toRemove = e.OldElement;

            // A replacement swaps ownership and subscriptions from the old sound to the new one;
            // unlike insertion, no Guid check is made here.
            toRemove.Bank = null;
            toInsert.Bank = this;

            Unwatch(toRemove);
            Watch(toInsert);
        }

        void sounds_ElementChanged(object sender, ElementChangedEventArgs<Sound> e)
        {
            // propagate the event
            if (this.SoundChanged != null)
            {
                this.SoundChanged(sender, e);
            }
        }

        void sounds_Clearing(object sender, EventArgs e)
        {
            // Runs before the list is emptied, which is why the sounds can still be enumerated to
            // detach them.
            foreach (Sound sound in m_sounds)
            {
                sound.Bank = null;
                Unwatch(sound);
            }
        }

        void sounds_Cleared(object sender, EventArgs e)
        {
            // propagate the event
            if (this.SoundsCleared != null)
            {
                this.SoundsCleared(sender, e);
            }
        }

        /// <summary>
        /// Relayed unchanged, so the sender is the Sound whose property changed.
        /// </summary>
        void sound_PropertySet(object sender, PropertySetEventArgs e)
        {
            // propagate the event
            if (this.SoundPropertySet != null)
            {
                this.SoundPropertySet(sender, e);
            }
        }

        /// <summary>
        /// The sender is whatever object the Sound passes for the grain change.
        /// </summary>
        void sound_GrainPropertySet(object sender, PropertySetEventArgs e)
        {
            // propagate the event
            if (this.GrainPropertySet != null)
            {
                this.GrainPropertySet(sender, e);
            }
        }

        void sound_GrainInserted(object sender, ElementEventArgs<Grain> e)
        {
            // propagate the event
            if (this.GrainInserted != null)
            {
                this.GrainInserted(sender, e);
            }
        }

        void sound_GrainRemoved(object sender, ElementEventArgs<Grain> e)
        {
            // propagate the event
            if (this.GrainRemoved != null)
            {
                this.GrainRemoved(sender, e);
            }
        }

        void sound_GrainChanged(object sender, ElementChangedEventArgs<Grain> e)
        {
            // propagate the event
            if (this.GrainChanged != null)
            {
                this.GrainChanged(sender, e);
            }
        }

        void sound_GrainsCleared(object sender, EventArgs e)
        {
            // propagate the event
            if (this.GrainsCleared != null)
            {
                this.GrainsCleared(sender, e);
            }
        }

        #endregion

        #region Waveform Event Handlers

        void waveforms_ElementInserting(object sender, ElementEventArgs<Waveform> e)
        {
            Waveform waveform = e.Element;
            // Waveforms get no Guid check; they only receive ownership and a PropertySet
            // subscription.
            waveform.Bank = this;
            Watch(waveform);
        }

        void waveforms_ElementInserted(object sender, ElementEventArgs<Waveform> e)
        {
            // propagate the event
            if (this.WaveformInserted != null)
            {
                this.WaveformInserted(sender, e);
            }
        }

        void waveforms_ElementRemoving(object sender, ElementEventArgs<Waveform> e)
        {
            Waveform waveform = e.Element;
            // Detached before removal so the departing waveform stops relaying property changes.
            waveform.Bank = null;
            Unwatch(waveform);
        }

        void waveforms_ElementRemoved(object sender, ElementEventArgs<Waveform> e)
        {
            // propagate the event
            if (this.WaveformRemoved != null)
            {
                this.WaveformRemoved(sender, e);
            }
        }

        void waveforms_ElementChanging(object sender, ElementChangedEventArgs<Waveform> e)
        {
            Waveform toInsert = e.NewElement;
            Waveform toRemove = e.OldElement;

            // The old waveform is detached and the new one attached, mirroring removal followed by
            // insertion.
            toRemove.Bank = null;
            toInsert.Bank = this;

            Unwatch(toRemove);
            Watch(toInsert);
        }

        void waveforms_ElementChanged(object sender, ElementChangedEventArgs<Waveform> e)
        {
            // propagate the event
            if (this.WaveformChanged != null)
            {
                this.WaveformChanged(sender, e);
            }
        }

        void waveforms_Clearing(object sender, EventArgs e)
        {
            // Enumerated before the list empties, so every waveform is detached.
            foreach (Waveform waveform in m_waveforms)
            {
                waveform.Bank = null;
                Unwatch(waveform);
            }
        }

        void waveforms_Cleared(object sender, EventArgs e)
        {
            // propagate the event
            if (this.WaveformsCleared != null)
            {
                this.WaveformsCleared(sender, e);
            }
        }

        void waveform_PropertySet(object sender, PropertySetEventArgs e)
        {
            // propagate the event
            if (this.WaveformPropertySet != null)
            {
                this.WaveformPropertySet(sender, e);
            }
        }

        #endregion

        #region Streams Event Handlers

        void streams_ElementInserting(object sender, ElementEventArgs<StreamRef> e)
        {
            StreamRef stream = e.Element;
            // Like waveforms, streams only receive ownership and a PropertySet subscription.
            stream.Bank = this;
            Watch(stream);
        }

        void streams_ElementInserted(object sender, ElementEventArgs<StreamRef> e)
        {
            // propagate the event
            if (this.StreamInserted != null)
            {
                this.StreamInserted(sender, e);
            }
        }

        void streams_ElementRemoving(object sender, ElementEventArgs<StreamRef> e)
        {
            StreamRef stream = e.Element;
            // Detached before removal so the departing stream stops relaying property changes.
            stream.Bank = null;
            Unwatch(stream);
        }

        void streams_ElementRemoved(object sender, ElementEventArgs<StreamRef> e)
        {
            // propagate the event
            if (this.StreamRemoved != null)
            {
                this.StreamRemoved(sender, e);
            }
        }

        void streams_ElementChanging(object sender, ElementChangedEventArgs<StreamRef> e)
        {
            StreamRef toInsert = e.NewElement;
            StreamRef toRemove = e.OldElement;

            // The old stream is detached and the new one attached.
            toRemove.Bank = null;
            toInsert.Bank = this;

            Unwatch(toRemove);
            Watch(toInsert);
        }

        void streams_ElementChanged(object sender, ElementChangedEventArgs<StreamRef> e)
        {
            // propagate the event
            if (this.StreamChanged != null)
            {
                this.StreamChanged(sender, e);
            }
        }

        void streams_Clearing(object sender, EventArgs e)
        {
            // Enumerated before the list empties, so every stream is detached.
            foreach (StreamRef stream in m_streams)
            {
                stream.Bank = null;
                Unwatch(stream);
            }
        }

        void streams_Cleared(object sender, EventArgs e)
        {
            // propagate the event
            if (this.StreamsCleared != null)
            {
                this.StreamsCleared(sender, e);
            }
        }

        void stream_PropertySet(object sender, PropertySetEventArgs e)
        {
            // propagate the event
            if (this.StreamPropertySet != null)
            {
                this.StreamPropertySet(sender, e);
            }
        }
        #endregion

        #region Write Xml

        private void WriteBankXml(XmlWriter writer, Version fileVersion)
        {
            // ReadBankXml reads these elements back in the same order. Booleans are written as
            // "True" or "False", which Boolean.Parse accepts.
            writer.WriteElementString("name", this.Name);
            writer.WriteElementString("id", this.ID.ToString());
            writer.WriteElementString("includes-names", this.HasNames.ToString());
            writer.WriteElementString("includes-user-data", this.HasUserData.ToString());
            writer.WriteElementString("fixed-alloc", this.FixedAlloc.ToString());
            writer.WriteElementString("fixed-address", this.FixedAddress.ToString());
            writer.WriteElementString("page-alloc", this.PageAlloc.ToString());
            writer.WriteElementString("page-size", this.PageSize.ToString());
            // Notes exist only in format 1.5 and later; writing an older version drops them.
            if (fileVersion >= new Version(1, 5))
            {
                writer.WriteElementString("notes", this.Notes.ToString());
            }
        }

        private void WriteWaveformsXml(XmlWriter writer, Version fileVersion)
        {
            writer.WriteStartElement("waveforms");
            
            foreach (Waveform waveform in m_waveforms)
            {
                // Each waveform writes its own element; ReadWaveformsXml stops at the first node
                // that Waveform.ReadXml does not return as a waveform.
                waveform.WriteXml(writer, fileVersion);
            }

            writer.WriteFullEndElement();
        }

        private void WriteStreamsXml(XmlWriter writer, Version fileVersion)
        {
            // Before 1.13 the whole streams element is left out, so saving in an older format does
            // not keep the streams.
            if (fileVersion >= new Version(1, 13))
            {
                writer.WriteStartElement("streams");

                foreach (StreamRef stream in m_streams)
                {
                    stream.WriteXml(writer, fileVersion);
                }

                writer.WriteFullEndElement();
            }
        }

        private void WriteSoundsXml(XmlWriter writer, Version fileVersion)
        {
            writer.WriteStartElement("sounds");

            foreach (Sound sound in m_sounds)
            {
                // The sound is given both asset lists, so it can write its references to them.
                sound.WriteXml(writer, fileVersion, Waveforms, Streams);
            }

            writer.WriteFullEndElement();
        }

        #endregion

        #region Read Xml

        private void ReadBankXml(XmlReader reader, Version fileVersion)
        {
            // Fields are assigned directly, bypassing the setters: a name longer than seven
            // characters, or an address or page size below its floor, is kept as read.
            m_name = XmlUtil.ReadElement(reader, "name");
            m_ID = new BankId(XmlUtil.ReadElement(reader, "id"));
            m_hasNames = Boolean.Parse(XmlUtil.ReadElement(reader, "includes-names"));
            m_hasUserData = Boolean.Parse(XmlUtil.ReadElement(reader, "includes-user-data"));
            m_fixedAlloc = Boolean.Parse(XmlUtil.ReadElement(reader, "fixed-alloc"));
            // Non-numeric or negative text makes UInt32.Parse throw.
            m_fixedAddress = UInt32.Parse(XmlUtil.ReadElement(reader, "fixed-address"));
            m_pageAlloc = Boolean.Parse(XmlUtil.ReadElement(reader, "page-alloc"));
            m_pageSize = UInt32.Parse(XmlUtil.ReadElement(reader, "page-size"));
            if (fileVersion >= new Version(1, 5))
            {
                // For files before 1.5, m_notes keeps whatever value it already had.
                m_notes = XmlUtil.ReadElement(reader, "notes");
            }
        }

        private void ReadWaveformsXml(XmlReader reader, Version fileVersion)
        {
            XmlUtil.ReadStartElement(reader, "waveforms");

            Waveform waveform;
            // Waveform.ReadXml returns null when no further waveform is found, which ends the
            // loop; each Add passes through waveforms_ElementInserting.
            while((waveform = Waveform.ReadXml(reader, fileVersion)) != null)
            {
                m_waveforms.Add(waveform);
            }

            XmlUtil.ReadEndElement(reader, "waveforms");
        }

        private void ReadStreamsXml(XmlReader reader, Version fileVersion)
        {
            // Files before 1.13 must not contain a streams element; the reader moves straight on
            // to sounds.
            if (fileVersion >= new Version(1, 13))
            {
                XmlUtil.ReadStartElement(reader, "streams");

                StreamRef stream;
                while ((stream = StreamRef.ReadXml(reader, fileVersion)) != null)
                {
                    m_streams.Add(stream);
                }

                XmlUtil.ReadEndElement(reader, "streams");
            }
        }

        private void ReadSoundsXml(XmlReader reader, Version fileVersion)
        {
            XmlUtil.ReadStartElement(reader, "sounds");

            Sound sound;
            // Each Add passes through sounds_ElementInserting, so Guid clashes among the loaded
            // sounds are resolved as they arrive.
            while ((sound = Sound.ReadXml(reader, fileVersion, m_waveforms, m_streams)) != null)
            {
                m_sounds.Add(sound);
            }

            XmlUtil.ReadEndElement(reader, "sounds");
        }

        // more processing that must be done after parsing all the sounds, waveforms, and streams
        private void FinishRead()
        {
            // Every grain of every sound gets the step, including sounds that were already in the
            // bank before this read.
            foreach (Sound sound in this.Sounds)
            {
                foreach (Grain grain in sound.Grains)
                {
                    grain.FinishRead();
                }
            }
        }

        #endregion
        
        #region Member Variables

        /// <summary>
        /// The initial values match the DefaultValue attributes on the properties.
        /// </summary>
        private string m_name = "";
        private BankId m_ID = new BankId();
        private bool m_hasNames = true;
        private bool m_hasUserData = false;
        private bool m_fixedAlloc = false;
        private uint m_fixedAddress = kDefaultAddr;
        private bool m_pageAlloc = false;
        /// <summary>
        /// Matches the PageSize DefaultValue and is well above kMinPage.
        /// </summary>
        private uint m_pageSize = 1000000;
        private string m_notes = "";
        /// <summary>
        /// These list instances are never replaced in the shown code, which the handlers attached
        /// by Watch depend on.
        /// </summary>
        private SoundList m_sounds = new SoundList();
        private AssetList<Waveform> m_waveforms = new AssetList<Waveform>();
        private AssetList<StreamRef> m_streams = new AssetList<StreamRef>();
        /// <summary>
        /// Filled in the constructor with the waveform and stream lists; it is exposed as Assets.
        /// </summary>
        private CompositeList<IAsset> m_assets = new CompositeList<IAsset>();

        #endregion
    }
}
