/*
 * Exposes chosen nodes of an object definition as dynamic, editable properties. The constructor
 * takes the object's root node and loads a facade XML file. It picks the first FACADE whose
 * components attribute contains one of the object's component keys, or "default" if none does. For
 * each child element it resolves the opath against the root, adds a property configured from the
 * element's attributes, and creates a FacadeBinding that copies the node value, or a matching
 * local resource's file, into the property. SaveProperty copies values back through the bindings,
 * and SaveData writes the whole definition.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GUILibDotNet;
using System.ComponentModel;
using ClassUtils;
using System.Drawing.Design;

namespace Home.Object.Facade
{
    public class Facade:DynamicClass
    {
        /// <summary>
        /// The object definition being edited; bindings use it to find local resources, and
        /// SaveData writes it.
        /// </summary>
        IObjectDef _obj;
        ObjectNode _root;
        /// <summary>
        /// One binding per created property, kept so SaveProperty can push edited values back to
        /// their nodes.
        /// </summary>
        List<FacadeBinding> _bindings = new List<FacadeBinding>();
        public ObjectNode Root
        {
            get { return _root; }
            set { _root = value; }
        }
        FacadeInitInfo _facadeInitInfo;
        public Facade(FacadeInitInfo facadeInitInfo)
        {
            _obj = facadeInitInfo.ObjectDef;
            _root = ObjectNode.GetObjectNode(_obj);
            _facadeInitInfo = facadeInitInfo;
            // Runs last because it reads both _root, against which every opath is resolved, and
            // _facadeInitInfo.
            InitFacadeProperties(_facadeInitInfo.FacadeFile);
        }
        /// <summary>
        /// Evalutates the given value as an aliased path. If the value begins with a hash ('#') then IObjectNode.SelectSingleNode
        /// is used to find an alias to its value. This allows using a node's value elsewhere and provides support for fragment_refs.
        /// If the value is unaliased, it is just returned as it was given.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        string GetValue(ObjectNode obj, string value)
        {
            if (value.StartsWith("#"))
            {
                // Trim strips every leading and trailing '#', so "#a/b" becomes the path "a/b"; a
                // node value that is not a string comes back as null.
                string path = value.Trim(new char[] { '#' });
                return obj.SelectSingleNode(path).Value as string;
            }
            return value;
        }
        /// <summary>
        /// If an attribute value exists, the value will be returned from GetValue
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="element"></param>
        /// <param name="attributeName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        string GetAttributeIfExists(ObjectNode obj, XmlElement element, string attributeName, string defaultValue)
        {
            if (!element.HasAttribute(attributeName))
            {
                // A missing attribute returns the default as given, without passing it through
                // GetValue.
                return defaultValue;
            }
            string value = element.GetAttribute(attributeName);
            return GetValue(obj, value);
        }
        string GetFacadeId(XmlElement document, IObjectDef objectDef)
        {
            // Keys are tried in dictionary order and the first that any FACADE matches wins;
            // contains() is a substring test, so the key "a" matches components "abc".
            foreach (string component in objectDef.Components.Keys)
            {
                string xpath = "//XML/FACADES/FACADE[contains(@components,'" + component + "')]/@id";
                XmlAttribute id = document.SelectSingleNode(xpath) as XmlAttribute;
                if (id != null)
                {
                    return id.Value;
                }
            }
            return "default";
        }

        /// <summary>
        /// Initialises the properties listed in the given facade XML configuration file
        /// </summary>
        /// <param name="facadeFile"></param>
        void InitFacadeProperties(string facadeFile)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, the loader does not fetch external entities or DTDs.
            doc.XmlResolver = null;
            doc.Load(facadeFile);

            string facadeId = GetFacadeId(doc.DocumentElement, _facadeInitInfo.ObjectDef);

            // When no component matched, this selects the FACADE whose id is "default".
            XmlNode facadeNode = doc.DocumentElement.SelectSingleNode("//XML/FACADES/FACADE[@id='" + facadeId + "']");
            string defaultProperty = null;
            if ((facadeNode as XmlElement).HasAttribute("defaultProperty"))
            {
                defaultProperty = (facadeNode as XmlElement).GetAttribute("defaultProperty");
            }
            // Add each property given in the facade config
            foreach (XmlNode node in facadeNode.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null)
                {
                    string opath = element.GetAttribute("opath");
                    // An element whose opath resolves to no node yields no property and no
                    // binding.
                    ObjectNode obj = _root.SelectSingleNode(opath);
                    if (obj != null)
                    {

                        // Attribute values starting with '#' are resolved relative to this
                        // element's node, not the root.
                        string id = GetAttributeIfExists(obj, element, "id", "NoPropertyIdSet");
                        DynamicProperty prop = AddProperty(id, "");
                        if (defaultProperty == id)
                        {
                            DefaultProperty = prop as PropertyDescriptor;
                        }
                        // Read-only only when the resolved value is exactly "1", which is what ""
                        // + 1 produces.
                        prop.SetReadOnly(GetAttributeIfExists(obj, element, "read_only", "0") == "" + 1);
                        prop.SetCategory(GetAttributeIfExists(obj, element, "category", " "));
                        string editorId = GetAttributeIfExists(obj, element, "editor_id", "");
                        string editorArgs = GetAttributeIfExists(obj, element, "editor_args", "");
                        if (editorId != "")
                        {
                            Dictionary<string, string> initInfo = new Dictionary<string, string>();
                            // "base" is always seeded first, so an editor_args pair keyed "base"
                            // overrides it.
                            initInfo.Add("base", _facadeInitInfo.ResourcePath + "build/");
                            if (editorArgs != null)
                            {
                                // editor_args alternates keys and values separated by '|';
                                // "mode|x|base|y" gives mode=x and replaces base with y, and empty
                                // entries are dropped before pairing.
                                string[] tokens = editorArgs.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < tokens.Length; i += 2)
                                {
                                    string key = tokens[i + 0];
                                    string value = tokens[i + 1];
                                    if (initInfo.ContainsKey(key))
                                    {
                                        initInfo[key] = value;
                                    }
                                    else
                                    {
                                        initInfo.Add(key, value);
                                    }
                                }
                            }
                            prop.SetEditor(UITypeEditorFactory.Create(editorId, initInfo));
                        }
                        // Only a format of exactly "resource" makes a resource binding, and the
                        // node's own string value then names the resource to match.
                        bool isResource = GetAttributeIfExists(obj, element, "format", "0") == "resource";
                        string resourceId = isResource ? (obj.Value as string) : null;
                        FacadeBinding binding = new FacadeBinding();
                        binding.ObjectNode = obj;
                        binding.Property = prop as PropertyDescriptor;
                        binding.ResourceId = resourceId;
                        binding.ObjectDef = _obj;
                        binding.Facade = this;
                        // The property receives its initial value here, before the binding is
                        // stored.
                        binding.LoadFromObject();
                        _bindings.Add(binding);
                    }
                }
            }
        }
        public void SaveData()
        {
            // Only writes the definition; edited values reach the nodes through SaveProperty, so
            // that must run first for them to be included.
            _obj.Write();
        }
        internal void SaveProperty(string propertyName)
        {
            foreach (FacadeBinding binding in _bindings)
            {
                // Every binding with a matching name is saved, so properties sharing an id all
                // write back.
                if (binding.Property.Name == propertyName)
                {
                    binding.SaveToObject();
                }
            }
        }
    }
    class FacadeBinding
    {
        PropertyDescriptor property;
        public PropertyDescriptor Property
        {
            get { return property; }
            set { property = value; }
        }
        ObjectNode obj;
        public ObjectNode ObjectNode
        {
            get { return obj; }
            set { obj = value; }
        }
        string resourceId;
        public string ResourceId
        {
            get { return resourceId; }
            set { resourceId = value; }
        }
        /// <summary>
        /// Resource mode rests solely on a non-null id, which is set only when the format is
        /// "resource".
        /// </summary>
        public bool IsResourceType { get { return resourceId != null; } }
        IObjectDef objectDef;
        public IObjectDef ObjectDef
        {
            get { return objectDef; }
            set { objectDef = value; }
        }
        Facade _facade;
        public Facade Facade
        {
            get { return _facade; }
            set { _facade = value; }
        }
        public void LoadFromObject()
        {
            if (IsResourceType)
            {
                // Each resource whose name matches sets the property, so the last match wins; with
                // no match the property keeps its previous value.
                foreach (ObjectLocalResource res in ObjectDef.LocalResources)
                {
                    if (res.Name == resourceId)
                    {
                        Property.SetValue(Facade, res.File);
                    }
                }
            }
            else
            {
                Property.SetValue(Facade, ObjectNode.Value); 
            }
        }
        public void SaveToObject()
        {
            if (IsResourceType)
            {
                foreach (ObjectLocalResource res in ObjectDef.LocalResources)
                {
                    if (res.Name == resourceId)
                    {
                        // A property value that is not a string leaves File set to null.
                        res.File = Property.GetValue(Facade) as string; 
                    }
                }
            }
            else
            {
                // Non-resource bindings write the property value straight back to the bound node.
                ObjectNode.Value = Property.GetValue(Facade);
            }
        }
    }
}
