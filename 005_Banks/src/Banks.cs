using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using Pridaren.Editors.PropertyEditing;

namespace Banks
{
    #region Definitions

	/// <summary>
	/// An interface for objects in the bank which all have a target used for updating the ID.
	/// </summary>
	public interface IReferenceable
	{
		/// <summary>
		/// Increments the reference count for this object. Always call it before RemoveRef (Etc, AddRef, AddRef, RemoveRef, RemoveRef)
		/// </summary>
		void AddRef();
		/// <summary>
		/// Decrements the reference count for this object. Always call it before RemoveRef (Etc, AddRef, AddRef, RemoveRef, RemoveRef)
		/// </summary>
		void RemoveRef();
		/// <summary>
		/// The current reference count for this object.
		/// </summary>
		int Refs { get; }

		/// <summary>
		/// Event that triggers when the reference count changes for the object.
		/// </summary>
		event EventHandler ReferenceCountChanged;
	}

	/// <summary>
	/// An IAsset is a specific type of object that is on the interface. They can be listed in the front end and
	/// usually can be 'loaded' or something.
	/// </summary>
	public interface IAsset : IReferenceable
	{
		/// <summary>
		/// Gets or sets the name of the object.
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// A reference to the bank that this asset belongs to.
		/// </summary>
		Bank Bank { get; }

		/// <summary>
		/// A get-only property to get 'grain type', a type identifier which is used
		/// in the property editor to tell what kind of object it is.
		/// </summary>
		Type GrainType { get; }

		/// <summary>
		/// Returns a clone of this object. ONLY IAssets apply to this, other POSSIBLE references do not get cloned.
		/// </summary>
		/// <returns></returns>
		IAsset Clone();

		/// <summary>
		/// Get the size of the object when processed for a particular platform.
		/// </summary>
		/// <param name="platform"></param>
		/// <returns></returns>
		int GetSize(Platform platform);

		/// <summary>
		/// Process the object for a particular platform.
		/// </summary>
		/// <param name="platform"></param>
		/// <returns></returns>
		byte[] Process(Platform platform);

		/// <summary>
		/// Checks to see if this object is the same as another one. This works ala a shallow equals but on a deeper scale
		/// -. not even calling the same object identical.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		bool IsEquivalentTo(IAsset other);

		/// <summary>
		/// Raised when a property of the asset is set.
		/// </summary>
		event EventHandler<PropertySetEventArgs> PropertySet;
	}

	/// <summary>
	/// Envelope attack modes.
	/// </summary>
	public enum AttackMode
	{
		LinInc = 0,
		ExpInc = 1,
	}

	/// <summary>
	/// How a child sound is referenced.
	/// </summary>
	public enum ChildMode
	{
		ByIndex = 0,
		ByName = 1,
	}

	/// <summary>
	/// Modes for calculating the delay of a delay grain.
	/// </summary>
	public enum DelayGrainMode
	{
		/// <summary>
		/// The values match the Runtime.DELAYGRAIN_MODE_* bits. RegisterRandom is 6, which is
		/// Random (0x02) OR Register (0x04). There is no member for DELAYGRAIN_MODE_VALUE (0x01).
		/// </summary>
		Random = 2,
		Register = 4,
		RegisterRandom = 6,
	}

	/// <summary>
	/// Effects routing of a tone.
	/// </summary>
	public enum EffectsRouting
	{
		Wet = 0,
		Dry = 1,
		WetAndDry = 2,
	}

	/// <summary>
	/// IIR filter types.
	/// </summary>
	public enum IirFilterType
	{
		None = 0,
		LowPass = 1,
		HighPass = 2,
		AllPass = 3,
		BandPass = 4,
		Notch = 5,
		Peaking = 6,
		LowShelf = 7,
		HighShelf = 8,
	}

	/// <summary>
	/// How values are inherited between parent and child sounds.
	/// </summary>
	public enum InheritanceMode
	{
		RelativeToParent = 0,
		RelativeToChild = 1,
		RelativeToParentAndChild = 2,
		Absolute = 3,
	}

	/// <summary>
	/// What happens when the instance limit is reached.
	/// </summary>
	public enum InstanceLimitMode
	{
		None = 0,
		RejectNew = 1,
		StopOldest = 2,
		StopSoftest = 3,
	}

	/// <summary>
	/// LFO wave shapes.
	/// </summary>
	public enum LfoShape
	{
		None = 0,
		Sine = 1,
		Square = 2,
		Triangle = 3,
		Sawtooth = 4,
		Random = 5,
	}

	/// <summary>
	/// What an LFO modulates.
	/// </summary>
	public enum LfoTarget
	{
		None = 0,
		Volume = 1,
		Pan = 2,
		Pitch = 3,
		Pitchbend = 4,
		LfoRate = 5,
		LfoDepth = 6,
	}

	/// <summary>
	/// Looping state of a sound.
	/// </summary>
	public enum LoopState
	{
		Looping = 0,
		NotLooping = 1,
		Unknown = 2,
	}

