/*
 * Builds an SFX block from a Bank and writes it to a file, using the version 3 or version 4 block
 * format depending on the flag. Write copies the bank settings, exports each waveform to a
 * temporary file and adds it to the block, then adds one sfx per sound with its grains, and writes
 * the block last. SetGrain maps each grain's class to a numeric grain type and fills that type's
 * fields, calling SetAudibleGrain for sounding grains and SetParentGrain for grains that name a
 * child sound. Waveforms must be added before sounds: a waveform grain finds its block entry by
 * the waveform's index in the bank's list.
 */
using System;

namespace Banks {
	public class SfxExporter {
		
		public static void Write(Bank bank, string filename, bool version3) {
			SfxFile.ISfxBlock block;
			if (version3) {
				block = new SfxFile3.SfxBlock();
			} else {
				block = new SfxFile4.SfxBlock();
			}
			block.Name = bank.Name;
			block.Id = bank.ID.ToUInt();
			block.HasNames = bank.HasNames;
			block.HasUserData = bank.HasUserData;
			block.FixedAlloc = bank.FixedAlloc;
			block.SRAMLocation = bank.FixedAddress;
			block.SRAMPaging = bank.PageAlloc;
			block.SRAMAllocationSize = (int)bank.PageSize;
			
			using (TempFile tmpWav = new TempFile(".wav"))
			using (TempFile tmpVag = new TempFile(".vag")) {
				foreach (Waveform waveform in bank.Waveforms) {
					// The same two temporary paths are reused for every waveform, so each export
					// overwrites the previous one; ADPCM sources go to the .vag path and all
					// others to the .wav path.
					string filepath = waveform.Source.Codec == SoundFiles.Codec.ADPCM ? tmpVag.FileName : tmpWav.FileName;
					// Version 3 stores the PS2-processed audio, while version 4 stores the source
					// audio as is.
					if (version3) {
						waveform.ExportProcessed(Platform.PS2, filepath);
					} else {
						waveform.Source.Export(filepath);
					}
					
					SfxFile.IWaveform wave = block.AddWaveform(filepath);
					wave.Name = waveform.Name;
					wave.SourcePath = waveform.Source.SourcePath;
				}
			}
			
			foreach (Sound sound in bank.Sounds) {
				SfxFile.ISfx sfx = block.AddSfx();
				sfx.Name = sound.Name;
				sfx.Vol = (sbyte)sound.Volume;
				sfx.Pan = (ushort)sound.Pan;
				// Loop count is -1 when CalcLooping is set, whatever Looping says; otherwise 1 for
				// an explicitly looping sound and 0 for the rest.
				if (sound.CalcLooping) {
					sfx.SFXLoops = -1;
				} else if (sound.Looping == LoopState.Looping) {
					sfx.SFXLoops = 1;
				} else {
					sfx.SFXLoops = 0;
				}
				sfx.VolGroup = (sbyte)sound.VolumeGroup;
				sfx.VLimit = sound.VoiceLimit;
				sfx.HiddenInHeaders = sound.Hide;
				sfx.SmartPan = sound.SmartPan;
				
				UserData userData = sound.UserData;
				sfx.SetUserData(0, (int)userData.Data0);
				sfx.SetUserData(1, (int)userData.Data1);
				sfx.SetUserData(2, (int)userData.Data2);
				sfx.SetUserData(3, (int)userData.Data3);
				
				// Limiting is enabled whenever the mode is not None, and the mode is written as
				// its enum value minus one, so an enum value of 1 is written as 0.
				sfx.SetInstLimit(
					sound.InstanceLimitMode != InstanceLimitMode.None,
					(sbyte)sound.InstanceLimit,
					(int)sound.InstanceLimitMode - 1
				);
				
				foreach (Grain grain in sound.Grains) {
					SfxFile.IGrain sfxGrain = sfx.AddGrain();
					SetGrain(grain, sfxGrain, bank, block);
				}
			}
			
			// Only reached after every waveform and sound has been added, so the written file
			// holds the complete bank.
			block.Write(filename);
		}
		
