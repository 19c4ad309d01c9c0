using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using Pridaren.Utilities;

namespace Banks {
    /// <summary>
    /// A grain that contains a stream reference
    /// </summary>
    public class  StreamGrain : AssetGrain {

        public enum StreamQueueMode {
            /// <summary>
            /// Start playing the file immediately on a new channel, regardless of what's
            /// going on.
            /// </summary>
            StartNew = 0,

            /// <summary>
            /// The file is added to the queue of streams playing in this channel. When the
            /// currently playing file finishes, it will automatically cross-fade into this
            /// file. 
            /// </summary>
            Add = 1,

            /// <summary>
            /// When called, the playback of this grain will replace the last one that was added with
            /// StreamQueueMode.Add, and cross-fade into this file. If this grain is called repeatedly,
            /// then it should keep the file queued so that when the initial grain ends, the file will
            /// cross-fade into the next one. The channel will therefore always have a maximum of two files
            /// playing (plus the queued one).
            /// </summary>
            ReplaceLast = 2,

            /// <summary>
            /// Grain is activated as interrupting an already-playing non-complete Stream.
            /// The playback splices from the current Stream to the new Stream seamlessly.
            /// </summary>
            /// <remarks> The Stream must have EditPoints and JumpPoints defined in the
            /// corresponding StreamFile Data.</remarks>
            Transition = 3,
        }

        /// <summary>
        /// The eight volumes and eight modes are indexed together. The XML writer and reader and
        /// the multi-volume packet all assume this count.
        /// </summary>
        public const int kNumVolumes = 8;

        private const int kDefaultVolume = 120;
        private const VolumePanMode kDefaultMode = VolumePanMode.Direct;

        /// <summary>
        /// Offset in bytes from the start of file to the point to begin streaming.
        /// If set to 0 the file is streamed from the very beginning.
        /// </summary>
        private int m_fileOffset;

        /// <summary>
        /// Number of times to loop (optional).
        /// This loops the stream without updating the file offset,
        /// which means that seek grains other than StreamSeekGrain won't
        /// be accurate.
        /// To stop a looping stream, set to 0.
        /// Set to -1 (or negative) for infinte looping.
        /// </summary>
        private int m_loopCount;

        /// <summary>
        /// QueueMode for sequencing multiple Streams in a single channel
        /// </summary>
        private StreamQueueMode m_queueMode;

        /// <summary>
        /// True if a midi file should be played in the background synchronized to this Stream.
        /// </summary>
        private bool m_hasMidiFile;

        /// <summary>
        /// MIDI pitch bend low for midi file (in half tones).
        /// </summary>
        private int m_pitchBendLow;

        /// <summary>
        /// MIDI pitch bend high for midi file (in half tones).
        /// </summary>
        private int m_pitchBendHigh;

        /// <summary>
        /// If set, set the channel volumes to the individual local channel volumes (Below).
        /// </summary>
        private bool m_setChannelVolumes;

        /// <summary>
        /// Volumes that each channel should be set to when the playback begins.
        /// </summary>
        private int[] m_volumes = new int[kNumVolumes];

        /// <summary>
        /// Routing matrix that each output channel volume is directly mapped to.
        /// The values in the matrix are the volume indices that they correspond to.
        /// </summary>
        private VolumePanMode[] m_modes = new VolumePanMode[kNumVolumes];

        #region Constructors

        /// <summary>
        /// Every channel starts at volume 120 in Direct mode, matching the DefaultValue attributes
        /// on the VolumeN and ModeN properties.
        /// </summary>
        public StreamGrain() {
            for( int i = 0; i < m_volumes.Length; ++i )
                m_volumes[i] = kDefaultVolume;

            for( int i = 0; i < m_modes.Length; ++i )
                m_modes[i] = kDefaultMode;
        }

        public StreamGrain( StreamRef stream )
            : this() {
            StreamRef = stream;
        }

        #endregion

        #region Properties

        public StreamRef StreamRef {
            get { return (StreamRef)Asset; }
            set { Asset = value; }
        }