	/// <summary>
	/// Target platforms.
	/// </summary>
	public enum Platform
	{
		PSP = 0,
		PS3 = 1,
		PC = 2,
		PS2 = 3,
		PS2DECI2 = 4,
		PS3_VAG = 5,
		None = -1,
	}

	/// <summary>
	/// Layouts of the plugin message arguments.
	/// </summary>
	public enum PluginArgType
	{
		Args_6Ints = 0,
		Args_24Chars = 1,
		Args_16Chars_2Ints = 2,
		Args_8Chars_4Ints = 3,
		Args_16Chars_8Chars = 4,
	}

	/// <summary>
	/// Volume scaling by priority.
	/// </summary>
	public enum PriorityScaling
	{
		None = 0,
		/// <summary>
		/// The values 1, 2 and 3 line up with TONE_FLAG_PRIORITY_VOL_SCALE_20, _50 and _100 shifted
		/// right by one bit, since those flags are 0x2, 0x4 and 0x6.
		/// </summary>
		Scale20Percent = 1,
		Scale50Percent = 2,
		Scale100Percent = 3,
	}

	/// <summary>
	/// Register counts.
	/// </summary>
	public static class Registers
	{
		/// <summary>
		/// VolumePanMode has exactly one member per register for each of these counts. If a count
		/// changes, that enum must change with it.
		/// </summary>
		public const int NumGlobalRegisters = 64;
		public const int NumLocalRegisters = 4;
	}

	/// <summary>
	/// Envelope release modes.
	/// </summary>
	public enum ReleaseMode
	{
		LinDec = 0,
		ExpDec = 1,
	}

	/// <summary>
	/// Reverb types.
	/// </summary>
	public enum ReverbType
	{
		Off = 0,
		Room = 1,
		StudioA = 2,
		StudioB = 3,
		StudioC = 4,
		Hall = 5,
		Space = 6,
		Echo = 7,
		Delay = 8,
		Pipe = 9,
	}

	/// <summary>
	/// Speaker positions, matching the runtime pan values.
	/// </summary>
	public enum Speaker
	{
		/// <summary>
		/// These values are the runtime's negative pan codes, from -20000 to -20007, so a speaker
		/// can be stored directly in a pan field. They sit outside any normal pan range.
		/// </summary>
		FrontLeft = Runtime.SND_PAN_FL,
		FrontRight = Runtime.SND_PAN_FR,
		SurroundRight = Runtime.SND_PAN_SR,
		SurroundLeft = Runtime.SND_PAN_SL,
		Center = Runtime.SND_PAN_C,
		LFE = Runtime.SND_PAN_LFE,
		SurroundBackLeft = Runtime.SND_PAN_SBL,
		SurroundBackRight = Runtime.SND_PAN_SBR,
	}

	/// <summary>
	/// Stream file formats.
	/// </summary>
	public enum StreamFormat
	{
		XVAG = 0,
		VAG = 1,
		WAV = 2,
		VPK = 3,
		MP3 = 4,
	}

	/// <summary>
	/// Envelope sustain modes.
	/// </summary>
	public enum SustainMode
	{
		/// <summary>
		/// The values step by 2, as in the runtime encoding. The gaps at 1, 3 and 5 are not valid
		/// members.
		/// </summary>
		LinInc = 0,
		LinDec = 2,
		ExpInc = 4,
		ExpDec = 6,
	}

