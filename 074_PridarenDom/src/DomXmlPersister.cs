using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Sce.Atf;

namespace Pridaren.Dom
{
    /// <summary>
    /// Implementation of DOM persister for XML-format data files</summary>
    public class DomXmlPersister : DomFilePersister
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="extension">Default extension</param>
        public DomXmlPersister(string extension)
            : base(new string[] { extension })
        {
        }

        /// <summary>
        /// Constructor</summary>
        /// <param name="xmlResolver">XML resolver</param>
        /// <param name="extension">Default extension</param>
        public DomXmlPersister(XmlResolver xmlResolver, string extension)
            : base(xmlResolver, new string[] { extension })
        {
        }

        /// <summary>
        /// Sets the resource root</summary>
        public static string ResourceRoot
        {
            get { return s_resourceRoot; }
            set
            {
                // The root is stored canonical and with '/' separators so it matches the text
                // inside persisted file URIs when the token is substituted.
                if (!PathUtil.IsValidPath(value))
                    throw new ArgumentException("Resource root can only be set to a valid path");

                value = PathUtil.GetCanonicalPath(value);
                value = value.Replace('\\', '/');
                // with its last '/', as the token "resource_root/" stands for it: a link reads back as the
                // XmlResourceResolver's "file://resource_root/<path>"
                s_resourceRoot = value.TrimEnd('/') + "/";
                // the resolver that makes and resolves the root-relative links reads the same root
                XmlResourceResolver.ResourceRoot = value;
            }
        }

        /// <summary>
        /// Gets or sets whether default attributes are persisted</summary>
        public static bool PersistDefaultAttributes
        {
            get { return s_persistDefaultAttributes; }
            set { s_persistDefaultAttributes = value; }
        }

        /// <summary>
        /// Reads an object from the given stream</summary>
        /// <param name="stream">Stream to read from</param>
        /// <returns>Read object</returns>
        public override DomObject Read(Stream stream)
        {
            DomObject domObject = null;
            using (XmlReader reader = XmlReader.Create(stream))
            {
                // The reader is moved to the root element so its name selects the registered
                // schema root.
                reader.MoveToContent();
                string ns = reader.NamespaceURI;
                var rootName = new XmlQualifiedName(reader.LocalName, ns);

                DomMetaElement rootElement = DomSchemaRegistry.GetRootElement(rootName);
                if (rootElement == null)
                {
                    throw new InvalidOperationException("Unknown root element");
                }

                // Read() is called internally, so no need to call Read() before this call.
                domObject = ReadElement(rootElement, reader);

                reader.Close();
            }

            return domObject;
        }