        /// <summary>
        /// Offset in bytes from the start of file to the point to begin streaming.
        /// If set to 0 the file is streamed from the very beginning.
        /// </summary>
        [
        DefaultValue( 0 )
        ]
        public int FileOffset {
            get { return m_fileOffset; }
            // Negative offsets are raised to 0, which means streaming starts at the beginning of
            // the file.
            set { SetProperty( "FileOffset", ref m_fileOffset, Math.Max( value, 0 ) ); }
        }

        /// <summary>
        /// Number of times to loop (optional).
        /// This loops the stream without updating the file offset,
        /// which means that seek grains other than StreamSeekGrain won't
        /// be accurate.
        /// To stop a looping stream, set to 0.
        /// Set to -1 (or negative) for infinte looping.
        /// </summary>
        [
        DefaultValue( 0 )
        ]
        public int LoopCount {
            get { return m_loopCount; }
            // Every negative value becomes -1, so -1 is the single stored form of infinite
            // looping.
            set { SetProperty( "LoopCount", ref m_loopCount, Math.Max( value, -1 ) ); }
        }

        /// <summary>
        /// QueueMode for sequencing multiple Streams in a single channel
        /// </summary>
        [
        DefaultValue( StreamQueueMode.StartNew )
        ]
        public StreamQueueMode QueueMode {
            get { return m_queueMode; }
            set { SetProperty( "QueueMode", ref m_queueMode, value ); }
        }

        /// <summary>
        /// True if a midi file should be played in the background synchronized to this Stream.
        /// </summary>
        [
        DefaultValue( false )
        ]
        public bool HasMidiFile {
            get { return m_hasMidiFile; }
            set { SetProperty( "HasMidiFile", ref m_hasMidiFile, value ); }
        }

        /// <summary>
        /// MIDI pitch bend low for midi file (in half tones).
        /// </summary>
        [
        DefaultValue( 0 )
        ]
        public int PitchBendLow {
            get { return m_pitchBendLow; }
            set { SetProperty( "PitchBendLow", ref m_pitchBendLow, MathUtil.Clamp( value, 0, 127 ) ); }
        }

        /// <summary>
        /// MIDI pitch bend high for midi file (in half tones)..
        /// </summary>
        [
        DefaultValue( 0 )
        ]
        public int PitchBendHigh {
            get { return m_pitchBendHigh; }
            set { SetProperty( "PitchBendHigh", ref m_pitchBendHigh, MathUtil.Clamp( value, 0, 127 ) ); }
        }

        /// <summary>
        /// If set, set the channel volumes to the individual local channel volumes (Below).
        /// </summary>
        [
        DefaultValue( false )
        ]
        public bool SetChannelVolumes {
            get { return m_setChannelVolumes; }
            set { SetProperty( "SetChannelVolumes", ref m_setChannelVolumes, value ); }
        }


        #region local channel volumes

        [
        DefaultValue( kDefaultVolume )
        ]
        public int Volume0 {
            get { return m_volumes[0]; }
            set { SetProperty( "Volume0", ref m_volumes[0], value ); }
        }

        [
        DefaultValue( kDefaultVolume )
        ]
        public int Volume1 {
            get { return m_volumes[1]; }
            set { SetProperty( "Volume1", ref m_volumes[1], value ); }
        }

        [
        DefaultValue( kDefaultVolume )
        ]
        public int Volume2 {
            get { return m_volumes[2]; }
            set { SetProperty( "Volume2", ref m_volumes[2], value ); }
        }

        [
        DefaultValue( kDefaultVolume )
        ]
        public int Volume3 {
            get { return m_volumes[3]; }
            set { SetProperty( "Volume3", ref m_volumes[3], value ); }
        }

        [
        DefaultValue( kDefaultVolume )
        ]
        public int Volume4 {
            get { return m_volumes[4]; }
            set { SetProperty( "Volume4", ref m_volumes[4], value ); }
        }

        [
        DefaultValue( kDefaultVolume )
        ]
        public int Volume5 {
            get { return m_volumes[5]; }
            set { SetProperty( "Volume5", ref m_volumes[5], value ); }
        }