	/// <summary>
	/// Source of a volume or pan value.
	/// </summary>
	public enum VolumePanMode
	{
		Direct = 0,
		/// <summary>
		/// A negative value selects a source instead of a direct value. Register0 to Register3 map
		/// to -1 to -4, covering the four local registers in Registers.NumLocalRegisters. Random is
		/// -5. GlobalRegisterN is -(N+5), so GlobalRegister1 is -6 and GlobalRegister64 is -69,
		/// covering all 64 global registers.
		/// </summary>
		Register0 = -1,
		Register1 = -2,
		Register2 = -3,
		Register3 = -4,
		Random = -5,
		/// <summary>The lowest value before the global registers (file format 1.21).</summary>
		Nothing = Random,
		GlobalRegister1 = -6,
		GlobalRegister2 = -7,
		GlobalRegister3 = -8,
		GlobalRegister4 = -9,
		GlobalRegister5 = -10,
		GlobalRegister6 = -11,
		GlobalRegister7 = -12,
		GlobalRegister8 = -13,
		GlobalRegister9 = -14,
		GlobalRegister10 = -15,
		GlobalRegister11 = -16,
		GlobalRegister12 = -17,
		GlobalRegister13 = -18,
		GlobalRegister14 = -19,
		GlobalRegister15 = -20,
		GlobalRegister16 = -21,
		GlobalRegister17 = -22,
		GlobalRegister18 = -23,
		GlobalRegister19 = -24,
		GlobalRegister20 = -25,
		GlobalRegister21 = -26,
		GlobalRegister22 = -27,
		GlobalRegister23 = -28,
		GlobalRegister24 = -29,
		GlobalRegister25 = -30,
		GlobalRegister26 = -31,
		GlobalRegister27 = -32,
		GlobalRegister28 = -33,
		GlobalRegister29 = -34,
		GlobalRegister30 = -35,
		GlobalRegister31 = -36,
		GlobalRegister32 = -37,
		GlobalRegister33 = -38,
		GlobalRegister34 = -39,
		GlobalRegister35 = -40,
		GlobalRegister36 = -41,
		GlobalRegister37 = -42,
		GlobalRegister38 = -43,
		GlobalRegister39 = -44,
		GlobalRegister40 = -45,
		GlobalRegister41 = -46,
		GlobalRegister42 = -47,
		GlobalRegister43 = -48,
		GlobalRegister44 = -49,
		GlobalRegister45 = -50,
		GlobalRegister46 = -51,
		GlobalRegister47 = -52,
		GlobalRegister48 = -53,
		GlobalRegister49 = -54,
		GlobalRegister50 = -55,
		GlobalRegister51 = -56,
		GlobalRegister52 = -57,
		GlobalRegister53 = -58,
		GlobalRegister54 = -59,
		GlobalRegister55 = -60,
		GlobalRegister56 = -61,
		GlobalRegister57 = -62,
		GlobalRegister58 = -63,
		GlobalRegister59 = -64,
		GlobalRegister60 = -65,
		GlobalRegister61 = -66,
		GlobalRegister62 = -67,
		GlobalRegister63 = -68,
		GlobalRegister64 = -69,
	}

	public static partial class Runtime
	{
		#region old xml based runtime structures
		/// <summary>
		/// These are the random-mode values stored in the mode fields of RandomPlayExParams and
		/// RandomMarkerExParams.
		/// </summary>
		public const sbyte RANDOMMODE_RANDOM = 0;
		public const sbyte RANDOMMODE_HISTORY_NOREPEAT = 1;

		public const byte DELAYGRAIN_MODE_VALUE = 0x01;          // delay value
		public const byte DELAYGRAIN_MODE_RANDOM = 0x02;         // random
		public const byte DELAYGRAIN_MODE_USE_REGISTER = 0x04;   // use a register

		/// <summary>
		/// These are 32-bit magic values expected in DataID, written in the platform's byte order.
		/// </summary>
		public const int BANK_DATA_ID = 0x32764253;
		public const int SFX_BLOCK_DATA_ID = 0x6B6C4253;
		public const int SND_CURRENT_BANK_VERSION = 2;
		public const int SND_CURRENT_SFX_BLOCK_VERSION = 3;

		public const int FA_TYPE_BANK = 1;
		public const int FA_TYPE_MMD = 2;
		public const int FA_TYPE_BLOCK = 3;

		public const int TONE_FLAG_REVERB = 0x0001;
		public const int TONE_FLAG_PRIORITY_VOL_SCALE_20 = 0x0002;
		public const int TONE_FLAG_PRIORITY_VOL_SCALE_50 = 0x0004;
		/// <summary>
		/// This is not a separate bit. It is 20 and 50 together (0x2 | 0x4), so test it as a
		/// two-bit field masked with 0x6, not with a single-bit AND.
		/// </summary>
		public const int TONE_FLAG_PRIORITY_VOL_SCALE_100 = 0x0006;
		public const int TONE_FLAG_NOISE = 0x0008;
		public const int TONE_FLAG_NO_DRY = 0x0010;
		public const int TONE_FLAG_NO_STEAL = 0x0020;
		public const int TONE_FLAG_VAG_LOOPS = 0x0040;
		public const int TONE_FLAG_PCM = 0x0080;
		public const int TONE_FLAG_HAS_ADVANCED_PACKETS = 0x0100;
		public const int TONE_FLAG_SEND_LFE = 0x0200;
		public const int TONE_FLAG_SEND_CENTER = 0x0400;
		public const int TONE_FLAG_IS_STREAM = 0x0800;

		public const int STREAM_FLAG_CLEAR_ALL_QUEUE_REQUESTS = 0x01;
		public const int STREAM_FLAG_REPLACE_LAST_QUEUE_REQUEST = 0x02;
		public const int STREAM_FLAG_REPLACE_FIRST_QUEUE_REQUEST = 0x04;
		/// <summary>
		/// The queue modes form a multi-bit field masked by STREAM_FLAG_QUEUE_MODES (0x0E). ADD
		/// (0x06) is REPLACE_LAST together with REPLACE_FIRST. Compare (flags &amp; 0x0E) against a
		/// mode; do not test the bits one by one.
		/// </summary>
		public const int STREAM_FLAG_ADD_QUEUE_REQUEST = 0x06;
		public const int STREAM_FLAG_TRANSITION_FROM_EXISTING_STREAM = 0x08;
		/// <summary>
		/// This mask covers bits 1 to 3, so it includes TRANSITION_FROM_EXISTING_STREAM (0x08) as
		/// well as the queue request values.
		/// </summary>
		public const int STREAM_FLAG_QUEUE_MODES = 0x0E;
		public const int STREAM_FLAG_HAS_MIDI_FILE = 0x10;

