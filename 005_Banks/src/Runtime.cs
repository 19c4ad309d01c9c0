/*
 * Gives the sound runtime's grain, flag and packet type numbers enum names. Every member takes its
 * value from a Runtime constant, so casting a member to int yields that constant. The grain types
 * are split over several enums, as the grain code uses them.
 */
namespace Banks
{
	/// <summary>
	/// The runtime's grain type numbers under the names the grains use; the values are the
	/// SFX_GRAIN_TYPE_* constants.
	/// </summary>
	public static partial class Runtime
	{
		/// <summary>
		/// Each nested enum holds a single member, which serves as a typed constant for one grain
		/// type.
		/// </summary>
		public static class BankHelper
		{
			public enum OpGotoMarker { OpType_Program_Marker = SFX_GRAIN_TYPE_GOTO_MARKER }
			public enum OpKeyOff { OpType_Program_KeyOff = SFX_GRAIN_TYPE_KEY_OFF_VOICES }
			public enum OpLoopEnd { OpType_Program_LoopEnd = SFX_GRAIN_TYPE_LOOP_END }
			public enum OpLoopContinue { OpType_Program_LoopContinue = SFX_GRAIN_TYPE_LOOP_CONTINUE }
			public enum OpSetRegister { OpType_Set_Register_Value = SFX_GRAIN_TYPE_SET_REGISTER }
		}

		public enum GrainValue
		{
			GRAIN_DECREMENT_REGISTER = SFX_GRAIN_TYPE_DEC_REGISTER,
			GRAIN_PLAY_CYCLE = SFX_GRAIN_TYPE_PLAY_CYCLE,
			GRAIN_ADD_REGISTER = SFX_GRAIN_TYPE_ADD_REGISTER,
			GRAIN_STREAMING = SFX_GRAIN_TYPE_STREAM,
			GRAIN_DELAY = SFX_GRAIN_TYPE_DELAY,
		}

		public enum SFXOpcode
		{
			LoopStart = SFX_GRAIN_TYPE_LOOP_START,
			RandomPitchbend = SFX_GRAIN_TYPE_RAND_PB,
		}

		public enum RuntimeType
		{
			STOP = SFX_GRAIN_TYPE_STOP,
			REVERB = SFX_GRAIN_TYPE_REVERB_SETUP,
			STREAM_VOLUME = SFX_GRAIN_TYPE_STREAM_MULTITRACK_VOLUMES,
		}

		public enum SFXFlags
		{
			/// <summary>
			/// The sound's streamed flag takes the tone flag's value.
			/// </summary>
			SFX_STREAMED = TONE_FLAG_IS_STREAM,
		}

		public enum StreamFlag
		{
			/// <summary>
			/// Each stream flag is named after, and takes the value of, the matching STREAM_FLAG_*
			/// constant.
			/// </summary>
			STREAMFLAG_REPLACE_LAST = STREAM_FLAG_REPLACE_LAST_QUEUE_REQUEST,
			STREAMFLAG_TRANSIENT = STREAM_FLAG_REPLACE_FIRST_QUEUE_REQUEST,
			STREAMFLAG_ADD = STREAM_FLAG_ADD_QUEUE_REQUEST,
			STREAMFLAG_TRANSITION = STREAM_FLAG_TRANSITION_FROM_EXISTING_STREAM,
			STREAMFLAG_HAS_MAGIC_MUSIC = STREAM_FLAG_HAS_MIDI_FILE,
		}

		public enum AdvancedPacketTypes
		{
			AP_SET_MULTI_VOLUMES = ADVANCED_PACKET_MULTITRACK_VOLUMES_SET,
		}
	}

	/// <summary>
	/// These enums sit outside Runtime, so their values are qualified with Runtime.
	/// </summary>
	public enum GrainType
	{
		Plugin = Runtime.SFX_GRAIN_TYPE_PLUGIN_MESSAGE,
		Noise = Runtime.SFX_GRAIN_TYPE_NOISE,
		RandomPlay = Runtime.SFX_GRAIN_TYPE_RAND_PLAY,
		RandomPlayEx = Runtime.SFX_GRAIN_TYPE_RAND_PLAY_EX,
	}

	public enum SfxGrainType
	{
		START_CHILD_SFX = Runtime.SFX_GRAIN_TYPE_STARTCHILDSOUND,
		NULL_GRAIN = Runtime.SFX_GRAIN_TYPE_CONTROL_NULL,
		SET_PITCHBEND = Runtime.SFX_GRAIN_TYPE_PB,
		WAIT_SFX_VOICES = Runtime.SFX_GRAIN_TYPE_WAIT_FOR_ALL_VOICES,
	}
}