        [
        DefaultValue( kDefaultVolume )
        ]
        public int Volume6 {
            get { return m_volumes[6]; }
            set { SetProperty( "Volume6", ref m_volumes[6], value ); }
        }

        [
        DefaultValue( kDefaultVolume )
        ]
        public int Volume7 {
            get { return m_volumes[7]; }
            set { SetProperty( "Volume7", ref m_volumes[7], value ); }
        }

        public int GetVolume( int i ) {
            return m_volumes[i];
        }

        public void SetVolume( int i, int value ) {
            // Unlike the Volume0..Volume7 setters, SetVolume clamps to 0..127. The index must be
            // 0..7 or the array access throws. The property name passed on is built from the
            // index, so it matches the VolumeN property names.
            SetProperty( "Volume" + i, ref m_volumes[i], MathUtil.Clamp( value, 0, 127 ) );
        }

        #endregion

        #region local channel modes

        [
        DefaultValue( kDefaultMode )
        ]
        public VolumePanMode Mode0 {
            get { return m_modes[0]; }
            set { SetProperty( "Mode0", ref m_modes[0], value ); }
        }

        [
        DefaultValue( kDefaultMode )
        ]
        public VolumePanMode Mode1 {
            get { return m_modes[1]; }
            set { SetProperty( "Mode1", ref m_modes[1], value ); }
        }

        [
        DefaultValue( kDefaultMode )
        ]
        public VolumePanMode Mode2 {
            get { return m_modes[2]; }
            set { SetProperty( "Mode2", ref m_modes[2], value ); }
        }

        [
        DefaultValue( kDefaultMode )
        ]
        public VolumePanMode Mode3 {
            get { return m_modes[3]; }
            set { SetProperty( "Mode3", ref m_modes[3], value ); }
        }

        [
        DefaultValue( kDefaultMode )
        ]
        public VolumePanMode Mode4 {
            get { return m_modes[4]; }
            set { SetProperty( "Mode4", ref m_modes[4], value ); }
        }

        [
        DefaultValue( kDefaultMode )
        ]
        public VolumePanMode Mode5 {
            get { return m_modes[5]; }
            set { SetProperty( "Mode5", ref m_modes[5], value ); }
        }

        [
        DefaultValue( kDefaultMode )
        ]
        public VolumePanMode Mode6 {
            get { return m_modes[6]; }
            set { SetProperty( "Mode6", ref m_modes[6], value ); }
        }

        [
        DefaultValue( kDefaultMode )
        ]
        public VolumePanMode Mode7 {
            get { return m_modes[7]; }
            set { SetProperty( "Mode7", ref m_modes[7], value ); }
        }

        public VolumePanMode GetMode( int i ) {
            return m_modes[i];
        }

        public void SetMode( int i, VolumePanMode mode ) {
            SetProperty( "Mode" + i, ref m_modes[i], mode );
        }

        #endregion

        #endregion



        #region Grain Members

        public override byte GetRuntimeType( Platform platform ) {
            return (byte)Runtime.GrainValue.GRAIN_STREAMING;
        }

        /// <summary>
        /// The payload is the StreamingTone struct plus any advanced packets. This size must match
        /// what WriteParams and WriteAdvancedPackets actually emit.
        /// </summary>
        public override int GetPayloadSize( Platform platform ) {
            return Marshal.SizeOf( typeof( Runtime.StreamingTone ) )
                + GetAdvancedPacketSize( platform );
        }

        protected override int GetAdvancedPacketSize( Platform platform ) {
            int size = base.GetAdvancedPacketSize( platform );

            // Only non-PS2 platforms with a nonzero platform value carry the multi-volume packet.
            // PS2 and the zero platform get just the base size.
            if( platform != Platform.PS2 && platform != 0 ) {
                int oldSize = size;

                if( SetChannelVolumes )
                    size += Marshal.SizeOf( typeof( Runtime.APMultiTrackVolumesSet ) );

                // A closing APHeader is added only when this grain creates the first advanced
                // packet. If the base already reported packets, it is assumed to have counted that
                // header already.
                if( size > oldSize && oldSize == 0 )
                    size += Marshal.SizeOf( typeof( Runtime.APHeader ) ); //footer

            }

            return size;
        }