		public const int LFO_SETUP_FLAG_INVERT = 0x01;
		public const int LFO_SETUP_FLAG_RAND_START_OFFSET = 0x02;

		public const int BANK_FLAG_POINTERS_RESOLVED = 0x001;
		public const int BANK_FLAG_XREFS_RESOLVED = 0x002;
		public const int BANK_FLAG_DYNAMIC_ALLOC = 0x004;
		public const int BANK_FLAG_ATTACHED_MMD = 0x008;
		public const int BANK_FLAG_APP_MANAGED_SPUMEM = 0x010;
		public const int BANK_FLAG_NAMES_INCLUDED = 0x100;
		public const int BANK_FLAG_UD_INCLUDED = 0x200;

		public const int SFX_FLAG_LOOPS = 0x0001;
		public const int SFX_FLAG_V_LIMIT = 0x0002;
		public const int SFX_FLAG_PAN_ADJUST = 0x0004;
		public const int SFX_FLAG_INSTANCE_LIMIT = 0x0008;
		public const int SFX_FLAG_KILL_SOFTEST = 0x0010;
		public const int SFX_FLAG_KILL_OLDEST = 0x0020;
		public const int SFX_FLAG_HAS_BEEN_PLAYED = 0x4000;
		public const int SFX_FLAG_HIDE = 0x8000;

		// grain types
		public const int SFX_GRAIN_TYPE_NULL = 0;
		public const int SFX_GRAIN_TYPE_TONE = 1;
		public const int SFX_GRAIN_TYPE_XREF_ID = 2;
		public const int SFX_GRAIN_TYPE_XREF_NUM = 3;
		public const int SFX_GRAIN_TYPE_LFO_SETTINGS = 4;
		public const int SFX_GRAIN_TYPE_STARTCHILDSOUND = 5;
		public const int SFX_GRAIN_TYPE_STOPCHILDSOUND = 6;
		public const int SFX_GRAIN_TYPE_PLUGIN_MESSAGE = 7;
		public const int SFX_GRAIN_TYPE_BRANCH = 8;
		public const int SFX_GRAIN_TYPE_NOISE = 9;
		public const int SFX_GRAIN_TYPE_DUCKER_SETUP = 10;
		public const int SFX_GRAIN_TYPE_REVERB_SETUP = 11;

		// control grain types
		public const int SFX_GRAIN_TYPE_CONTROL_FIRST = 20;
		public const int SFX_GRAIN_TYPE_CONTROL_NULL = 20;
		public const int SFX_GRAIN_TYPE_LOOP_START = 21;
		public const int SFX_GRAIN_TYPE_LOOP_END = 22;
		public const int SFX_GRAIN_TYPE_LOOP_CONTINUE = 23;
		public const int SFX_GRAIN_TYPE_STOP = 24;
		public const int SFX_GRAIN_TYPE_RAND_PLAY = 25;
		public const int SFX_GRAIN_TYPE_RAND_DELAY = 26;
		public const int SFX_GRAIN_TYPE_RAND_PB = 27;
		public const int SFX_GRAIN_TYPE_PB = 28;
		public const int SFX_GRAIN_TYPE_ADD_PB = 29;
		public const int SFX_GRAIN_TYPE_SET_REGISTER = 30;
		public const int SFX_GRAIN_TYPE_SET_REGISTER_RAND = 31;
		public const int SFX_GRAIN_TYPE_INC_REGISTER = 32;
		public const int SFX_GRAIN_TYPE_DEC_REGISTER = 33;
		public const int SFX_GRAIN_TYPE_TEST_REGISTER = 34;
		public const int SFX_GRAIN_TYPE_MARKER = 35;
		public const int SFX_GRAIN_TYPE_GOTO_MARKER = 36;
		public const int SFX_GRAIN_TYPE_GOTO_RANDOM_MARKER = 37;
		public const int SFX_GRAIN_TYPE_WAIT_FOR_ALL_VOICES = 38;
		public const int SFX_GRAIN_TYPE_PLAY_CYCLE = 39;
		public const int SFX_GRAIN_TYPE_ADD_REGISTER = 40;
		public const int SFX_GRAIN_TYPE_KEY_OFF_VOICES = 41;
		public const int SFX_GRAIN_TYPE_KILL_VOICES = 42;
		public const int SFX_GRAIN_TYPE_ON_STOP_MARKER = 43;
		public const int SFX_GRAIN_TYPE_COPY_REGISTER = 44;
		public const int SFX_GRAIN_TYPE_STREAM = 45;
		public const int SFX_GRAIN_TYPE_GOTO_RANDOM_MARKER_EX = 46;
		public const int SFX_GRAIN_TYPE_DELAY = 47;
		public const int SFX_GRAIN_TYPE_RAND_PLAY_EX = 48;
		public const int SFX_GRAIN_TYPE_STREAM_MULTITRACK_VOLUMES = 49;
		public const int SFX_GRAIN_TYPE_STREAM_MULTITRACK_VOLUMES_EX = 50;
		/// <summary>
		/// This equals the highest control type, STREAM_MULTITRACK_VOLUMES_EX, so range checks must
		/// use &lt;=.
		/// </summary>
		public const int SFX_GRAIN_TYPE_CONTROL_LAST = 50;