		private static void SetAudibleGrain(AudibleGrain srcGrain, SfxFile.IGrain dstGrain) {
			dstGrain.Priority = (sbyte)srcGrain.Priority;
			
			// In a non-Direct mode the mode's enum value itself is stored in the volume field in
			// place of a level; pan below follows the same rule.
			if (srcGrain.VolumeMode == VolumePanMode.Direct) {
				dstGrain.Vol = (sbyte)srcGrain.Volume;
			} else {
				dstGrain.Vol = (sbyte)srcGrain.VolumeMode;
			}
			if (srcGrain.PanMode == VolumePanMode.Direct) {
				dstGrain.Pan = (short)srcGrain.Pan;
			} else {
				dstGrain.Pan = (short)srcGrain.PanMode;
			}
			
			dstGrain.ADSR1 = srcGrain.ADSR.ADSR1;
			dstGrain.ADSR2 = srcGrain.ADSR.ADSR2;
			
			
			dstGrain.PriorityScaling = (int)srcGrain.PriorityScaling;
			// WetAndDry sets both the reverb and dry flags; Wet sets only reverb and Dry sets only
			// dry.
			dstGrain.Reverb = (srcGrain.EffectsRouting == EffectsRouting.Wet ||
				srcGrain.EffectsRouting == EffectsRouting.WetAndDry);
			dstGrain.Dry = (srcGrain.EffectsRouting == EffectsRouting.Dry ||
				srcGrain.EffectsRouting == EffectsRouting.WetAndDry);
			dstGrain.KeepVoice = srcGrain.KeepVoice;
			
			// Filter settings go in parameter group 1, one slot for each of the four filters, and
			// distortion settings go in group 2.
			if (dstGrain.HasAPParams) {
				for (int i = 0 ; i < 4 ; i++) {
					IirFilter filter = srcGrain.GetFilter(i);
					dstGrain.SetAPParam(1, (uint)i, "Type", (float)filter.Type);
					// Converts decibels to a linear amplitude factor: 0 dB gives 1.0, 6 dB about
					// 1.995 and -20 dB gives 0.1.
					float gain = (float)Math.Pow(10, filter.Gain / 20f);
					dstGrain.SetAPParam(1, (uint)i, "Gain", gain);
					float resOrWidth = 0;
					// The "Resonance" slot carries resonance, bandwidth or slope depending on
					// filter type; shelf slopes are divided by 12, so a slope of 12 is written as
					// 1.0, and any type not listed leaves 0.
					switch (filter.Type) {
						case IirFilterType.None:
						case IirFilterType.LowPass:
						case IirFilterType.HighPass:
						case IirFilterType.AllPass:
							resOrWidth = filter.Resonance;
							break;
						case IirFilterType.BandPass:
						case IirFilterType.Notch:
						case IirFilterType.Peaking:
							resOrWidth = filter.Bandwidth;
							break;
						case IirFilterType.LowShelf:
						case IirFilterType.HighShelf:
							resOrWidth = filter.Slope / 12f;
							break;
					}
					dstGrain.SetAPParam(1, (uint)i, "Resonance", resOrWidth);
					dstGrain.SetAPParam(1, (uint)i, "Cutoff", filter.Cutoff);
				}
				
				dstGrain.SetAPParam(2, 0, "Flags", (srcGrain.Distortion ? 1 : 0));
				// Same decibel-to-amplitude conversion as the filter gain.
				float drive = (float)Math.Pow(10, srcGrain.DistortionDrive / 20f);
				dstGrain.SetAPParam(2, 0, "Drive", drive);
				// couldn't find an easy way to convert dB to output gain ... so set to gain of 1.0
				float gainVal = 1.0f;
				dstGrain.SetAPParam(2, 0, "OutputGain", gainVal);
			}
		}
		
