using System.IO;
using System;
using Pridaren.Dom;
using Pridaren.Games;
using System.Xml;
using Home.Core;
using System.Text;

namespace SceneEditor
{
    class ScenePersister : Pridaren.Dom.DomXmlPersister
    {
        public ScenePersister()
            : base("scene")
        { }
        public ScenePersister(XmlResolver xmlResolver)
            : base(xmlResolver, "scene")
        {  }

        /// <summary>
        /// Model references ending ".velvabex" under an "/intermediate/" folder are stored as the
        /// ".mdl" under "/build/", e.g. "x/intermediate/a.velvabex" becomes "x/build/a.mdl"; other
        /// ".velvabex" references are stored unchanged.
        /// </summary>
        protected override string GetPersistentForm(string path)
        {
            if (path.EndsWith(".velvabex", StringComparison.InvariantCultureIgnoreCase))
            {
                // the same length as the path (a simplified "file://" URI is shorter), so the index below fits it
                string lower = path.Replace('\\', '/').ToLower();
                StringBuilder builder = new StringBuilder();
                builder.Append(Path.ChangeExtension(path, ".mdl"));
                string intermediate = "/intermediate/";
                string build = "/build/";
                // A path without "/intermediate/" has no built model and is kept as it is.
                int index = lower.IndexOf(intermediate);
                if (index >= 0)
                {
                    builder.Remove(index, intermediate.Length);
                    builder.Insert(index, build);
                    path = builder.ToString();
                }
            }
            return base.GetPersistentForm(path);
        }


        public override void Write(Stream stream, DomObject rootDomObject)
        {
            base.Write(stream, rootDomObject);
        }
    }
}