		// advanced packets
		public const int ADVANCED_NULL = 0;
		public const int ADVANCED_PACKET_IIR_FILTER_SET = 1;
		public const int ADVANCED_PACKET_DISTORTION_SET = 2;
		public const int ADVANCED_PACKET_MULTITRACK_VOLUMES_SET = 3;

		public const int AP_DISTORTION_FLAG_ENABLED = 0x01;

		// speaker pan values
		public const int SND_PAN_FL = -20000;
		public const int SND_PAN_FR = -20001;
		public const int SND_PAN_SR = -20002;
		public const int SND_PAN_SL = -20003;
		public const int SND_PAN_C = -20004;
		public const int SND_PAN_LFE = -20005;
		public const int SND_PAN_SBL = -20006;
		public const int SND_PAN_SBR = -20007;
		/// <summary>
		/// MAX is the larger value, -20000, and MIN is the smaller, -20007. A pan value p is a
		/// speaker code when SND_PAN_MIN &lt;= p &lt;= SND_PAN_MAX.
		/// </summary>
		public const int SND_PAN_MAX = -20000;
		public const int SND_PAN_MIN = -20007;

		public struct FileAttributes
		{
			public UInt32 type;
			public UInt32 num_chunks;
			public LocAndSize where0;
		}

		public struct LocAndSize
		{
			public UInt32 offset;
			public UInt32 size;
		}

		public struct SFXBlock
		{
			/// <summary>
			/// The field order and widths mirror the runtime's binary layout. Reordering or
			/// resizing any field changes every offset after it.
			/// </summary>
			public UInt32 DataID;				///< must be SFXBlock_ID
			public UInt32 Version;				///< version #
			public UInt32 Flags;				///< various flags (most important, Fixups resolved)

			public UInt32 BlockID;			///< must match bank
			public byte BlockNum;				///< block number
			public byte SynthID;				///< synth number
			public Int16 pad2;				///< pad data
			public Int16 pad3;

			public Int16 NumSounds;			///< total number of sounds in this block
			public Int16 NumGrains;			///< total number of grains
			public Int16 NumWaveforms;		///< total number of waveforms in this block

			public UInt32 FirstSound;			///< pointer to first sound
			public UInt32 FirstGrain;		///< pointer to sound grains

			// WaveForm info
			public UInt32 VagsInSR;			///< if not zero, number of vag pointers
			public UInt32 VagDataSize;		///< size of actual waveform data for this block
			public UInt32 SRAMAllocSize;		///< size of SRAM reserved for this bank (from bank->WaveForm_SRAM_alloc)

			public UInt32 NextBlock;			///< pointer to the next block in this bank
			public UInt32 BlockNames;		///< optional symbol table for sfx names
			public UInt32 SFXUD;				///< userdata for sfx system
		};
		/// <summary>
		/// This differs from SFXBlock in that pad2 becomes MemOffset and an added GrainData pointer
		/// sits before BlockNames, so the two layouts are not interchangeable.
		/// </summary>
		public struct SFXBlock2
		{
			public UInt32 DataID;				    ///< must be SFXBlock_ID
			public UInt32 Version;				    ///< version #
			public UInt32 Flags;				    ///< various flags (most important, Fixups resolved)

			public UInt32 BlockID;			        ///< must match bank
			public byte BlockNum;				    ///< block number
			public byte SynthID;				    ///< synth number
			public Int16 MemOffset;				    ///< offset from start of bank data to sfx block dat
			public Int16 pad3;
			public Int16 NumSounds;			        ///< total number of sounds in this block
			public Int16 NumGrains;			        ///< total number of grains
			public Int16 NumWaveforms;		        ///< total number of waveforms in this block

			public UInt32 FirstSound;			    ///< pointer to first sound
			public UInt32 FirstGrain;		        ///< pointer to first grain - deprecated

			// WaveForm info
			public UInt32 VagsInSR;			        ///< if not zero, number of vag pointers
			public UInt32 VagDataSize;		        ///< size of actual waveform data for this block
			public UInt32 SRAMAllocSize;		    ///< size of SRAM reserved for this block (from block->SFXBlock2_SRAM_alloc)

