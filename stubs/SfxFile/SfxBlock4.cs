// Stands in for the SFX block library's version 4 file: an XML block, one element a field,
// with advanced packet parameters on its grains.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using SfxFile;

namespace SfxFile4
{
    public class SfxBlock : Block
    {
        public SfxBlock() { }

        public SfxBlock(string filename)
        {
            var doc = new XmlDocument();
            doc.Load(filename);
            var root = doc.DocumentElement;
            if (root.Name != "sfx-block") throw new XmlException("Not an SFX block: " + filename);
            Read(root, this);
            foreach (XmlElement e in root.SelectNodes("waveforms/waveform")) { var w = new Waveform(); Read(e, w); m_waves.Add(w); }
            foreach (XmlElement e in root.SelectNodes("sounds/sfx"))
            {
                var sfx = (Sfx)AddSfx();
                Read(e, sfx);
                foreach (XmlElement g in e.SelectNodes("grains/grain")) Read(g, sfx.AddGrain());
            }
            ResolveWaves();
        }

        protected override bool AdvancedPackets { get { return true; } }

        public override void Write(string filename)
        {
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (var w = XmlWriter.Create(filename, settings))
            {
                w.WriteStartDocument();
                w.WriteStartElement("sfx-block");
                w.WriteAttributeString("version", "4");
                Write(w, this);
                w.WriteStartElement("waveforms");
                foreach (var wave in m_waves) { w.WriteStartElement("waveform"); Write(w, wave); w.WriteEndElement(); }
                w.WriteEndElement();
                w.WriteStartElement("sounds");
                foreach (var sfx in m_sfx)
                {
                    w.WriteStartElement("sfx");
                    Write(w, sfx);
                    w.WriteStartElement("grains");
                    foreach (var grain in sfx.m_grains) { w.WriteStartElement("grain"); Write(w, grain); w.WriteEndElement(); }
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
            }
        }

        static void Write(XmlWriter w, object o)
        {
            foreach (var p in Fields(o.GetType()))
            {
                var v = p.GetValue(o, null);
                string text;
                if (v is byte[]) text = Convert.ToBase64String((byte[])v);
                else if (v is int[]) text = string.Join(" ", (int[])v);
                else if (v is float) text = ((float)v).ToString("R", CultureInfo.InvariantCulture);
                else text = Convert.ToString(v, CultureInfo.InvariantCulture);
                w.WriteElementString(p.Name, text);
            }
        }

        static void Read(XmlElement e, object o)
        {
            foreach (var p in Fields(o.GetType()))
            {
                var node = e[p.Name];
                if (node == null) continue;
                var text = node.InnerText;
                object v;
                if (p.PropertyType == typeof(byte[])) v = Convert.FromBase64String(text);
                else if (p.PropertyType == typeof(int[])) v = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                else v = Convert.ChangeType(text, p.PropertyType, CultureInfo.InvariantCulture);
                p.SetValue(o, v, null);
            }
        }
    }
}