        protected override void WriteParams( System.IO.Stream payloadStream,
            Platform platform, int waveformBaseAddr ) {
            Runtime.StreamingTone stream = new Runtime.StreamingTone();

            SetToneBase( ref stream.Base, platform );

            int streamIndex = Bank.Streams.IndexOf( StreamRef );

            // The runtime filename field is an address, not a name. It is the waveform base
            // address plus this stream's offset in the bank for the given platform. If StreamRef
            // is not in Bank.Streams, IndexOf returns -1 and that index is passed on.
            stream.filename = (uint)(waveformBaseAddr +
                Bank.GetStreamOffset( streamIndex, platform ));

            // The pitch-bend values fit in a byte because the setters clamp them to 0..127.
            stream.Base.PBLow = (byte)PitchBendLow;
            stream.Base.PBHigh = (byte)PitchBendHigh;

            stream.LoopCount = LoopCount;
            // FileOffset is never negative through the property, so the uint cast keeps its value.
            stream.FileOffset = (uint)this.FileOffset;
            stream.DirectoryGroup = (uint)StreamRef.PathGroup;

            // flags...
            stream.Base.Flags |= (ushort)Runtime.SFXFlags.SFX_STREAMED;

            // Add also marks the stream transient. StartNew sets no queue flag and relies on the
            // default of zero.
            switch( QueueMode ) {
                case StreamQueueMode.Add:
                    stream.StreamFlags |= (uint)Runtime.StreamFlag.STREAMFLAG_ADD |
                        (uint)Runtime.StreamFlag.STREAMFLAG_TRANSIENT;
                    break;

                case StreamQueueMode.ReplaceLast:
                    stream.StreamFlags |= (uint)Runtime.StreamFlag.STREAMFLAG_REPLACE_LAST;
                    break;

                case StreamQueueMode.Transition:
                    stream.StreamFlags |= (uint)Runtime.StreamFlag.STREAMFLAG_TRANSITION;
                    break;

                default:
                    break;
            }

            if( HasMidiFile )
                stream.StreamFlags |= (uint)Runtime.StreamFlag.STREAMFLAG_HAS_MAGIC_MUSIC;

            // Only PS3 output is byte-swapped; every other platform is written in host byte order.
            bool byteSwap = (platform == Platform.PS3);
            MarshalUtil.Write( payloadStream, stream, byteSwap );
        }

        protected override int WriteAdvancedPackets( System.IO.Stream payloadStream, bool byteSwap ) {
            int numPackets = base.WriteAdvancedPackets( payloadStream, byteSwap );

            if( SetChannelVolumes ) {
                Runtime.APMultiTrackVolumesSet set = new Runtime.APMultiTrackVolumesSet();
                set.PacketHeader.TypeID = (uint)Runtime.AdvancedPacketTypes.AP_SET_MULTI_VOLUMES;
                set.PacketHeader.Size = (uint)Marshal.SizeOf( typeof( Runtime.APMultiTrackVolumesSet ) );

                // The track count is fixed at kNumVolumes, so the runtime always receives all
                // eight entries whether or not they differ from the default.
                set.mtv.track_count = kNumVolumes;

                for( int i = 0; i < kNumVolumes; ++i ) {
                    VolumePanMode mode = GetMode( i );

                    // A mode equal to zero means the channel takes its own volume. Any other mode
                    // is written in the volume slot as its enum value, and the stored volume is
                    // ignored.
                    if( mode == 0 )
                        set.mtv.SetVolume( i, (sbyte)MathUtil.Clamp( GetVolume( i ), 0, 127 ) );
                    else
                        set.mtv.SetVolume( i, (sbyte)mode );
                }

                MarshalUtil.Write( payloadStream, set, byteSwap );
                ++numPackets;
            }

            return numPackets;
        }