        /// <summary>
        /// Writes an object to a given stream</summary>
        /// <param name="stream">Stream to write to</param>
        /// <param name="rootDomObject">Root object to write</param>
        public override void Write(Stream stream, DomObject rootDomObject)
        {
            var settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "\t";

            // Assigning the \r and \n are just to make the indentation consistent with the output on Linux, MacOS, and Windows
            settings.NewLineHandling = NewLineHandling.Replace;
            // A fixed CRLF gives the same line endings in output on every platform.
            settings.NewLineChars = "\r\n";

            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();

                DomSchema schema = rootDomObject.Collection.Schema;

                WriteElement(rootDomObject, writer, schema);
                writer.WriteEndDocument();

                writer.Close();
            }
        }

        /// <summary>
        /// Gets a normalized form of the given string value</summary>
        /// <param name="nameString">Attribute or element name</param>
        /// <param name="valueString">Attribute or element value</param>
        /// <returns>Normalized form of the given string value, just the <paramref name="valueString"/> by default</returns>
        protected virtual string GetNormalizedForm(string nameString, string valueString)
        {
            return valueString;
        }

        /// <summary>
        /// Reads an element from an XmlReader</summary>
        /// <param name="metaElement">Meta-element for the element to be read</param>
        /// <param name="reader">XmlReader</param>
        /// <returns>Read object</returns>
        protected virtual DomObject ReadElement(DomMetaElement metaElement, XmlReader reader)
        {
            DomComplexType childType = GetChildType(metaElement.Type, reader);

            DomObject domObject = new DomObject(metaElement, childType);
            // One is counted off for each required attribute found. The check assumes each
            // required attribute appears at most once; any other count throws.
            int requiredAttributes = childType.RequiredAttributes;
            while (reader.MoveToNextAttribute())
            {
                // Only attributes without a prefix, or in the type's own namespace, are read;
                // xsi:type and foreign attributes are skipped here.
                if (reader.Prefix == string.Empty
                    || reader.LookupNamespace(reader.Prefix) == childType.Name.Namespace)
                {
                    DomMetaAttribute dma = childType.GetAttribute(reader.LocalName);
                    if (dma != null)
                    {
                        string value = reader.Value;
                        if (dma.Type.TypeEnum == DomSimpleType.SimpleType.Uri)
                        {
                            // Uri attributes pass the overridable normalization first, then the
                            // resource root token is expanded.
                            value = GetNormalizedForm(reader.LocalName, value);
                            value = GetLocalForm(value);
                        }

                        object convertedValue = dma.Type.Convert(value);
                        domObject.SetAttribute(dma.Name, convertedValue);
                        if (dma.Required)
                        {
                            requiredAttributes--;
                        }
                    }
                }
            }

            if (requiredAttributes != 0)
            {
                throw new InvalidOperationException("Missing required attribute");
            }

            // The reader is returned to the element before testing IsEmptyElement, because it may
            // be sitting on an attribute.
            reader.MoveToElement();
            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        DomMetaElement child = childType.GetChild(reader.LocalName);
                        if (child != null)
                        {
                            DomObject childValue = ReadElement(child, reader);
                            domObject.AddChild(child, childValue);
                        }
                        else
                        {
                            // Unknown child elements are skipped whole so their subtree is not
                            // read as children of this element.
                            if (!reader.IsEmptyElement)
                            {
                                int depth = reader.Depth;
                                while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth)) { }
                            }
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.Text)
                    {
                        if (childType.ValueType != null)
                        {
                            domObject.Value = childType.ValueType.Convert(reader.Value);
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        // The loop stops at this element's own end tag; nested end tags are
                        // consumed by the recursive calls.
                        break;
                    }
                }
            }

            reader.MoveToContent();
            return domObject;
        }

        /// <summary>
        /// Writes an element through an XmlWriter</summary>
        /// <param name="domObject">Object to be written</param>
        /// <param name="writer">XmlWriter</param>
        /// <param name="schema">Schema this object is written with. If null, the prefixes must have already been written in a prior function call</param>
        protected virtual void WriteElement(DomObject domObject, XmlWriter writer, DomSchema schema)
        {
            string ns = domObject.MetaElement.QualifiedName.Namespace;
            string prefix;

            if (schema != null)
            {
                prefix = schema.GetPrefix(ns);
                if (prefix == null)
                {
                    prefix = GeneratePrefix(ns);
                }

                writer.WriteStartElement(prefix, domObject.MetaElement.Name, ns);

                // add namespace declarations
                // assume that 'xsi' prefix is reserved
                writer.WriteAttributeString(
                    "xmlns", "xsi",
                    null,
                    "http://www.w3.org/2001/XMLSchema-instance");

                foreach (XmlQualifiedName name in schema.Namespaces)
                {
                    // The element's own prefix is already declared by WriteStartElement, and xsi
                    // was written above, so both are left out here.
                    if (name.Name != prefix && name.Name != "xsi")
                    {
                        writer.WriteAttributeString("xmlns", name.Name, null, name.Namespace);
                    }
                }
            }
            else
            {
                prefix = writer.LookupPrefix(ns);
                if (prefix == null)
                {
                    prefix = GeneratePrefix(ns);
                }

                writer.WriteStartElement(prefix, domObject.MetaElement.Name, ns);
            }

            DomComplexType type = domObject.Type;

            // xsi:type is written only when the runtime type differs from the element's declared
            // type, which GetChildType reads back.
            if (domObject.MetaElement.Type != type)
            {
                string idString = type.Name.Name;
                string typeNamespace = type.Name.Namespace;
                
                // type is declared using a new namespace, define the prefix on the reffering element
                string typePrefix = writer.LookupPrefix(typeNamespace);
                if (typePrefix == null)
                {
                    typePrefix = GeneratePrefix(typeNamespace);
                    writer.WriteAttributeString("xmlns", typePrefix, null, typeNamespace);
                }

                if (typePrefix != string.Empty)
                    idString = typePrefix + ":" + idString;
                
                writer.WriteAttributeString("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance", idString);
            }

            foreach (DomMetaAttribute attribute in type.Attributes)
            {
                // Optional attributes still at their default are left out unless
                // PersistDefaultAttributes is set; required attributes are always written.
                if (!s_persistDefaultAttributes && !attribute.Required && domObject.IsAttributeSetToDefault(attribute))
                    continue;

                object attributeValue = domObject.GetAttribute(attribute);
                string valueString = attribute.Type.Convert(attributeValue);
                if (attribute.Type.TypeEnum == DomSimpleType.SimpleType.Uri)
                {
                    valueString = GetPersistentForm(valueString);
                }
                writer.WriteAttributeString(attribute.Name, valueString);
            }

            if (!domObject.IsValueDefault)
                writer.WriteString(type.ValueType.Convert(domObject.Value));

            foreach (DomMetaElement child in type.Children)
            {
                IEnumerable<DomObject> children = domObject.GetChildren(child.Name);

                foreach (DomObject childValue in children)
                {
                    // Children pass a null schema so namespace declarations appear only on the
                    // root element.
                    WriteElement(childValue, writer, null);
                }
            }

            writer.WriteEndElement();
        }

        private string GeneratePrefix(string ns)
        {
            string prefix = null;
            // An empty namespace gets a null prefix (no prefix). An unknown namespace gets "_p"
            // plus the current map count, for example "_p0".
            if (!(string.IsNullOrEmpty(ns) || m_inlinePrefixes.TryGetValue(ns, out prefix)))
            {
                int count = m_inlinePrefixes.Count;
                prefix = "_p" + count;
                m_inlinePrefixes.Add(ns, prefix);
            }
            return prefix;
        }

        private static DomComplexType GetChildType(DomComplexType type, XmlReader reader)
        {
            DomComplexType childType = type;

            // The literal "xsi:type" name is matched, so the prefix in the file must be "xsi".
            string idString = reader.GetAttribute("xsi:type");

            // If the attribute is null, then the current element is the same type as the containment type
            if (idString != null)
            {
                string ns = String.Empty;

                int index = idString.IndexOf(':');
                if (index >= 0)
                {
                    ns = idString.Substring(0, index);
                    index++;
                    idString = idString.Substring(index, idString.Length - index);
                }

                // An unprefixed type name looks up the default namespace through the empty prefix.
                string fullNs = reader.LookupNamespace(ns);
                var typeName = new XmlQualifiedName(idString, fullNs);
                childType = DomSchemaRegistry.GetComplexType(typeName);

                if (childType == null)
                {
                    throw new InvalidOperationException("Unknown derived type");
                }
            }

            return childType;
        }

        /// <summary>
        /// Gets the persistent form of a file path</summary>
        /// <param name="path">Path being saved out</param>
        /// <returns>Normalized form of a file path before it gets persisted into a DAE</returns>
        protected virtual string GetPersistentForm(string path)
        {
            // Persist the URI in a platform-independent manner.
            // If in a file URI scheme, make sure that the PathPrefix is stored as a token, so that it is
            // found when the file is subsequently loaded on another computer.
            if (path.StartsWith(s_fileSchemePrefix, StringComparison.OrdinalIgnoreCase))
            {
                if (s_resourceRoot != null)
                {

                    // Persist the slashes as '/' always
                    path = path.Replace(s_resourceRoot, s_resourceRootToken);
                }
            }

            return path;
        }

        /// <summary>
        /// Gets the local form of the given file path</summary>
        /// <param name="path">Path used to read the file from the disk</param>
        /// <returns>Normalized form of a absolute file path after it gets read from a DAE</returns>
        private string GetLocalForm(string path)
        {
            // Restore the URI using the platform-independent form.
            if (path.StartsWith(s_fileSchemePrefix, StringComparison.OrdinalIgnoreCase))
            {
                if (!path.StartsWith(s_noAuthorityPrefix))
                {
                    path.Replace(s_fileSchemePrefix, s_noAuthorityPrefix);
                }

                if (s_resourceRoot != null)
                {
                    // The token is expanded back into this machine's root; when no root is set,
                    // the token stays in the path.
                    path = path.Replace(s_resourceRootToken, s_resourceRoot);
                }
            }

            return path;
        }

        private static string s_resourceRoot;
        private static bool s_persistDefaultAttributes;

        private static string s_fileSchemePrefix = Uri.UriSchemeFile + "://"; // "file://"
        private static string s_noAuthorityPrefix = Uri.UriSchemeFile + ":///"; // "file:///"
        private static string s_resourceRootToken = "resource_root/";

        private Dictionary<string, string> m_inlinePrefixes = new Dictionary<string, string>();
    }
}
