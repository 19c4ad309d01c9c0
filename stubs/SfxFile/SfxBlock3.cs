// Stands in for the SFX block library's version 3 file: a binary block, "SFX3" and then each
// object's fields in order (strings and arrays carry their lengths), without advanced packets.
using System;
using System.IO;
using System.Text;
using SfxFile;

namespace SfxFile3
{
    public class SfxBlock : Block
    {
        public SfxBlock() { }

        public SfxBlock(string filename)
        {
            using (var r = new BinaryReader(File.OpenRead(filename), Encoding.UTF8))
            {
                if (new string(r.ReadChars(4)) != "SFX3") throw new InvalidDataException("Not an SFX version 3 file: " + filename);
                Read(r, this);
                for (int n = r.ReadInt32(); n > 0; n--) { var w = new Waveform(); Read(r, w); m_waves.Add(w); }
                for (int n = r.ReadInt32(); n > 0; n--)
                {
                    var sfx = (Sfx)AddSfx();
                    Read(r, sfx);
                    for (int g = r.ReadInt32(); g > 0; g--) Read(r, sfx.AddGrain());
                }
            }
            ResolveWaves();
        }

        protected override bool AdvancedPackets { get { return false; } }

        public override void Write(string filename)
        {
            using (var w = new BinaryWriter(File.Create(filename), Encoding.UTF8))
            {
                w.Write(Encoding.ASCII.GetBytes("SFX3"));
                Write(w, this);
                w.Write(m_waves.Count);
                foreach (var wave in m_waves) Write(w, wave);
                w.Write(m_sfx.Count);
                foreach (var sfx in m_sfx)
                {
                    Write(w, sfx);
                    w.Write(sfx.m_grains.Count);
                    foreach (var grain in sfx.m_grains) Write(w, grain);
                }
            }
        }

        static void Write(BinaryWriter w, object o)
        {
            foreach (var p in Fields(o.GetType()))
            {
                var v = p.GetValue(o, null);
                switch (Type.GetTypeCode(p.PropertyType))
                {
                    case TypeCode.Boolean: w.Write((bool)v); break;
                    case TypeCode.Byte: w.Write((byte)v); break;
                    case TypeCode.SByte: w.Write((sbyte)v); break;
                    case TypeCode.Int16: w.Write((short)v); break;
                    case TypeCode.UInt16: w.Write((ushort)v); break;
                    case TypeCode.Int32: w.Write((int)v); break;
                    case TypeCode.UInt32: w.Write((uint)v); break;
                    case TypeCode.Single: w.Write((float)v); break;
                    case TypeCode.String: w.Write((string)v ?? ""); break;
                    default:
                        var bytes = v as byte[];
                        if (bytes != null) { w.Write(bytes.Length); w.Write(bytes); break; }
                        var ints = (int[])v;
                        w.Write(ints.Length);
                        foreach (var i in ints) w.Write(i);
                        break;
                }
            }
        }

        static void Read(BinaryReader r, object o)
        {
            foreach (var p in Fields(o.GetType()))
            {
                object v;
                switch (Type.GetTypeCode(p.PropertyType))
                {
                    case TypeCode.Boolean: v = r.ReadBoolean(); break;
                    case TypeCode.Byte: v = r.ReadByte(); break;
                    case TypeCode.SByte: v = r.ReadSByte(); break;
                    case TypeCode.Int16: v = r.ReadInt16(); break;
                    case TypeCode.UInt16: v = r.ReadUInt16(); break;
                    case TypeCode.Int32: v = r.ReadInt32(); break;
                    case TypeCode.UInt32: v = r.ReadUInt32(); break;
                    case TypeCode.Single: v = r.ReadSingle(); break;
                    case TypeCode.String: v = r.ReadString(); break;
                    default:
                        var length = r.ReadInt32();
                        if (p.PropertyType == typeof(byte[])) { v = r.ReadBytes(length); break; }
                        var ints = new int[length];
                        for (var i = 0; i < length; i++) ints[i] = r.ReadInt32();
                        v = ints;
                        break;
                }
                p.SetValue(o, v, null);
            }
        }
    }
}
