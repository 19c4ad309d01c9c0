// Stands in for the SFX block library (SfxFile, SfxFile3, SfxFile4) that the bank importer and
// exporter use: a block of waveforms and sounds (SFX) made of grains, written and read as a
// binary version 3 file or an XML version 4 file.
namespace SfxFile
{
    public interface ISfxBlock
    {
        string Name { get; set; }
        uint Id { get; set; }
        bool HasNames { get; set; }
        bool HasUserData { get; set; }
        bool FixedAlloc { get; set; }
        uint SRAMLocation { get; set; }
        bool SRAMPaging { get; set; }
        int SRAMAllocationSize { get; set; }
        int NumWaves { get; }
        int NumSfx { get; }
        IWaveform AddWaveform(string path);
        IWaveform GetWaveform(int index);
        ISfx AddSfx();
        ISfx GetSfx(int index);
        void Write(string filename);
    }

    public interface IWaveform
    {
        int Index { get; }
        string Name { get; set; }
        string SourcePath { get; set; }
        int SampleRate { get; }
        bool IsVag { get; }
        bool Looping { get; }
        bool LoopPointsAtEnd { get; }
        byte[] Data { get; }
    }

    public interface ISfx
    {
        string Name { get; set; }
        sbyte Vol { get; set; }
        ushort Pan { get; set; }
        int SFXLoops { get; set; }
        sbyte VolGroup { get; set; }
        bool VLimit { get; set; }
        bool HiddenInHeaders { get; set; }
        bool SmartPan { get; set; }
        int NumGrains { get; }
        void SetUserData(int index, int value);
        int GetUserData(int index);
        void SetInstLimit(bool enabled, sbyte limit, int reaction);
        bool GetInstLimit(ref sbyte limit, ref int reaction);
        IGrain AddGrain();
        IGrain GetGrain(int index);
    }

    public interface IGrain
    {
        int Type { get; set; }
        uint Delay { get; set; }
        string Name { get; set; }
        IWaveform Wave { get; set; }
        sbyte Priority { get; set; }
        sbyte Vol { get; set; }
        short Pan { get; set; }
        ushort ADSR1 { get; set; }
        ushort ADSR2 { get; set; }
        int PriorityScaling { get; set; }
        bool Reverb { get; set; }
        bool Dry { get; set; }
        bool KeepVoice { get; set; }
        bool HasAPParams { get; }
        sbyte PBLow { get; set; }
        sbyte PBHigh { get; set; }
        sbyte CenterOffset { get; set; }
        sbyte FineTune { get; set; }
        sbyte NoiseClock { get; set; }
        int ChildSoundID { get; set; }
        string ChildSoundName { get; set; }
        int ChildVol { get; set; }
        int ChildPan { get; set; }
        int DuckerIndex { get; set; }
        int DuckerTriggerGroup { get; set; }
        uint DuckerTargetGroups { get; set; }
        int DuckerAmount { get; set; }
        int DuckerAttackTime { get; set; }
        int DuckerReleaseTime { get; set; }
        byte LFOWhich { get; set; }
        byte LFOTarget { get; set; }
        byte LFOTargetExtra { get; set; }
        byte LFOShape { get; set; }
        ushort LFODutyCycle { get; set; }
        ushort LFODepth { get; set; }
        ushort LFOFlags { get; set; }
        uint LFOStepSize { get; set; }
        ushort LFOStartOffset { get; set; }
        uint ReverbCore { get; set; }
        int ReverbType { get; set; }
        int ReverbDepth { get; set; }
        int ReverbDelay { get; set; }
        int ReverbFeedback { get; set; }
        void SetControlParam(int index, int value);
        int GetControlParam(int index);
        void SetAPParam(int packet, uint index, string name, float value);
        float GetAPParam(int packet, uint index, string name, float defaultValue);
        void SetPluginData(uint pluginId, uint commandIndex, byte[] arg);
        byte[] GetPluginData(out uint pluginId, out uint commandIndex);
    }
}
