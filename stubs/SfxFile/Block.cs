// Stands in for the SFX block library: the block model shared by the version 3 (binary) and
// version 4 (XML) files. Each object's settable properties are its fields in the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SoundFiles;

namespace SfxFile
{
    public abstract class Block : ISfxBlock
    {
        internal readonly List<Waveform> m_waves = new List<Waveform>();
        internal readonly List<Sfx> m_sfx = new List<Sfx>();

        public string Name { get; set; } = "";
        public uint Id { get; set; }
        public bool HasNames { get; set; }
        public bool HasUserData { get; set; }
        public bool FixedAlloc { get; set; }
        public uint SRAMLocation { get; set; }
        public bool SRAMPaging { get; set; }
        public int SRAMAllocationSize { get; set; }

        public int NumWaves { get { return m_waves.Count; } }
        public int NumSfx { get { return m_sfx.Count; } }

        /// <summary>Whether grains carry advanced packet (filter, distortion) parameters.</summary>
        protected abstract bool AdvancedPackets { get; }

        /// <summary>
        /// Adds the first channel of a WAV, AIFF or VAG file. VAG data keeps its blocks behind a
        /// silent lead-in; PCM data follows a 16-byte header holding the loop start and end.
        /// </summary>
        public IWaveform AddWaveform(string path)
        {
            var wave = new Waveform { Index = m_waves.Count };
            using (var sf = new SoundFile(path))
            {
                var data = sf.GetData(0);
                wave.SampleRate = sf.SampleRate;
                wave.IsVag = sf.DataCodec != Codec.PCM;
                wave.Looping = sf.Looping;
                wave.Data = new byte[data.Length + 16];
                Array.Copy(data, 0, wave.Data, 16, data.Length);
                if (!wave.IsVag && sf.Looping)
                {
                    BitConverter.GetBytes(sf.LoopStart).CopyTo(wave.Data, 0);
                    BitConverter.GetBytes(sf.LoopEnd).CopyTo(wave.Data, 4);
                }
            }
            m_waves.Add(wave);
            return wave;
        }

        public IWaveform GetWaveform(int index) { return m_waves[index]; }

        public ISfx AddSfx()
        {
            var sfx = new Sfx(AdvancedPackets);
            m_sfx.Add(sfx);
            return sfx;
        }

        public ISfx GetSfx(int index) { return m_sfx[index]; }

        public abstract void Write(string filename);

        /// <summary>Points each grain's Wave at the waveform its index names.</summary>
        protected void ResolveWaves()
        {
            for (var i = 0; i < m_waves.Count; i++) m_waves[i].Index = i;
            foreach (var grain in m_sfx.SelectMany(s => s.m_grains))
                grain.Wave = grain.WaveIndex >= 0 && grain.WaveIndex < m_waves.Count ? m_waves[grain.WaveIndex] : null;
        }

