using System.Xml;
using System.Xml.XPath;
using System.IO;

namespace SceneUpdaterLib
{
    public class Converters
    {
        /// <summary>
        /// Runs any step that must happen before the stylesheet for this key is applied. It returns
        /// the file the transform should read: either the same file or a temporary merged copy.
        /// The companion files are found beside scenefile, the scene being upgraded.
        /// </summary>
        public static string PreTransformConvert(string key, string filename, string scenefile)
        {
            switch (key)
            {
                case "0_5_1_to_0_8_0":
                    return Convert051to080(filename, scenefile);
                default:
                    return filename;
            }
        }

        /// <summary>
        /// Merges game objects from the companion "_extras.scene" file into the main file's
        /// gap:gameObjectFolder. The result goes to a new temp file, so the input file itself is
        /// never modified.
        /// </summary>
        private static string Convert051to080(string filename, string scenefile)
        {
            //create object model of original file
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(filename);
            //create node to hold children from extras file
            XmlNode extrasNode = null;
            //get extras node from original file
            for (int i = 0; i < doc.DocumentElement.ChildNodes.Count; i++)
            {
                // If several folders match, the last one wins, and all extras are merged into that
                // one.
                if (doc.DocumentElement.ChildNodes.Item(i).Name == 
                    "gap:gameObjectFolder")
                {
                    extrasNode = doc.DocumentElement.ChildNodes.Item(i);
                }
            }
            //if there are no extras nodes, or if you don't have an extras
            //file just return the original filename
            if (extrasNode == null) return filename;
            // The name is derived by text replacement, so "level.scene" becomes
            // "level_extras.scene". Every ".scene" in the path is replaced, not only the
            // extension.
            string extrasFileName = scenefile.Replace(".scene", "_extras.scene");
            // With no companion file there is nothing to merge, and the original file is used
            // unchanged.
            if (!File.Exists(extrasFileName)) return filename;
            //create tmp file for the results
            string fn = Path.GetTempFileName();
            //create extras file in memory
            XmlDocument extrasDoc = new XmlDocument();
            extrasDoc.XmlResolver = null;
            extrasDoc.Load(extrasFileName);
            for (int i = 0; i < extrasDoc.DocumentElement.ChildNodes.Count; i++)
            {
                if (extrasDoc.DocumentElement.ChildNodes.Item(i).Name == 
                    "gap:gameObjectFolder")
                {
                    // Every folder in the extras file is merged into the same single folder of the
                    // main document.
                    FoundExtraSet(doc, extrasNode, extrasDoc.DocumentElement.ChildNodes.Item(i));
                }
            }
            //write merged document into tmp file
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // The merged document must be fully flushed and closed before the transform reopens
            // the temp file by name.
            XmlWriter xw = XmlWriter.Create(fn, settings);
            doc.WriteTo(xw);
            xw.Flush();
            xw.Close();
            //return tmp file
            return fn;
        }

        /// <summary>
        /// for each game object in extras folder, check if we need to move
        /// </summary>
        /// <param name="doc"></param>    
        /// <param name="extrasNode"></param>
        /// <param name="folderNode"></param>
        private static void FoundExtraSet(XmlDocument doc, XmlNode extrasNode,
            XmlNode folderNode)
        {
            // Matching entries are removed from extrasNode, not folderNode, so indexing folderNode
            // by j stays valid.
            for (int j = 0; j < folderNode.ChildNodes.Count; j++)
            {
                if (folderNode.ChildNodes.Item(j).Name == "gap:gameObject")
                {
                    //create a copy of the node we found
                    XmlNode copiedNode = doc.ImportNode(
                    folderNode.ChildNodes.Item(j), true);
                    //strip the ":DataRef" from the node we found in the
                    //copied node
                    string gameObjName = "";
                    if (copiedNode.Attributes["name"] != null)
                    {
                        // For example, "Tree:DataRef" becomes "Tree", which is the name the main
                        // file uses for the same object.
                        gameObjName = copiedNode.Attributes["name"].Value
                            .Replace(":DataRef", "");
                        copiedNode.Attributes["name"].Value = gameObjName;
                    }
                    //search for the node we found in the original
                    //xml document
                    foreach (XmlNode origNode in extrasNode.ChildNodes)
                    {
                        if (origNode.Name == "gap:gameObject")
                        {
                            if (origNode.Attributes["name"] != null &&
                                origNode.Attributes["name"].Value == gameObjName)
                            {
                                //if we find the game object, transfer the
                                //screenId from the original node to the
                                //copied node
                                if (origNode.Attributes["screenId"] != null)
                                {
                                    // screenId is taken from the main file's entry, so it
                                    // overrides any screenId the extras entry already carries.
                                    XmlAttribute screenidattr = doc.CreateAttribute("screenId");
                                    screenidattr.Value = origNode.Attributes["screenId"].Value;
                                    copiedNode.Attributes.Append(screenidattr);
                                }
                                //remove the now deprecated extra node
                                extrasNode.RemoveChild(origNode);
                            }
                        }
                    }
                    //append the copied node into the node
                    extrasNode.AppendChild(copiedNode);
                }
            }
        }
    }
}
