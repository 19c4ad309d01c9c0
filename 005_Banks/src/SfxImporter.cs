/*
 * Builds a Bank from an existing sound-effect file. ReadBlock picks a reader by checking for an
 * XML declaration. Read then copies bank settings, converts every waveform, creates every sound,
 * and only after that creates grains, because grains refer to waveforms by index into
 * bank.Waveforms and to child sounds by index into bank.Sounds. CreateGrain maps each numeric
 * grain type to a grain class, with SetAudibleGrain and SetParentGrain filling the fields shared
 * by voice-playing and child-starting grains.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using static Banks.Runtime;
using Pridaren.Utilities;

namespace Banks
{
    public class SfxImporter
    {
        public static Bank Read(string filename)
        {
            var bank = new Bank();
            Read(bank, filename);
            return bank;
        }

        //---------------------------------------------------------------------

        public static void Read(Bank bank, string filename)
        {
            // Block-level fields are copied first, and the waveform, sound and grain passes below
            // must run in that order.
            var block = ReadBlock(filename);

			//Name of the current bank.
			bank.Name = block.Name;

			bank.ID = new BankId(block.Id);
			bank.HasNames = block.HasNames;
			bank.HasUserData = block.HasUserData;
			bank.FixedAlloc = block.FixedAlloc;
			bank.FixedAddress = block.SRAMLocation;
			bank.PageAlloc = block.SRAMPaging;
			bank.PageSize = (uint)block.SRAMAllocationSize;

			//
			// waveforms
			//
			for (int i = 0; i < block.NumWaves; i++)
			{
				var waveform = block.GetWaveform(i);

				byte[] waveData = waveform.Data;

				// Each waveform is treated as either mono VAG or mono PCM, chosen by the IsVag
				// flag.
				SoundFiles.Codec codec = waveform.IsVag ? SoundFiles.Codec.MonoVag : SoundFiles.Codec.MonoPcm;

				int r = 0;
				// A name ending in "(R)" sets the r flag passed to WaveformSource, and any other
				// name passes 0.
				if (waveform.Name.EndsWith("(R)"))
					r = 1;

				int loopStart = -1;
				int loopEnd = -1;

				if (codec == SoundFiles.Codec.MonoVag)
				{
					if (waveform.LoopPointsAtEnd == true)
					{
						// shorten the data to remove the terminal block and fill in the end point
						byte[] tmp = new byte[waveData.Length-16];
						Array.Copy(waveData, 0, tmp, 0, tmp.Length);
						waveData = tmp;
					}

					// SoundFile derives loop start and end from the VAG data itself, after any
					// trailing block has been trimmed.
					SoundFiles.SoundFile soundFile = new SoundFiles.SoundFile(waveData, waveform.SampleRate, codec);
					loopStart = soundFile.LoopStart;
					loopEnd = soundFile.LoopEnd;
				}
                else
                {
                    // PCM data begins with a 16-byte header whose first two 32-bit values, read in
                    // host byte order, are the loop start and end. Non-looping waveforms get −1
                    // for both.
                    if (waveform.Looping)
                    {
                        loopStart = BitConverter.ToInt32(waveData, 0);
                        loopEnd = BitConverter.ToInt32(waveData, 4);
                    }
                    else
                    {
                        loopStart = loopEnd = -1;
                    }
					// The header is always stripped, so 1016 bytes of PCM data leave 1000 bytes of
					// samples. Data shorter than 16 bytes gives a negative array size, which
					// throws.
					byte[] tmp = new byte[waveData.Length - 16];
					Array.Copy(waveData, 16, tmp, 0, tmp.Length);
					waveData = tmp;
				}

				var srcWaveform = new WaveformSource(waveData, codec, waveform.SampleRate, waveform.SourcePath,
					r, new Loop(loopStart, loopEnd));
				var dstWaveform = new Waveform(srcWaveform);

				dstWaveform.Name = waveform.Name;
	
				// Waveforms are added in block order so grain wave indices line up with
				// bank.Waveforms.
				bank.Waveforms.Add(dstWaveform);
			}

			//
			// sound
			//
			for (int i = 0; i < block.NumSfx; i++)
			{
				var sfx = block.GetSfx(i);

				var sound = new Sound();
				sound.Name = sfx.Name;
				sound.Volume = sfx.Vol;
				sound.Pan = sfx.Pan;
				// SFXLoops −1 means looping is calculated, 0 means not looping, and any other
				// value means looping.
				sound.CalcLooping = (sfx.SFXLoops == -1);
				if (!sound.CalcLooping)
					sound.Looping = (sfx.SFXLoops == 0 ? LoopState.NotLooping : LoopState.Looping);
				sound.VolumeGroup = sfx.VolGroup;
				sound.VoiceLimit = sfx.VLimit;
				sound.Hide = sfx.HiddenInHeaders;
				sound.SmartPan = sfx.SmartPan;

				sound.UserData = new UserData(
					(uint)sfx.GetUserData(0),
					(uint)sfx.GetUserData(1),
					(uint)sfx.GetUserData(2),
					(uint)sfx.GetUserData(3));

				sbyte instLimit = 0;
				int instReaction = 0;
				// Reaction 0 rejects new instances, 1 stops the oldest, and any other value stops
				// the softest. Without a limit, the mode is None with a limit of 1.
				if (sfx.GetInstLimit(ref instLimit, ref instReaction))
				{
					if (instReaction == 0)
						sound.InstanceLimitMode = InstanceLimitMode.RejectNew;
					else if (instReaction == 1)
						sound.InstanceLimitMode = InstanceLimitMode.StopOldest;
					else
						sound.InstanceLimitMode = InstanceLimitMode.StopSoftest;
					sound.InstanceLimit = instLimit;
				}
				else
				{
					sound.InstanceLimitMode = InstanceLimitMode.None;
					sound.InstanceLimit = 1;
				}

				// Names longer than 15 characters are also copied into Comment.
				if (sfx.Name.Length > 15)
					sound.Comment = sfx.Name;

				// Sounds are added in block order, so sndInd below and ChildSoundID in
				// SetParentGrain refer to the same sound.
				bank.Sounds.Add(sound);
			}

			//
			// grain
			//
			for (int sndInd = 0; sndInd < block.NumSfx; sndInd++)
			{
				// Every sound exists by now, so parent grains can turn child indices into Guids.
				var sfx = block.GetSfx(sndInd);

				var sound = bank.Sounds[sndInd];

				// for each grain of the current sound
				for (int grainInd = 0; grainInd < sfx.NumGrains; grainInd++)
				{
					var grain = sfx.GetGrain(grainInd);

					sound.Grains.Add(CreateGrain(grain, bank));
				}
			}
		}

		//---------------------------------------------------------------------

		private static SfxFile.ISfxBlock ReadBlock(string filename)
		{
			// Only the first five bytes are compared. A shorter file leaves zeros in actualBytes,
			// which fail the comparison, so the file is read as the non-XML format.
			bool isXml = true;
			const string xmlId = "<?xml";

			using (var file = File.OpenRead(filename))
			{
				var actualBytes = new byte[xmlId.Length];
				file.Read(actualBytes, 0, actualBytes.Length);
				var expectedBytes = Encoding.ASCII.GetBytes(xmlId);

				for (int i = 0; i < actualBytes.Length; i++)
				{
					if (actualBytes[i] != expectedBytes[i])
					{
						isXml = false;
						break;
					}
				}
			}
            // XML files go to the SfxFile4 reader and everything else to SfxFile3.
            return isXml ? new SfxFile4.SfxBlock(filename) : new SfxFile3.SfxBlock(filename);
		}

		//---------------------------------------------------------------------

		private static Grain CreateGrain(SfxFile.IGrain srcGrain, Bank bank)
		{
			// Stays null for a type code with no case, so the Delay assignment after the switch
			// throws NullReferenceException.
			Grain dstGrain = null;

			// type-specific data and creation
			switch (srcGrain.Type)
			{
			    case 29:
				    // pitchbend
				    var pitchbendGrain = new AddPitchbendGrain();
				    pitchbendGrain.Pitchbend = srcGrain.GetControlParam(0);

				    dstGrain = pitchbendGrain;
				    break;


			    case 40:
				    // add register
				    var addRegisterGrain = new AddRegisterGrain();
				    addRegisterGrain.Value = srcGrain.GetControlParam(0);
				    addRegisterGrain.Register = srcGrain.GetControlParam(1);

				    dstGrain = addRegisterGrain;
				    break;


			    case 8:
				    // branch
				    var branchChildGrain = new BranchChildGrain();
				    // The child reference comes from SetParentGrain, and KillVoices keeps its
				    // default of true.
				    SetParentGrain(bank, srcGrain, branchChildGrain);


				    dstGrain = branchChildGrain;
				    break;


			    case 44:
				    // copy register
				    var copyRegisterGrain = new CopyRegisterGrain();
				    copyRegisterGrain.SrcRegister = srcGrain.GetControlParam(0);
				    copyRegisterGrain.DstRegister = srcGrain.GetControlParam(1);

				    dstGrain = copyRegisterGrain;
				    break;


			    case 33:
				    // decrement register
				    var decrementRegisterGrain = new DecrementRegisterGrain();
				    decrementRegisterGrain.Register = srcGrain.GetControlParam(0);

				    dstGrain = decrementRegisterGrain;
				    break;


			    case 10:
				    // ducker
				    var duckerGrain = new DuckerGrain();
				    duckerGrain.Ducker = srcGrain.DuckerIndex;
				    duckerGrain.TriggerGroup = srcGrain.DuckerTriggerGroup;
				    duckerGrain.TargetGroups = srcGrain.DuckerTargetGroups;
				    // Ducker level and times are 16.16 fixed point, so 32768 becomes 0.5 and
				    // 131072 becomes 2.0.
				    duckerGrain.Level = srcGrain.DuckerAmount / 65536.0f;
				    duckerGrain.AttackTime = srcGrain.DuckerAttackTime / 65536.0f;
				    duckerGrain.ReleaseTime = srcGrain.DuckerReleaseTime / 65536.0f;

				    dstGrain = duckerGrain;
				    break;


			    case 36:
				    // goto marker
				    var gotoMarkerGrain = new GotoMarkerGrain();
				    gotoMarkerGrain.Number = srcGrain.GetControlParam(0);

				    dstGrain = gotoMarkerGrain;
				    break;


			    case 37:
				    // goto random marker
				    var gotoRandomMarkerGrain = new GotoRandomMarkerGrain();
				    gotoRandomMarkerGrain.NumberMin = srcGrain.GetControlParam(0);
				    gotoRandomMarkerGrain.NumberMax = srcGrain.GetControlParam(1);

				    dstGrain = gotoRandomMarkerGrain;
				    break;


			    case 32:
				    // increment register
				    var incrementRegisterGrain = new IncrementRegisterGrain();
				    incrementRegisterGrain.Register = srcGrain.GetControlParam(0);

				    dstGrain = incrementRegisterGrain;
				    break;


			    case 41:
				    // key off
				    dstGrain = new KeyOffGrain();
				    break;


			    case 4:
				    // lfo
				    var lfoGrain = new LfoGrain();
				    lfoGrain.Lfo = srcGrain.LFOWhich;
				    lfoGrain.Target = (LfoTarget)srcGrain.LFOTarget;
				    lfoGrain.TargetLfo = srcGrain.LFOTargetExtra;
				    lfoGrain.Shape = (LfoShape)srcGrain.LFOShape;
				    // Duty cycle and start offset treat 2048 as 100 percent, so 1024 gives 50.
				    // Depth treats 1024 as 100 percent, so 512 gives 50. Flag bit 0 is invert and
				    // bit 1 is random offset.
				    lfoGrain.DutyCycle = srcGrain.LFODutyCycle * 100.0f / 2048.0f;
				    lfoGrain.Depth = srcGrain.LFODepth * 100.0f / 1024.0f;
				    lfoGrain.Invert = (srcGrain.LFOFlags & 0x01) != 0;
				    lfoGrain.RandomOffset = (srcGrain.LFOFlags & 0x02) != 0;
				    // The step size is divided by 65536 and scaled by 240/2048, so a step of 65536
				    // gives a rate of 0.1171875.
				    lfoGrain.Rate = srcGrain.LFOStepSize / 65536.0f * 240.0f / 2048.0f;
				    lfoGrain.Offset = srcGrain.LFOStartOffset * 100.0f / 2048.0f;

				    dstGrain = lfoGrain;
				    break;


			    case 23:
				    // loop continue
				    dstGrain = new LoopContinueGrain();
				    break;


			    case 22:
				    // loop end
				    dstGrain = new LoopEndGrain();
				    break;


			    case 21:
				    // loop start
				    dstGrain = new LoopStartGrain();
				    break;


			    case 35:
				    // marker
				    var markerGrain = new MarkerGrain();
				    markerGrain.Number = srcGrain.GetControlParam(0);

				    dstGrain = markerGrain;
				    break;


			    case 9:
				    // noise
				    var noiseGrain = new NoiseGrain();
				    SetAudibleGrain(srcGrain, noiseGrain);
				    noiseGrain.Clock = srcGrain.NoiseClock;


				    dstGrain = noiseGrain;
				    break;


			    case 20:
				    // null
				    dstGrain = new NullGrain();
				    break;


			    case 43:
				    // on stop
				    dstGrain = new OnStopGrain();
				    break;


			    case 39:
				    // play cycle
				    var playCycleGrain = new PlayCycleGrain();
				    playCycleGrain.NumSets = srcGrain.GetControlParam(0);
				    playCycleGrain.NumGrains = srcGrain.GetControlParam(1);

				    dstGrain = playCycleGrain;
				    break;


			    case 7:
				    // plugin
				    var pluginGrain = new PluginGrain();
				    uint pluginID, pluginCommandIndex;
				    byte[] arg = srcGrain.GetPluginData(out pluginID, out pluginCommandIndex);
				    pluginGrain.PluginID = new BankId(pluginID);
				    pluginGrain.CommandIndex = (int)pluginCommandIndex;
				    pluginGrain.Arg = arg;

				    dstGrain = pluginGrain;
				    break;


			    case 26:
				    // random delay
				    var randomDelayGrain = new RandomDelayGrain();
				    randomDelayGrain.MaxDelay = srcGrain.GetControlParam(0);

				    dstGrain = randomDelayGrain;
				    break;


			    case 27:
				    // random pitchbend
				    var randomPitchbendGrain = new RandomPitchbendGrain();
				    randomPitchbendGrain.Percent = srcGrain.GetControlParam(0);

				    dstGrain = randomPitchbendGrain;
				    break;


			    case 25:
				    // random play
				    var randomPlayGrain = new RandomPlayGrain();
				    randomPlayGrain.NumSets = srcGrain.GetControlParam(0);
				    randomPlayGrain.NumGrains = srcGrain.GetControlParam(1);

				    dstGrain = randomPlayGrain;
				    break;


			    case 31:
				    // random register
				    var randomRegisterGrain = new RandomRegisterGrain();
				    randomRegisterGrain.Register = srcGrain.GetControlParam(0);
				    randomRegisterGrain.ValueMin = srcGrain.GetControlParam(1);
				    randomRegisterGrain.ValueMax = srcGrain.GetControlParam(2);

				    dstGrain = randomRegisterGrain;
				    break;


			    case 11:
				    // reverb
				    var reverbGrain = new ReverbGrain();
				    // Core bits 0 and 1 select the two cores. Every other reverb value is applied
				    // only when it is not negative, and a negative value leaves its Set flag
				    // false.
				    reverbGrain.Core0 = (srcGrain.ReverbCore & 0x01) != 0;
				    reverbGrain.Core1 = (srcGrain.ReverbCore & 0x02) != 0;
				    reverbGrain.SetReverbType = srcGrain.ReverbType >= 0;
				    if (reverbGrain.SetReverbType)
					    reverbGrain.ReverbType = (ReverbType)srcGrain.ReverbType;
				    reverbGrain.SetDepth = srcGrain.ReverbDepth >= 0;
				    if (reverbGrain.SetDepth)
					    reverbGrain.Depth = srcGrain.ReverbDepth;
				    reverbGrain.SetDelay = srcGrain.ReverbDelay >= 0;
				    if (reverbGrain.SetDelay)
					    reverbGrain.ReverbDelay = srcGrain.ReverbDelay;
				    reverbGrain.SetFeedback = srcGrain.ReverbFeedback >= 0;
				    if (reverbGrain.SetFeedback)
					    reverbGrain.Feedback = srcGrain.ReverbFeedback;

				    dstGrain = reverbGrain;
				    break;


			    case 28:
				    // pitchbend
				    var setPitchbendGrain = new SetPitchbendGrain();
				    setPitchbendGrain.Pitchbend = srcGrain.GetControlParam(0);

				    dstGrain = setPitchbendGrain;
				    break;


			    case 30:
				    // set register
				    var setRegisterGrain = new SetRegisterGrain();
				    setRegisterGrain.Register = srcGrain.GetControlParam(0);
				    setRegisterGrain.Value = srcGrain.GetControlParam(1);

				    dstGrain = setRegisterGrain;
				    break;


			    case 42:
				    // silence
				    dstGrain = new SilenceGrain();
				    break;


			    case 5:
				    // start child
				    var startChildGrain = new StartChildGrain();
				    SetParentGrain(bank, srcGrain, startChildGrain);
				    // A negative child volume or pan is a mode code cast to VolumePanMode, while
				    // zero or above is a direct level with mode Direct.
				    if (srcGrain.ChildVol < 0)
				    {
					    startChildGrain.VolumeMode = (VolumePanMode)srcGrain.ChildVol;
				    }
				    else
				    {
					    startChildGrain.VolumeMode = VolumePanMode.Direct;
					    startChildGrain.Volume = srcGrain.ChildVol;
				    }
				    if (srcGrain.ChildPan < 0)
				    {
					    startChildGrain.PanMode = (VolumePanMode)srcGrain.ChildPan;
				    }
				    else
				    {
					    startChildGrain.PanMode = VolumePanMode.Direct;
					    startChildGrain.Pan = srcGrain.ChildPan;
				    }

				    dstGrain = startChildGrain;
				    break;


				case 6:
				    // stop child
				    var stopChildGrain = new StopChildGrain();
				    SetParentGrain(bank, srcGrain, stopChildGrain);

				    dstGrain = stopChildGrain;
				    break;


			    case 24:
				    // stop
				    dstGrain = new StopGrain();
				    break;


			    case 34:
				    // test register
				    var testRegisterGrain = new TestRegisterGrain();
				    testRegisterGrain.Register = srcGrain.GetControlParam(0);
				    testRegisterGrain.Test = (TestRegisterGrain.TestMode)srcGrain.GetControlParam(1);
				    testRegisterGrain.Value = srcGrain.GetControlParam(2);

				    dstGrain = testRegisterGrain;
				    break;


			    case 38:
				    // wait voices
				    dstGrain = new WaitVoicesGrain();
				    break;


			    case 1:
				    // waveform
				    var waveformGrain = new WaveformGrain();
				    SetAudibleGrain(srcGrain, waveformGrain);
				    // The wave index depends on bank.Waveforms holding every waveform in block
				    // order.
				    waveformGrain.Waveform = bank.Waveforms[srcGrain.Wave.Index];
				    waveformGrain.PitchBendLow = srcGrain.PBLow;
				    waveformGrain.PitchBendHigh = srcGrain.PBHigh;
				    // Fine tune is divided by 100 and added to the center offset, so center offset
				    // 2 with fine tune 50 gives 2.5.
				    waveformGrain.NoteTune = srcGrain.CenterOffset + srcGrain.FineTune / 100.0f;

				    dstGrain = waveformGrain;
				    break;
			}

			// The source delay is copied onto every grain type.
			dstGrain.Delay = (int)srcGrain.Delay;

			return dstGrain;
		}

		//---------------------------------------------------------------------

		private static void SetAudibleGrain(SfxFile.IGrain srcGrain, AudibleGrain dstGrain)
		{
			// generic audible grain data
			dstGrain.Priority = srcGrain.Priority;
			// Same convention as child grains: a negative volume or pan is a mode code, otherwise
			// it is a direct value.
			if (srcGrain.Vol < 0)
			{
				dstGrain.VolumeMode = (VolumePanMode)srcGrain.Vol;
			}
			else
			{
				dstGrain.VolumeMode = VolumePanMode.Direct;
				dstGrain.Volume = srcGrain.Vol;
			}
			if (srcGrain.Pan < 0)
			{
				dstGrain.PanMode = (VolumePanMode)srcGrain.Pan;
			}
			else
			{
				dstGrain.PanMode = VolumePanMode.Direct;
				dstGrain.Pan = srcGrain.Pan;
			}
			// Any rate whose value is NaN is stepped down one at a time until its value is a
			// number.
			ADSR adsr = new ADSR(srcGrain.ADSR1, srcGrain.ADSR2);
			while (float.IsNaN(adsr.AttackRateValue)) adsr.AttackRate--;
			while (float.IsNaN(adsr.DecayRateValue)) adsr.DecayRate--;
			while (float.IsNaN(adsr.SustainRateValue)) adsr.SustainRate--;
			while (float.IsNaN(adsr.ReleaseRateValue)) adsr.ReleaseRate--;
			dstGrain.ADSR = adsr;
			// Codes 1, 2 and 3 select 20, 50 and 100 percent scaling, and any other code means
			// none.
			switch (srcGrain.PriorityScaling)
			{
			    default:
				    dstGrain.PriorityScaling = PriorityScaling.None;
				    break;
			    case 1:
				    dstGrain.PriorityScaling = PriorityScaling.Scale20Percent;
				    break;
			    case 2:
				    dstGrain.PriorityScaling = PriorityScaling.Scale50Percent;
				    break;
			    case 3:
				    dstGrain.PriorityScaling = PriorityScaling.Scale100Percent;
				    break;
			}
			// Reverb alone gives Wet and Reverb with Dry gives WetAndDry. Anything without Reverb
			// gives Dry, even when Dry is false.
			if (srcGrain.Reverb && srcGrain.Dry)
				dstGrain.EffectsRouting = EffectsRouting.WetAndDry;
			else if (srcGrain.Reverb)
				dstGrain.EffectsRouting = EffectsRouting.Wet;
			else
				dstGrain.EffectsRouting = EffectsRouting.Dry;
			dstGrain.KeepVoice = srcGrain.KeepVoice;

			if (srcGrain.HasAPParams)
			{
				// Four filters are read from parameter group 1, indexed by filter number.
				for (uint filter = 0; filter < 4; filter++)
				{
					IirFilter f = dstGrain.GetFilter((int)filter);
					float gain = srcGrain.GetAPParam(1, filter, "Gain", 0.0f);
					// Linear gain becomes decibels: 1 gives 0 dB, 0.5 gives about −6.02 dB, and 0
					// gives negative infinity.
					f.Gain = (float)Math.Log10(gain) * 20.0f;
					f.Type = (IirFilterType)(int)srcGrain.GetAPParam(1, filter, "Type", 0);
					float resonance = srcGrain.GetAPParam(1, filter, "Resonance", 0);
					// The same stored resonance value fills Resonance, Bandwidth or Slope
					// depending on filter type. Shelf slopes are scaled by 12, so 0.5 becomes 6.
					switch (f.Type)
					{
					case IirFilterType.LowPass:
					case IirFilterType.HighPass:
					case IirFilterType.AllPass:
						f.Resonance = resonance;
						break;
					case IirFilterType.BandPass:
					case IirFilterType.Notch:
					case IirFilterType.Peaking:
						f.Bandwidth = resonance;
						break;
					case IirFilterType.LowShelf:
					case IirFilterType.HighShelf:
						f.Slope = resonance * 12.0f;
						break;
					case IirFilterType.None:
					default:
						break;
					}
					f.Cutoff = srcGrain.GetAPParam(1, filter, "Cutoff", 1);
					dstGrain.SetFilter((int)filter, f);
				}
				// Group 2 supplies distortion: bit 0 of its Flags enables it, and Drive is
				// converted to decibels the same way as filter gain.
				dstGrain.Distortion = ((int)srcGrain.GetAPParam(2, 0, "Flags", 0) & 0x1) != 0;
				float drive = srcGrain.GetAPParam(2, 0, "Drive", 0);
				dstGrain.DistortionDrive = (float)Math.Log10(drive) * 20.0f;
			}
		}

		//---------------------------------------------------------------------

		private static void SetParentGrain(Bank bank, SfxFile.IGrain srcGrain, ParentGrain dstGrain)
		{
			// ChildSoundID −1 means the child is found by name, and any other value is an index
			// into bank.Sounds. An index outside the list stores Guid.Empty, and the name is
			// copied in both modes.
			dstGrain.ChildMode = (srcGrain.ChildSoundID == -1 ? ChildMode.ByName : ChildMode.ByIndex);
			if (dstGrain.ChildMode == ChildMode.ByIndex)
			{
				if (srcGrain.ChildSoundID >= 0 && srcGrain.ChildSoundID < bank.Sounds.Count)
					dstGrain.SoundGuid = bank.Sounds[srcGrain.ChildSoundID].Guid;
				else
					dstGrain.SoundGuid = Guid.Empty;
			}
			dstGrain.SoundName = srcGrain.ChildSoundName;
		}
	}
}