        internal static IEnumerable<PropertyInfo> Fields(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetSetMethod() != null && (p.PropertyType.IsPrimitive || p.PropertyType == typeof(string)
                    || p.PropertyType == typeof(byte[]) || p.PropertyType == typeof(int[])))
                .OrderBy(p => p.MetadataToken);
        }
    }

    public class Waveform : IWaveform
    {
        public int Index { get; internal set; }
        public string Name { get; set; } = "";
        public string SourcePath { get; set; } = "";
        public int SampleRate { get; set; }
        public bool IsVag { get; set; }
        public bool Looping { get; set; }
        public bool LoopPointsAtEnd { get; set; }
        public byte[] Data { get; set; } = new byte[16];
    }

    public class Sfx : ISfx
    {
        internal readonly List<Grain> m_grains = new List<Grain>();
        readonly bool m_advancedPackets;

        public Sfx(bool advancedPackets) { m_advancedPackets = advancedPackets; }

        public string Name { get; set; } = "";
        public sbyte Vol { get; set; }
        public ushort Pan { get; set; }
        public int SFXLoops { get; set; }
        public sbyte VolGroup { get; set; }
        public bool VLimit { get; set; }
        public bool HiddenInHeaders { get; set; }
        public bool SmartPan { get; set; }
        public int[] UserData { get; set; } = new int[4];
        public bool InstLimitEnabled { get; set; }
        public sbyte InstLimit { get; set; }
        public int InstLimitReaction { get; set; }

        public int NumGrains { get { return m_grains.Count; } }

        public void SetUserData(int index, int value) { UserData[index] = value; }
        public int GetUserData(int index) { return UserData[index]; }

        public void SetInstLimit(bool enabled, sbyte limit, int reaction)
        {
            InstLimitEnabled = enabled;
            InstLimit = limit;
            InstLimitReaction = reaction;
        }

        public bool GetInstLimit(ref sbyte limit, ref int reaction)
        {
            limit = InstLimit;
            reaction = InstLimitReaction;
            return InstLimitEnabled;
        }

        public IGrain AddGrain()
        {
            var grain = new Grain(m_advancedPackets);
            m_grains.Add(grain);
            return grain;
        }

        public IGrain GetGrain(int index) { return m_grains[index]; }
    }

    public class Grain : IGrain
    {
        readonly bool m_advancedPackets;
        IWaveform m_wave;

        public Grain(bool advancedPackets) { m_advancedPackets = advancedPackets; }

        public int Type { get; set; }
        public uint Delay { get; set; }
        public string Name { get; set; } = "";
        public int WaveIndex { get; set; } = -1;
        public sbyte Priority { get; set; }
        public sbyte Vol { get; set; }
        public short Pan { get; set; }
        public ushort ADSR1 { get; set; }
        public ushort ADSR2 { get; set; }
        public int PriorityScaling { get; set; }
        public bool Reverb { get; set; }
        public bool Dry { get; set; }
        public bool KeepVoice { get; set; }
        public sbyte PBLow { get; set; }
        public sbyte PBHigh { get; set; }
        public sbyte CenterOffset { get; set; }
        public sbyte FineTune { get; set; }
        public sbyte NoiseClock { get; set; }
        public int ChildSoundID { get; set; }
        public string ChildSoundName { get; set; } = "";
        public int ChildVol { get; set; }
        public int ChildPan { get; set; }
        public int DuckerIndex { get; set; }
        public int DuckerTriggerGroup { get; set; }
        public uint DuckerTargetGroups { get; set; }
        public int DuckerAmount { get; set; }
        public int DuckerAttackTime { get; set; }
        public int DuckerReleaseTime { get; set; }
        public byte LFOWhich { get; set; }
        public byte LFOTarget { get; set; }
        public byte LFOTargetExtra { get; set; }
        public byte LFOShape { get; set; }
        public ushort LFODutyCycle { get; set; }
        public ushort LFODepth { get; set; }
        public ushort LFOFlags { get; set; }
        public uint LFOStepSize { get; set; }
        public ushort LFOStartOffset { get; set; }
        public uint ReverbCore { get; set; }
        public int ReverbType { get; set; }
        public int ReverbDepth { get; set; }
        public int ReverbDelay { get; set; }
        public int ReverbFeedback { get; set; }
        public int[] ControlParams { get; set; } = new int[3];
        public uint PluginId { get; set; }
        public uint PluginCommand { get; set; }
        public byte[] PluginArg { get; set; } = new byte[0];
        /// <summary>Advanced packet parameters as "packet/index/name=value" pairs, split by ';'.</summary>
        public string APParams { get; set; } = "";

        public IWaveform Wave
        {
            get { return m_wave; }
            set { m_wave = value; WaveIndex = value == null ? -1 : value.Index; }
        }

        public bool HasAPParams { get { return m_advancedPackets; } }

        public void SetControlParam(int index, int value) { ControlParams[index] = value; }
        public int GetControlParam(int index) { return ControlParams[index]; }

        public void SetAPParam(int packet, uint index, string name, float value)
        {
            var all = AP();
            all[packet + "/" + index + "/" + name] = value;
            APParams = string.Join(";", all.Select(p => p.Key + "=" + p.Value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)));
        }

        public float GetAPParam(int packet, uint index, string name, float defaultValue)
        {
            float value;
            return AP().TryGetValue(packet + "/" + index + "/" + name, out value) ? value : defaultValue;
        }

        Dictionary<string, float> AP()
        {
            return APParams.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('='))
                .ToDictionary(p => p[0], p => float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture));
        }

        public void SetPluginData(uint pluginId, uint commandIndex, byte[] arg)
        {
            PluginId = pluginId;
            PluginCommand = commandIndex;
            PluginArg = arg ?? new byte[0];
        }

        public byte[] GetPluginData(out uint pluginId, out uint commandIndex)
        {
            pluginId = PluginId;
            commandIndex = PluginCommand;
            return PluginArg;
        }
    }
}