			public UInt32 NextBlock;			    ///< pointer to the next block in this bank 
			public UInt32 GrainData;		        ///< pointer to grain data - size is NumGrains
			public UInt32 BlockNames;		        ///< optional symbol table for sfx names
			public  UInt32 SFXUD;				        ///< userdata for sfx system
		};
		public unsafe struct SFXBlockNames
		{
			/// <summary>
			/// Each fixed array holds 32 Int16 values, which is 64 bytes, and they are part of the
			/// struct size.
			/// </summary>
			public UInt32 BlockName0, BlockName1;	///< the name of this block (hashed version)
			public UInt32 SFXNameTableOffset, WaveformNameTableOffset,
						  WaveformImportsTableOffset, WaveformExportsTableOffset;
			public fixed Int16 SFXHashOffsets[32];
			public fixed Int16 WaveformHashOffsets[32];
		};
		public struct SFXName
		{
			public UInt32 Name0, Name1, Name2, Name3;
			public Int16 Index;
			public Int16 reserved;
		};
		public struct SFXUserData
		{
			public UInt32 data0, data1, data2, data3;
		};
		public struct SFX2
		{
			public byte Vol;			///< overall volume that all grains start at
			public byte VolGroup;		///< volume group for counting instances
			public Int16 Pan;			///< overall pan that all grains start at

			public byte NumGrains;	///< number of grains in this sfx
			public byte InstanceLimit;	///< max number of instances allowed to be playing
			public UInt16 Flags;

			public UInt32 FirstGrain;	///< grains to actually play
		};
		public struct SFXGrain2
		{
			/// <summary>
			/// Opcode and MicroOp share the same four bytes. On a little-endian host, Arg0 is the
			/// low byte and Type is the high byte of Opcode.
			/// </summary>
			public SFXGrain2._op_data OpcodeData;
			public int Delay;

			/// <summary>
			/// The explicit layout puts both views at offset 0, so writing one overwrites the
			/// other.
			/// </summary>
			[StructLayout(LayoutKind.Explicit)]
			public unsafe struct _op_data
			{
				[FieldOffset(0)]
				public SFXGrain2._opd1 MicroOp;

				[FieldOffset(0)]
				public UInt32 Opcode;
			};

			public unsafe struct _opd1
			{
				public sbyte Arg0, Arg1, Arg2;
				public byte Type;
			};
		};

		/// <summary>
		/// This is a shared prefix of Tone and StreamingTone. A change here shifts the fields of
		/// both.
		/// </summary>
		public struct ToneBase
		{
			/* fill in up to here, fill the rest and get the addresses of the needed items at runtime */
			public byte Priority;
			public byte Vol;
			public byte CenterNote, CenterFine;
			public Int16 Pan;

			public byte MapLow, MapHigh;
			public byte PBLow, PBHigh;

			public UInt16 ADSR1, ADSR2;

			public UInt16 Flags;  // see Tone_Flag_XXX in snd.h
		}


		public struct Tone
		{
			public ToneBase Base;

			// TONE
			public UInt32 WaveformInSR;
			public UInt32 reserved1;
		};
		public struct StreamingTone
		{
			public ToneBase Base;

			// STREAMING TONE
			public UInt32 filename;
			public UInt32 StreamFlags;
			public Int32 LoopCount;
			public UInt32 FileOffset;
			public UInt32 DirectoryGroup;
		}

		public unsafe struct MultiTrackVolumes
		{
			public UInt16 flags;
			public byte track_count;
			public byte reserved1;
			/// <summary>
			/// Sixteen signed bytes hold one volume per track. track_count must not exceed 16.
			/// </summary>
			public fixed sbyte volumes[16]; //this is exposed in global memory as a pointer to the array
			public float delta_time;

			public void SetVolume(int track, sbyte volume)
			{
				fixed (sbyte* v = volumes) v[track] = volume;
			}
		}

		public unsafe struct MultiTrackVolumesEx
		{
			public UInt16 flags;
			/// <summary>
			/// Bit n of this mask selects track n, from 0 to 15, which matches the 16 entries in
			/// each array below.
			/// </summary>
			public UInt16 track_mask; //indicates which tracks to apply trim to
			public fixed float volumes[16]; //this is exposed in global memory as a pointer to the array
			public fixed float delta_times[16]; //this is exposed in global memory as a pointer to the array

			public void SetVolume(int track, float volume)
			{
				fixed (float* v = volumes) v[track] = volume;
			}

			public void SetDelta(int track, float delta)
			{
				fixed (float* d = delta_times) d[track] = delta;
			}

			/// <summary>The track's volume with its bytes in the other order.</summary>
			public float GetSwappedVolume(int track)
			{
				fixed (float* v = volumes) return Swapped(v[track]);
			}

			public float GetSwappedDelta(int track)
			{
				fixed (float* d = delta_times) return Swapped(d[track]);
			}

			private static float Swapped(float value)
			{
				byte[] bytes = BitConverter.GetBytes(value);
				Array.Reverse(bytes);
				return BitConverter.ToSingle(bytes, 0);
			}
		}