        protected override void WriteXmlSub( XmlWriter writer, Version fileVersion,
            System.Collections.Generic.IList<Waveform> waveforms,
            System.Collections.Generic.IList<StreamRef> streams ) {
            base.WriteXmlSub( writer, fileVersion, waveforms, streams );

            writer.WriteElementString( "stream-index",
                (streams != null) ? streams.IndexOf( StreamRef ).ToString() : "-1" );
            writer.WriteElementString( "loop-count", LoopCount.ToString() );

            // Version 1.19 stores only a yes/no "queue" flag; any mode other than StartNew is
            // written as true, so Add and Transition cannot survive a round trip through a 1.19
            // file.
            if( fileVersion == new Version( 1, 19 ) )
                writer.WriteElementString( "queue", (QueueMode != StreamQueueMode.StartNew).ToString() );
            else if( fileVersion >= new Version( 1, 20 ) ) {
                writer.WriteElementString( "queue-mode", ((int)QueueMode).ToString() );
                writer.WriteElementString( "has-midi-file", HasMidiFile.ToString() );
            }

            writer.WriteElementString( "pitch-bend-low", PitchBendLow.ToString() );
            writer.WriteElementString( "pitch-bend-high", PitchBendHigh.ToString() );
            writer.WriteElementString( "file-offset", FileOffset.ToString() );


            // Files before 1.20 carry "loop-count" twice, once after the stream index and again
            // after the file offset. Writer and reader must keep both positions in step, because
            // the elements are read in strict order.
            if( fileVersion < new Version( 1, 20 ) )
                writer.WriteElementString( "loop-count", LoopCount.ToString() );


            if( fileVersion >= new Version( 1, 19 ) ) {
                writer.WriteElementString( "set-channel-volumes", SetChannelVolumes.ToString() );

                // Each value is followed by a space, for example "120 120 120 120 120 120 120 120
                // ", which the reader splits back by single spaces.
                string volumeString = "";
                foreach( int volume in m_volumes ) {
                    volumeString += volume;
                    volumeString += " ";
                }
                writer.WriteElementString( "volumes", volumeString );

                string modeString = "";
                foreach( VolumePanMode mode in m_modes ) {
                    modeString += (int)mode;
                    modeString += " ";
                }
                writer.WriteElementString( "modes", modeString );
            }
        }

