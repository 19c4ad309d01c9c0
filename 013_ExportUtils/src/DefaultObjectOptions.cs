/*
 * Fallback options for any profile other than "Prop" or "Char" in
 * ObjectOptionsBase.GetObjectOptions. No component is read or written, only the name goes into
 * metadata as tags, and a single model file is reported as the resource.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ExportUtils
{
    public class DefaultObjectOptions : ObjectOptionsBase
    {
        public override void LocaliseComponent() {}
        public override void DelocaliseComponent() {}
        public override void LoadComponent(Home.Object.IObjectDef obj){}
             
        /// <summary>
        /// Leaves the object's components untouched.
        /// </summary>
        public override void SaveComponent(Home.Object.IObjectDef obj, XmlElement docElement, ExportEnvironment env)
        {
        
        }

        public override void InferComponentDefaults(ExportEnvironment ee) { }

        public override void UpdateMetadata(Home.Object.IObjectDef obj)
        {
            obj.Metadata.SetData("tags", Name, "lang", "en-GB");
        }

        public override List<string> GetResources(ExportEnvironment ee)
        {
            List<string> resources = new List<string>();
            // The folder and file name are joined without a separator, so "props/" and "lamp" give
            // "props/lamp.mdl".
            resources.Add(ee.SourceRel + ee.SourceFile + ".mdl");
            return resources;
        }

        public override List<string> GetResources(System.Xml.XmlElement docElement)
        {
            List<string> resources = new List<string>();
            string sourcePath = "";
            string sourceFile = "";
            try
            {
                // A missing node leaves the value empty through the caught exception; if both are
                // missing, the result is ".mdl".
                sourcePath = docElement.SelectSingleNode(@"/Info/SourceRel/text()").Value;
            }
            catch (NullReferenceException)
            {

            }
            try
            {
                sourceFile = docElement.SelectSingleNode(@"/Info/SourceFile/text()").Value;
            }
            catch (NullReferenceException)
            {

            }
            resources.Add(sourcePath + sourceFile + ".mdl");
            return resources;
        }

    }

}