		public unsafe struct PluginParams
		{
												///< see snd_pX_XXX for ids of the runtime plugins
			public UInt32 id;												///< which plugin it is intended for
			public UInt32 index;                                            ///< which index to use with the play request for task ids (defined by supplied function)
			/// <summary>
			/// The 24 bytes are read according to a PluginArgType layout. For example, Args_6Ints
			/// takes 6 × 4 = 24 bytes, and Args_16Chars_2Ints takes 16 + 2 × 4 = 24 bytes.
			/// </summary>
			public fixed byte data[24];                   ///< the actual data

			/// <summary>Up to 24 bytes of argument; the rest stays zero.</summary>
			public byte[] Data
			{
				set
				{
					fixed (byte* d = data)
						for (int i = 0; i < 24; i++)
							d[i] = (value != null && i < value.Length) ? value[i] : (byte)0;
				}
			}
		}

		public struct DelayGrainParams
		{
			public byte mode;					///< how to calculate the delay
			public sbyte use_register;			///< which register to base the delay on
			public UInt16 random_range;		///< a random range to base the nominal delay on
		}

		public unsafe struct RandomPlayExParams
		{
			public sbyte range;						///< number of grains to jump
			public sbyte grains_per_play;				///< number of grains to play for the range
			public sbyte mode;					///< for later, how it should behave
			public sbyte history_length;			///< number of grains to remember
			public sbyte history_index;			///< next index in history to use/replace
			/// <summary>
			/// The history holds at most 16 entries, so history_length and history_index must stay
			/// below 16.
			/// </summary>
			public fixed sbyte history[16];		///< history of all of the grains played
			public sbyte history_state;			///< mode flags for regenerating the history
			public fixed sbyte pad[2];				///< pad data

			/// <summary>Marks every history entry unused (-1).</summary>
			public void Init()
			{
				fixed (sbyte* h = history)
					for (int i = 0; i < 16; i++)
						h[i] = -1;
			}
		}
		public unsafe struct RandomMarkerExParams
		{
			public sbyte first_marker;				///< goto random marker in this range
			public sbyte last_marker;				///< goto random marker in this range
			public sbyte mode;					///< for later, how it should behave
			public sbyte history_length;			///< number of markers to remember
			public sbyte history_index;			///< next index in history to use/replace
			public fixed sbyte history[16];		///< history of all of the markers played
			public sbyte history_state;			///< mode flags for regenerating the history
			public fixed sbyte pad[2];				///< pad data

			/// <summary>Marks every history entry unused (-1).</summary>
			public void Init()
			{
				fixed (sbyte* h = history)
					for (int i = 0; i < 16; i++)
						h[i] = -1;
			}
		};

		// Context for playing sound engine sound.
		public unsafe struct PlaySoundParams
		{
			public int vol;					///< starting volume passed into the sfx
			public int pan;					///< starting pan passed into the sfx
			public sbyte inheritance_mask;		///< mask for what parts of the vicinity to inherit over
			public sbyte preserve_active_voices;	///< do we want to preserve existing voices?
			public sbyte reg_settings2;			///< setting for the register 2
			public sbyte reg_settings3;			///< setting for the register 3
			public int sound_id;			///< id of the sound to play
			/// <summary>
			/// 16 bytes hold the name. The existing note says sound_id takes precedence over it.
			/// </summary>
			public fixed byte snd_name[16];		///< sound name, sound id takes precedence

			public string SoundName
			{
				set
				{
					fixed (byte* n = snd_name) StringUtil.Copy(value ?? "", n, 16);
				}
			}
		};
		public struct LFOParams
		{
			public byte which_lfo;   ///< which LFO to use
			public byte target;      ///< what it should do
			public byte target_extra;///< base volume group to use, convenient place to stash it
			public byte shape;       ///< sound shape
			public UInt16 duty_cycle; ///< for triangle and sawtooth (0-127, 128-65535)  Silly, but for computation. Call it 16-bit resolution.
			public UInt16 depth;      ///< amount of effect that the LFO has 128 steps
			public UInt16 flags;      ///< used for synchronizing LFOs. Also used for inverting the LFO (for scale effect so that 0 is max and some value if min)
			/// <summary>
			/// Worked example: an offset of 4096 equals 6.25% of 65536, and 4096 × 4 = 16384 equals
			/// 25%.
			/// </summary>
			public UInt16 start_offset; ///< Raw start offset 0-65535 (i.e. the offset would be 4096 for a 22050 hz sample at 6.25% into the wave, so to get to plus 25% it would be 4096*4).
			public UInt32 step_size;  ///< Size to step by (using the most significant 16 bits as the persistant way) per param dma period of 425 hz.
		};