		private static void SetParentGrain(ParentGrain srcGrain, SfxFile.IGrain dstGrain) {
			// A child chosen by name gets ID -1 and its name; a child chosen by index gets the
			// index and an empty name.
			if (srcGrain.ChildMode == ChildMode.ByName) {
				dstGrain.ChildSoundID = -1;
				dstGrain.ChildSoundName = srcGrain.SoundName;
			} else {
				dstGrain.ChildSoundID = srcGrain.SoundIndex;
				dstGrain.ChildSoundName = "";
			}
		}
		
		private static void SetGrain(Grain srcGrain, SfxFile.IGrain dstGrain, Bank bank, SfxFile.ISfxBlock sfxBlock) {
			// The delay is set for every grain type before dispatching on the class.
			dstGrain.Delay = (uint)srcGrain.Delay;
			
			// The first matching "is" check wins, so a class deriving from another listed class is
			// handled by whichever check comes first.
			if (srcGrain is AddPitchbendGrain) {
				AddPitchbendGrain grain = (AddPitchbendGrain)srcGrain;
				dstGrain.Type = 29;
				dstGrain.SetControlParam(0, grain.Pitchbend);
			} else if (srcGrain is AddRegisterGrain) {
				AddRegisterGrain grain = (AddRegisterGrain)srcGrain;
				dstGrain.Type = 40;
				dstGrain.SetControlParam(0, grain.Value);
				dstGrain.SetControlParam(1, grain.Register);
			} else if (srcGrain is BranchChildGrain) {
				dstGrain.Type = 8;
				SetParentGrain((BranchChildGrain)srcGrain, dstGrain);
			} else if (srcGrain is CopyRegisterGrain) {
				CopyRegisterGrain grain = (CopyRegisterGrain)srcGrain;
				dstGrain.Type = 44;
				dstGrain.SetControlParam(0, grain.SrcRegister);
				dstGrain.SetControlParam(1, grain.DstRegister);
			} else if (srcGrain is DecrementRegisterGrain) {
				DecrementRegisterGrain grain = (DecrementRegisterGrain)srcGrain;
				dstGrain.Type = 33;
				dstGrain.SetControlParam(0, grain.Register);
			} else if (srcGrain is DuckerGrain) {
				DuckerGrain duckGrain = (DuckerGrain)srcGrain;
				dstGrain.Type = 10;
				dstGrain.DuckerIndex = duckGrain.Ducker;
				dstGrain.DuckerTriggerGroup = duckGrain.TriggerGroup;
				dstGrain.DuckerTargetGroups = duckGrain.TargetGroups;
				// Level and times are scaled by 65536 and rounded, so a level of 0.5 becomes
				// 32768.
				dstGrain.DuckerAmount = (int)Math.Round(duckGrain.Level * 65536);;
				dstGrain.DuckerAttackTime = (int)Math.Round(duckGrain.AttackTime * 65536);
				dstGrain.DuckerReleaseTime = (int)Math.Round(duckGrain.ReleaseTime * 65536);
			} else if (srcGrain is GotoMarkerGrain) {
				GotoMarkerGrain grain = (GotoMarkerGrain)srcGrain;
				dstGrain.Type = 36;
				dstGrain.SetControlParam(0, grain.Number);
			} else if (srcGrain is GotoRandomMarkerGrain) {
				GotoRandomMarkerGrain grain = (GotoRandomMarkerGrain)srcGrain;
				dstGrain.Type = 37;
				dstGrain.SetControlParam(0, grain.NumberMin);
				dstGrain.SetControlParam(1, grain.NumberMax);
			} else if (srcGrain is IncrementRegisterGrain) {
				IncrementRegisterGrain grain = (IncrementRegisterGrain)srcGrain;
				dstGrain.Type = 32;
				dstGrain.SetControlParam(0, grain.Register);
			} else if (srcGrain is KeyOffGrain) {
				dstGrain.Type = 41;
			} else if (srcGrain is LfoGrain) {
				LfoGrain lfoGrain = (LfoGrain)srcGrain;
				dstGrain.Type = 4;
				dstGrain.LFOWhich = (byte)lfoGrain.Lfo;
				dstGrain.LFOTarget = (byte)lfoGrain.Target;
				dstGrain.LFOTargetExtra = (byte)lfoGrain.TargetLfo;
				dstGrain.LFOShape = (byte)lfoGrain.Shape;
				// Duty cycle, given in percent, maps onto 0 to 2048, so 50 becomes 1024; start
				// offset below uses the same scale.
				dstGrain.LFODutyCycle = (ushort)Math.Round(lfoGrain.DutyCycle * 2048f / 100f);
				dstGrain.LFODepth = (ushort)Math.Round(lfoGrain.Depth * 1024f / 100f); // scaled Depth to [0, 1024]
				int flags = 0;
				// Bit 0 holds Invert and bit 1 holds RandomOffset, so both together give 3.
				if (lfoGrain.Invert)       flags |= 1;
				if (lfoGrain.RandomOffset) flags |= 2;
				dstGrain.LFOFlags = (ushort)flags;
				// Rate is scaled by 2048/240 and then by 65536: a rate of 240 gives 2048 × 65536 =
				// 134217728, and a rate of 1 gives about 559241.
				dstGrain.LFOStepSize = (uint)Math.Round(lfoGrain.Rate * 2048f / 240f * 65536f);
				dstGrain.LFOStartOffset = (ushort)Math.Round(lfoGrain.Offset * 2048f / 100f);
			} else if (srcGrain is LoopContinueGrain) {
				dstGrain.Type = 23;
			} else if (srcGrain is LoopEndGrain) {
				dstGrain.Type = 22;
			} else if (srcGrain is LoopStartGrain) {
				dstGrain.Type = 21;
			} else if (srcGrain is MarkerGrain) {
				MarkerGrain grain = (MarkerGrain)srcGrain;
				dstGrain.Type = 35;
				dstGrain.SetControlParam(0, grain.Number);
			} else if (srcGrain is NoiseGrain) {
				NoiseGrain grain = (NoiseGrain)srcGrain;
				dstGrain.Type = 9;
				dstGrain.NoiseClock = (sbyte)grain.Clock;
				SetAudibleGrain(grain, dstGrain);
			} else if (srcGrain is NullGrain) {
				dstGrain.Type = 20;
			} else if (srcGrain is OnStopGrain) {
				dstGrain.Type = 43;
			} else if (srcGrain is PlayCycleGrain) {
				PlayCycleGrain grain = (PlayCycleGrain)srcGrain;
				dstGrain.Type = 39;
				dstGrain.SetControlParam(0, grain.NumSets);
				dstGrain.SetControlParam(1, grain.NumGrains);
			} else if (srcGrain is PluginGrain) {
				PluginGrain grain = (PluginGrain)srcGrain;
				dstGrain.Type = 7;
				dstGrain.SetPluginData(grain.PluginID.ToUInt(), (uint)grain.CommandIndex, grain.Arg);
			} else if (srcGrain is RandomDelayGrain) {
				RandomDelayGrain grain = (RandomDelayGrain)srcGrain;
				dstGrain.Type = 26;
				dstGrain.SetControlParam(0, grain.MaxDelay);
			} else if (srcGrain is RandomPitchbendGrain) {
				RandomPitchbendGrain grain = (RandomPitchbendGrain)srcGrain;
				dstGrain.Type = 27;
				dstGrain.SetControlParam(0, grain.Percent);
			} else if (srcGrain is RandomPlayGrain) {
				RandomPlayGrain grain = (RandomPlayGrain)srcGrain;
				dstGrain.Type = 25;
				dstGrain.SetControlParam(0, grain.NumSets);
				dstGrain.SetControlParam(1, grain.NumGrains);
			} else if (srcGrain is RandomRegisterGrain) {
				RandomRegisterGrain grain = (RandomRegisterGrain)srcGrain;
				dstGrain.Type = 31;
				dstGrain.SetControlParam(0, grain.Register);
				dstGrain.SetControlParam(1, grain.ValueMin);
				dstGrain.SetControlParam(2, grain.ValueMax);
			} else if (srcGrain is ReverbGrain) {
				ReverbGrain grain = (ReverbGrain)srcGrain;
				dstGrain.Type = 11;
				// Core0 sets bit 0 and Core1 sets bit 1, so enabling both cores gives 3.
				dstGrain.ReverbCore = (uint)((grain.Core0 ? 1 : 0) | (grain.Core1 ? 1 : 0) << 1);
				// Each reverb setting whose Set flag is off is written as -1 rather than its
				// stored value.
				dstGrain.ReverbType = grain.SetReverbType ? (int)grain.ReverbType : -1;
				dstGrain.ReverbDepth = grain.SetDepth ? grain.Depth : -1;
				dstGrain.ReverbDelay = grain.SetDelay ? grain.ReverbDelay : -1;
				dstGrain.ReverbFeedback = grain.SetFeedback ? grain.Feedback : -1;
			} else if (srcGrain is SetPitchbendGrain) {
				SetPitchbendGrain grain = (SetPitchbendGrain)srcGrain;
				dstGrain.Type = 28;
				dstGrain.SetControlParam(0, grain.Pitchbend);
			} else if (srcGrain is SetRegisterGrain) {
				SetRegisterGrain grain = (SetRegisterGrain)srcGrain;
				dstGrain.Type = 30;
				dstGrain.SetControlParam(0, grain.Register);
				dstGrain.SetControlParam(1, grain.Value);
			} else if (srcGrain is SilenceGrain) {
				dstGrain.Type = 42;
			} else if (srcGrain is StartChildGrain) {
				StartChildGrain grain = (StartChildGrain)srcGrain;
				dstGrain.Type = 5;
				// As with audible grains, a non-Direct mode's enum value is written in place of
				// the child's volume or pan.
				if (grain.VolumeMode == VolumePanMode.Direct) {
					dstGrain.ChildVol = grain.Volume;
				} else {
					dstGrain.ChildVol = (int)grain.VolumeMode;
				}
				if (grain.PanMode == VolumePanMode.Direct) {
					dstGrain.ChildPan = grain.Pan;
				} else {
					dstGrain.ChildPan = (int)grain.PanMode;
				}
				SetParentGrain(grain, dstGrain);
			} else if (srcGrain is StopChildGrain) {
				dstGrain.Type = 6;
				SetParentGrain((StopChildGrain)srcGrain, dstGrain);
			} else if (srcGrain is StopGrain) {
				dstGrain.Type = 24;
			} else if (srcGrain is TestRegisterGrain) {
				TestRegisterGrain grain = (TestRegisterGrain)srcGrain;
				dstGrain.Type = 34;
				dstGrain.SetControlParam(0, grain.Register);
				dstGrain.SetControlParam(1, (int)grain.Test);
				dstGrain.SetControlParam(2, grain.Value);
			} else if (srcGrain is WaitVoicesGrain) {
				dstGrain.Type = 38;
			} else if (srcGrain is WaveformGrain) {
				WaveformGrain grain = (WaveformGrain)srcGrain;
				dstGrain.Type = 1;
				
				// The index in the bank's list matches the block's waveform order, because Write
				// added the waveforms in that same order.
				int waveform = bank.Waveforms.IndexOf(grain.Waveform);
				dstGrain.Name = grain.Waveform.Name;
				dstGrain.Wave = sfxBlock.GetWaveform(waveform);
				dstGrain.PBLow = (sbyte)grain.PitchBendLow;
				dstGrain.PBHigh = (sbyte)grain.PitchBendHigh;
				// NoteTune splits into whole semitones by floor plus hundredths for the remainder:
				// 2.5 gives 2 and 50, and -1.25 gives -2 and 75.
				int centerOffset = (int)Math.Floor(grain.NoteTune);
				int fineTune = (int)((grain.NoteTune - centerOffset) * 100);
				dstGrain.CenterOffset = (sbyte)centerOffset;
				dstGrain.FineTune = (sbyte)fineTune;
				SetAudibleGrain(grain, dstGrain);
			} else {
				// Any other grain class stops the export with an exception.
				throw new ApplicationException("Unsupported grain type: " + srcGrain.GetType().ToString());
			}
		}
	}
}