        protected override void ReadXmlSub( XmlReader reader, Version fileVersion,
            System.Collections.Generic.IList<Waveform> waveforms,
            System.Collections.Generic.IList<StreamRef> streams ) {
            base.ReadXmlSub( reader, fileVersion, waveforms, streams );

            int streamIndex = int.Parse(
                XmlUtil.ReadElement( reader, "stream-index" ) );

            // A stream index of -1, which is what the writer emits when no stream list is given,
            // loads as a null StreamRef.
            if( streamIndex >= 0 )
                StreamRef = streams[streamIndex];
            else
                StreamRef = null;

            // Values read from XML go straight into the fields and bypass the property clamps, so
            // an out-of-range loop count, pitch bend or offset in the file is kept as written.
            m_loopCount = int.Parse(
                XmlUtil.ReadElement( reader, "loop-count" ) );

            // A 1.19 "queue" flag of true is read back as ReplaceLast, not Add, so a grain saved
            // as Add at 1.19 reloads as ReplaceLast.
            if( fileVersion == new Version( 1, 19 ) )
                m_queueMode =
                    bool.Parse( XmlUtil.ReadElement( reader, "queue" ) ) ? StreamQueueMode.ReplaceLast : StreamQueueMode.StartNew;
            else if( fileVersion >= new Version( 1, 20 ) ) {
                m_queueMode = (StreamQueueMode)int.Parse(
                    XmlUtil.ReadElement( reader, "queue-mode" ) );
                m_hasMidiFile = bool.Parse(
                    XmlUtil.ReadElement( reader, "has-midi-file" ) );
            }

            m_pitchBendLow = int.Parse(
                XmlUtil.ReadElement( reader, "pitch-bend-low" ) );

            m_pitchBendHigh = int.Parse(
                XmlUtil.ReadElement( reader, "pitch-bend-high" ) );

            m_fileOffset = int.Parse(
                XmlUtil.ReadElement( reader, "file-offset" ) );


            // The second "loop-count" of a pre-1.20 file overwrites the first one read above, so
            // the later element wins.
            if( fileVersion < new Version( 1, 20 ) )
                m_loopCount = int.Parse(
                    XmlUtil.ReadElement( reader, "loop-count" ) );


            if( fileVersion >= new Version( 1, 19 ) ) {
                m_setChannelVolumes = bool.Parse(
                    XmlUtil.ReadElement( reader, "set-channel-volumes" ) );

                // The volume string is written with a trailing space, so Split yields nine parts
                // for eight volumes and the last empty part is never parsed. A string with fewer
                // than eight numbers throws here.
                string[] parts = XmlUtil.ReadElement( reader, "volumes" ).Split( ' ' );

                // exhaust all the volumes so that the array index doesn't go out of bounds
                for( int i = 0; i < m_volumes.Length; ++i ) {
                    m_volumes[i] = int.Parse( parts[i] );
                }

                parts = XmlUtil.ReadElement( reader, "modes" ).Split( ' ' );

                // exhaust all the modes so that the array index doesn't go out of bounds
                for( int i = 0; i < m_modes.Length; ++i ) {
                    m_modes[i] = (VolumePanMode)int.Parse( parts[i] );
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Add a register value to another register
    /// </summary>
    public class  AddRegisterGrain : Grain {

        /// <summary>
        /// The register to modify
        /// </summary>
        private int m_register;

        /// <summary>
        /// The amount to add to the register
        /// </summary>
        private int m_value;

        public AddRegisterGrain() {
        }

        [
        DefaultValue( 0 )
        ]
        public int Register {
            get { return m_register; }
            set {
                // The register is passed on as a signed byte, so -64..3 fits without overflow.
                SetProperty( "Register", ref m_register,
                    MathUtil.Clamp( value, -64, 3 ) );
            }
        }

        [
        DefaultValue( 0 )
        ]
        public int Value {
            get { return m_value; }
            // The value is clamped to the sbyte range because it is packed into a signed byte
            // argument.
            set { SetProperty( "Value", ref m_value, MathUtil.Clamp( value, sbyte.MinValue, sbyte.MaxValue ) ); }
        }

        public override byte GetRuntimeType( Platform platform ) {
            return (byte)Runtime.GrainValue.GRAIN_ADD_REGISTER;
        }

        protected override void SetSFXGrain2( ref Runtime.SFXGrain2 sfxGrain2, Platform platform,
            int waveformBaseAddr ) {
            sfxGrain2.OpcodeData.MicroOp.Arg0 = (sbyte)Value;
            sfxGrain2.OpcodeData.MicroOp.Arg1 = (sbyte)Register;
        }

        protected override void WriteXmlSub( XmlWriter writer, Version fileVersion,
            System.Collections.Generic.IList<Waveform> waveforms,
            System.Collections.Generic.IList<StreamRef> streams ) {
            // Registers are clamped to -64..3 when set, but files before 1.21 only accept -32..3,
            // so a register such as -50 is saved as -32 in older versions.
            int value = m_register;

            if( fileVersion < new Version( 1, 21 ) )
                value = MathUtil.Clamp( value, -32, 3 ); // math for v. 1.20 or earlier

            writer.WriteElementString( "register", value.ToString() );
            writer.WriteElementString( "value", Value.ToString() );
        }

        protected override void ReadXmlSub( XmlReader reader, Version fileVersion,
            System.Collections.Generic.IList<Waveform> waveforms,
            System.Collections.Generic.IList<StreamRef> streams ) {
            // The register and value are read without clamping, so any integer in the file is
            // stored as it is.
            m_register = int.Parse( XmlUtil.ReadElement( reader, "register" ) );
            m_value = int.Parse( XmlUtil.ReadElement( reader, "value" ) );
        }
    }

    /// <summary>
    /// Like a LoopGrain, except it's embedded into SFX format. It also plays a number of grains,
    /// rather than a wavetable.
    /// Note that as of version 1.1 of LibSFX, the loop count is unused, and loops are controlled
    /// by the grain-loop controls in the RTPCs (which are set to 'Absolute' and 'Looping' by default,
    /// to have the same behavior as in the previous version.
    /// </summary>
    public class  PlayCycleGrain : Grain {
 
        /// <summary>
        /// The number of grains in each grain set.
        /// </summary>
        private int m_numSets = 2;

        /// <summary>
        /// The number of grains per set to be choosen and played.
        /// </summary>
        private int m_numGrains = 1;

        #region Constructors

        public PlayCycleGrain() {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The number of grains in each grain set.
        /// </summary>
        [
        DefaultValue( 2 )
        ]
        public int NumSets {
            get { return m_numSets; }
            set { SetProperty( "NumSets", ref m_numSets, MathUtil.Clamp( value, 0, 127 ) ); }
        }

        /// <summary>
        /// The number of grains per set to be choosen and played.
        /// </summary>
        [
        DefaultValue( 1 )
        ]
        public int NumGrains {
            get { return m_numGrains; }
            set { SetProperty( "NumGrains", ref m_numGrains, MathUtil.Clamp( value, 0, 127 ) ); }
        }

        #endregion

        #region Grain Members

        public override byte GetRuntimeType( Platform platform ) {
            return (byte)Runtime.GrainValue.GRAIN_PLAY_CYCLE;
        }

        protected override void SetSFXGrain2( ref Runtime.SFXGrain2 sfxGrain2, Platform platform,
            int waveformBaseAddr ) {
            // Both counts are clamped to 0..127 by their setters, so they fit the signed byte
            // arguments. Values loaded from XML skip that clamp.
            sfxGrain2.OpcodeData.MicroOp.Arg0 = (sbyte)NumSets;
            sfxGrain2.OpcodeData.MicroOp.Arg1 = (sbyte)NumGrains;
        }

        protected override void WriteXmlSub( XmlWriter writer, Version fileVersion,
            System.Collections.Generic.IList<Waveform> waveforms,
            System.Collections.Generic.IList<StreamRef> streams ) {
            writer.WriteElementString( "num-sets", NumSets.ToString() );
            writer.WriteElementString( "num-grains", NumGrains.ToString() );
        }

        protected override void ReadXmlSub( XmlReader reader, Version fileVersion,
            System.Collections.Generic.IList<Waveform> waveforms,
            System.Collections.Generic.IList<StreamRef> streams ) {
            m_numSets = int.Parse( XmlUtil.ReadElement( reader, "num-sets" ) );
            m_numGrains = int.Parse( XmlUtil.ReadElement( reader, "num-grains" ) );
        }

        #endregion
    }

    /// <summary>
    /// Delays playback of the grain random time from 0 to RandomMax.
    /// </summary>
    public class  DelayGrain : Grain {
 
        /// <summary>
        /// See DelayGrainMode.
        /// </summary>
        private int m_reg;

        /// <summary>
        /// The mode to choose the delay mode from (Register, RegisterRandom, etc.).
        /// </summary>
        private DelayGrainMode m_mode = DelayGrainMode.Random;

        /// <summary>
        /// The max number of random milliseconds that can be selected for the delay.
        /// </summary>
        private int m_randomMax = 120;

        #region Constructors

        public DelayGrain() {
        }

        #endregion

        #region Properties

        [
        DefaultValue( DelayGrainMode.Random )
        ]
        public DelayGrainMode Mode {
            get { return m_mode; }
            set { SetProperty( "Mode", ref m_mode, value ); }
        }

        [
        DefaultValue( 120 )
        ]
        public int RandomMax {
            get { return m_randomMax; }
            // The range 0..32767 is a non-negative value that also fits the ushort random_range
            // field.
            set { SetProperty( "RandomMax", ref m_randomMax, MathUtil.Clamp( value, 0, 32767 ) ); }
        }

        [
        DefaultValue( 0 )
        ]
        public int Register {
            get { return m_reg; }
            set {
                SetProperty( "Register", ref m_reg,
                    MathUtil.Clamp( value, -64, 3 ) );
            }
        }

        #endregion

        #region Grain Members

        public override byte GetRuntimeType( Platform platform ) {
            return (byte)Runtime.GrainValue.GRAIN_DELAY;
        }

        public override int GetPayloadSize( Platform platform ) {
            return Marshal.SizeOf( typeof( Runtime.DelayGrainParams ) );
        }

        protected override void WritePayload( Stream payloadStream, Platform platform,
            int waveformBaseAddr ) {
            Runtime.DelayGrainParams delay = new Runtime.DelayGrainParams();

            // Only one of use_register and random_range is filled, depending on the mode. The
            // other keeps its default of zero.
            delay.mode = (byte)m_mode;

            if( m_mode == DelayGrainMode.Register ||
                m_mode == DelayGrainMode.RegisterRandom )
                delay.use_register = (sbyte)m_reg;
            else
                delay.random_range = (ushort)m_randomMax;

            MarshalUtil.Write( payloadStream, delay, (platform == Platform.PS3) );
        }

        protected override void WriteXmlSub( XmlWriter writer, Version fileVersion,
            System.Collections.Generic.IList<Waveform> waveforms,
            System.Collections.Generic.IList<StreamRef> streams ) {
            writer.WriteElementString( "mode", ((int)m_mode).ToString() );
            writer.WriteElementString( "random-max", m_randomMax.ToString() );

            int value = m_reg;

            // This applies the same pre-1.21 register limit of -32..3 as AddRegisterGrain.
            if( fileVersion < new Version( 1, 21 ) )
                value = MathUtil.Clamp( value, -32, 3 ); // math for v. 1.20 or earlier

            writer.WriteElementString( "register", value.ToString() );
        }

        protected override void ReadXmlSub( XmlReader reader, Version fileVersion,
            System.Collections.Generic.IList<Waveform> waveforms,
            System.Collections.Generic.IList<StreamRef> streams ) {
            // The mode is cast from the stored integer without checking, so an unknown number
            // becomes an undefined DelayGrainMode value.
            m_mode = (DelayGrainMode)int.Parse( XmlUtil.ReadElement( reader, "mode" ) );
            m_randomMax = int.Parse( XmlUtil.ReadElement( reader, "random-max" ) );
            m_reg = int.Parse( XmlUtil.ReadElement( reader, "register" ) );
        }

        #endregion
    }

    /// <summary>
    /// Deincrements a register value
    /// </summary>
    public class  DecrementRegisterGrain : Grain {

        /// <summary>
        /// The register to deincrement
        /// </summary>
        private int m_register;

        public DecrementRegisterGrain() {
        }

        [
        DefaultValue( 0 )
        ]
        public int Register {
            get { return m_register; }
            set {
                SetProperty( "Register", ref m_register,
                    MathUtil.Clamp( value, -64, 3 ) );
            }
        }

        public override byte GetRuntimeType( Platform platform ) {
            return (byte)Runtime.GrainValue.GRAIN_DECREMENT_REGISTER;
        }

        protected override void SetSFXGrain2( ref Runtime.SFXGrain2 sfxGrain2, Platform platform,
            int waveformBaseAddr ) {
            // The register is clamped to -64..3 by its setter, so the sbyte cast keeps its value.
            sfxGrain2.OpcodeData.MicroOp.Arg0 = (sbyte)Register;
        }

        protected override void WriteXmlSub( XmlWriter writer, Version fileVersion,
            System.Collections.Generic.IList<Waveform> waveforms,
            System.Collections.Generic.IList<StreamRef> streams ) {
            int value = m_register;

            // Older files before 1.21 take registers only in -32..3, so lower values are raised to
            // -32 when saving.
            if( fileVersion < new Version( 1, 21 ) )
                value = MathUtil.Clamp( value, -32, 3 ); // math for v. 1.20 or earlier

            writer.WriteElementString( "register", value.ToString() );
        }

        protected override void ReadXmlSub( XmlReader reader, Version fileVersion,
            System.Collections.Generic.IList<Waveform> waveforms,
            System.Collections.Generic.IList<StreamRef> streams ) {
            m_register = int.Parse( XmlUtil.ReadElement( reader, "register" ) );
        }
    }
}