		/** DUCKER */
		public struct DuckerParams
		{
			public Int16 which_ducker;           ///< debug value - ignored if negative
			public Int16 source_group;           ///< which sounds will cause the duckers to kick in - ignored if zero
			public UInt32 target_groups;         ///< which sounds will be ducked - ignored if zero
			public Int32 full_duck_mult;         ///< the multiplier relative to volume 127 when at full duck (0 - 127)
			public Int32 attack_time;            ///< frames till full duck engaged (min/max =  1/0) - 1 -> instantaneous) binary logarithmic increments to enter
			public Int32 release_time;           ///< frames till full unduck (min/max = 1/0) - 1 -> instantaneuous binary logarithmic increments to exit
		};
		public struct APHeader
		{
			/// <summary>
			/// Every advanced packet starts with this header. TypeID holds an ADVANCED_PACKET_*
			/// value and Size is the packet length.
			/// </summary>
			public UInt32 TypeID;              ///< ID for this packet1. Type uint32
			public UInt32 Size;                ///< Size for this packet1. Type uint32
		}
		public struct APIIRFilterSet
		{
			public APHeader PacketHeader;
			public UInt16 Flags;
			public UInt16 Band;                ///< The band or voice to apply the filter to.
			public float Cutoff;              ///< The cutoff frequency of the filter. Type float
			public float Resonance;           ///< The resonance or bandwidth of the filter. Type float
			public float Gain;                ///< The gain of the filter. Type float
			public Int32 Type;
		}
		public struct APMultiTrackVolumesSet
		{
			public APHeader PacketHeader;
			public MultiTrackVolumes mtv;       ///< The volumes for each of the multitrack streams
		}
		public struct APDistortionSet
		{
			public APHeader PacketHeader;
			public Int32 Flags;
			public float Drive;
			public float OutputGain;
		}

		public struct ReverbParams
		{
			public UInt32 core;
			public Int32 type;
			public Int32 depth;
			public Int32 delay;
			public Int32 feedback;
		};
		#endregion
	}

	/// <summary>
	/// A bank serialization class.
	/// </summary>
	public class BankSerialization
	{
		/// <summary>
		/// Write the given bank to the given stream.
		/// </summary>
		public static void WriteBank(Bank bank, Stream stream)
		{
			// A null fileVersion is passed on unchanged to bank.WriteXml, which decides what null
			// means.
			WriteBank(bank, stream, null);
		}

		/// <summary>
		/// Write the given bank to the given stream.
		/// </summary>
		public static void WriteBank(Bank bank, Stream stream, Version fileVersion)
		{
			XmlTextWriter writer = null;

			try
			{
				writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
				// The true argument writes standalone="yes" into the XML declaration.
				writer.WriteStartDocument(true); // Causes <xml version>
				
				bank.WriteXml(writer, fileVersion);

				// WriteEndDocument closes any elements that WriteXml left open, so the document is
				// well formed even if WriteXml does not close its root.
				writer.WriteEndDocument();
			}
			finally
			{
				// The writer is flushed but not closed, so the stream stays open for the caller,
				// who owns it. Closing the writer would also close the underlying stream.
				if (writer != null)
					writer.Flush();
			}
		}

		/// <summary>
		/// Write the given bank to the specified file.
		/// </summary>
		public static void WriteBank(Bank bank, string filename)
		{
			WriteBank(bank, filename, null);
		}

		/// <summary>
		/// Write the given bank to the specified file with the specified fileversion.
		/// </summary>
		public static void WriteBank(Bank bank, string filename, Version fileVersion)
		{
			// File.Create truncates an existing file. If WriteXml throws, a partial file is left
			// on disk.
			using (FileStream stream = System.IO.File.Create(filename))
				WriteBank(bank, stream, fileVersion);
		}

		/// <summary>
		/// Read a bank from the given stream
		/// </summary>
		public static Bank ReadBank(Stream stream)
		{
			// A fresh Bank is filled in place, so any defaults set by its constructor stay for
			// elements that are missing from the XML.
			Bank bank = new Bank();
			ReadBank(bank, stream);
			return bank;
		}

		/// <summary>
		/// Read a bank from the given file.
		/// </summary>
		public static Bank ReadBank(string filename)
		{
			Bank bank = new Bank();
			ReadBank(bank, filename);
			return bank;
		}

		/// <summary>
		/// Read into the bank from the given stream.
		/// </summary>
		public static void ReadBank(Bank bank, Stream stream)
		{
			XmlTextReader reader = new XmlTextReader(stream);
			// A null resolver stops the reader from fetching external DTDs or entities while it
			// parses a bank file.
			reader.XmlResolver = null;
			// Only significant whitespace is reported, so indentation between elements never shows
			// up as text nodes for ReadXml.
			reader.WhitespaceHandling = WhitespaceHandling.Significant;
			reader.MoveToContent(); //got through any xml prolog

			// The reader has already been moved onto the root element, so bank.ReadXml starts at
			// content rather than at the prolog. The reader is never closed here, so the caller
			// keeps ownership of the stream and must dispose it.
			bank.ReadXml(reader);
		}

		/// <summary>
		/// Read into the bank from the given file.
		/// </summary>
		public static void ReadBank(Bank bank, string filename)
		{
			using (FileStream stream = System.IO.File.OpenRead(filename))
				ReadBank(bank, stream);
		}
	}
	#endregion
}
