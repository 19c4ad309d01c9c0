/*
 * Turns XML schemas into the Dom's type model and keeps it in static tables for lookup by
 * qualified name. Load and Register add schemas to one shared XmlSchemaSet under a lock, then
 * RegisterTypes compiles the set and walks its global types and elements. GetComplexType and
 * GetSimpleType build Dom types recursively and cache them by name, so a type reached again
 * through a base, an attribute or a child element is reused rather than rebuilt. The public
 * getters only read the tables filled by these registration passes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace Pridaren.Dom
{
    /// <summary>
    /// Loads XML schemas (XSD) and holds the Dom types, root elements and schemas made from them.
    /// A complex type becomes a DomComplexType (base type, attributes, child elements with their
    /// occurrences, text value); a simple type becomes a DomSimpleType (lists become arrays, the
    /// enumeration and bound facets become validators). The annotation nodes of each item are the
    /// elements under its xs:annotation/xs:appinfo.</summary>
    public static class DomSchemaRegistry
    {
        /// <summary>Gets or sets the resolver that finds schema files and their includes and imports</summary>
        public static XmlResolver SchemaResolver
        {
            get { return s_schemaResolver; }
            set { s_schemaResolver = value; }
        }

        /// <summary>Loads a schema file (a path relative to the SchemaResolver's folder, if set) and registers its types</summary>
        /// <returns>The schema read</returns>
        public static XmlSchema Load(string path)
        {
            // Without a configured resolver, a default XmlUrlResolver both resolves the path and
            // opens the file.
            XmlResolver resolver = s_schemaResolver ?? new XmlUrlResolver();
            // The resolved absolute URI is the key for the duplicate check below and is later
            // stored as the schema's SourceUri.
            Uri uri = resolver.ResolveUri(null, path);
            XmlSchema schema;
            // a file read before (named again, in any case) is not declared twice
            foreach (XmlSchema loaded in s_schemaSet.Schemas())
            {
                // SourceUri is set at the end of every Load, so a second Load of the same file
                // finds it here and returns the earlier schema without adding it to the set again.
                if (string.Equals(loaded.SourceUri, uri.AbsoluteUri, StringComparison.OrdinalIgnoreCase))
                    return loaded;
            }
            // read with the file's URI as base, so an xs:import's schemaLocation is found beside it
            using (Stream stream = (Stream)resolver.GetEntity(uri, null, typeof(Stream)))
            using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { XmlResolver = resolver }, uri.AbsoluteUri))
            {
                // A null validation handler makes XmlSchema.Read throw on a malformed schema
                // instead of reporting and continuing.
                schema = XmlSchema.Read(reader, null);
            }
            // Without this, the check above could never match a schema read by this method.
            schema.SourceUri = uri.AbsoluteUri;
            lock (s_lock)
            {
                // The set uses this resolver during Compile to fetch the schema's xs:include and
                // xs:import targets.
                s_schemaSet.XmlResolver = resolver;
                s_schemaSet.Add(schema);
                // Runs inside the lock so that compiling and filling the tables cannot interleave
                // with another Load or Register.
                RegisterTypes();
            }
            return schema;
        }

        /// <summary>Registers the types of all schemas in the set (compiling it)</summary>
        public static void Register(XmlSchemaSet schemas)
        {
            lock (s_lock)
            {
                // Every schema of the given set joins the shared set; types already registered
                // stay as they are, because each builder below first looks up its name.
                s_schemaSet.Add(schemas);
                RegisterTypes();
            }
        }

        // compiles all schemas read so far and makes the Dom types and root elements not made yet
        private static void RegisterTypes()
        {
            {
                // Compiling fills the post-compilation data the builders read, such as
                // ElementSchemaType, AttributeUses, ContentTypeParticle and Datatype, so it must
                // come before any type is built.
                s_schemaSet.Compile();

                foreach (XmlSchema schema in s_schemaSet.Schemas())
                {
                    // A schema with no target namespace is stored under the empty string; when
                    // several schemas share a namespace, only the first one seen gets a DomSchema.
                    string ns = schema.TargetNamespace ?? string.Empty;
                    if (!s_schemas.ContainsKey(ns))
                        s_schemas.Add(ns, new DomSchema(schema));
                }
                // Global types are either complex or simple, so the cast in the else branch holds;
                // each builder returns early when a type of that name is already cached.
                foreach (XmlSchemaType type in s_schemaSet.GlobalTypes.Values)
                {
                    if (type is XmlSchemaComplexType)
                        GetComplexType((XmlSchemaComplexType)type, type.QualifiedName, null);
                    else
                        GetSimpleType((XmlSchemaSimpleType)type);
                }
                // Global elements become document roots with exactly one occurrence; an element
                // already registered by an earlier pass is skipped.
                foreach (XmlSchemaElement element in s_schemaSet.GlobalElements.Values)
                {
                    if (s_rootElements.ContainsKey(element.QualifiedName))
                        continue;
                    // A null type means the element's schema type is neither complex nor simple,
                    // and such an element gets no root entry.
                    DomComplexType type = GetElementType(element, null);
                    if (type != null)
                    {
                        s_rootElements.Add(element.QualifiedName, new DomMetaElement(element.QualifiedName, type, 1, 1,
                            element.DefaultValue, element.FixedValue, GetAnnotation(element)));
                    }
                }
            }
        }

        /// <summary>Gets the loaded schema with the given target namespace, or null</summary>
        public static DomSchema GetSchema(string ns)
        {
            DomSchema schema;
            // A null namespace is looked up as the empty string, matching how RegisterTypes stores
            // schemas without a target namespace.
            s_schemas.TryGetValue(ns ?? string.Empty, out schema);
            return schema;
        }

        /// <summary>Gets all loaded schemas</summary>
        public static DomSchema[] GetSchemas()
        {
            // Copies the values so callers get a snapshot array that later registrations do not
            // change.
            return new List<DomSchema>(s_schemas.Values).ToArray();
        }

        /// <summary>Gets the complex type with the given name, or null</summary>
        public static DomComplexType GetComplexType(XmlQualifiedName name)
        {
            DomComplexType type;
            s_complexTypes.TryGetValue(name, out type);
            return type;
        }

        /// <summary>Gets the simple type with the given name, or null</summary>
        public static DomSimpleType GetSimpleType(XmlQualifiedName name)
        {
            DomSimpleType type;
            s_simpleTypes.TryGetValue(name, out type);
            return type;
        }

        /// <summary>Gets all complex types, in the order they were made</summary>
        public static DomComplexType[] GetComplexTypes()
        {
            return s_complexTypeList.ToArray();
        }

        /// <summary>Gets the complex types that are the given type or derive from it</summary>
        public static DomComplexType[] GetComplexTypes(DomComplexType baseType)
        {
            // The predicate decides membership; the result keeps the creation order of the list.
            return s_complexTypeList.FindAll(baseType.IsAssignableFrom).ToArray();
        }

        /// <summary>Gets the global element with the given name, the root of a document, or null</summary>
        public static DomMetaElement GetRootElement(XmlQualifiedName name)
        {
            DomMetaElement element;
            s_rootElements.TryGetValue(name, out element);
            return element;
        }

        #region Schema to Dom types

        // the Dom type of an element: its complex type, or a complex type holding its simple value
        private static DomComplexType GetElementType(XmlSchemaElement element, DomComplexType parent)
        {
            // An element's type is handled as complex when possible; otherwise a simple-typed
            // element is wrapped in a complex type that carries just the value.
            XmlSchemaComplexType complexType = element.ElementSchemaType as XmlSchemaComplexType;
            if (complexType != null)
            {
                XmlQualifiedName name = complexType.QualifiedName;
                if (name.IsEmpty)
                {
                    // An anonymous complex type is named after its element, prefixed by the parent
                    // type's name: element point inside type shape gives shape_point, in the
                    // element's namespace; a root element gets no prefix.
                    string prefix = parent != null ? parent.Name.Name + "_" : string.Empty;
                    name = new XmlQualifiedName(prefix + element.QualifiedName.Name, element.QualifiedName.Namespace);
                }
                return GetComplexType(complexType, name, GetAnnotation(element));
            }
            XmlSchemaSimpleType simpleType = element.ElementSchemaType as XmlSchemaSimpleType;
            if (simpleType == null)
                return null;
            DomSimpleType valueType = GetSimpleType(simpleType);
            // Wrappers are shared by simple type and namespace: every element of simple type
            // xs:float in one namespace maps to the single type float_value.
            XmlQualifiedName wrapperName = new XmlQualifiedName(valueType.Name.Name + "_value", element.QualifiedName.Namespace);
            DomComplexType wrapper = GetComplexType(wrapperName);
            if (wrapper == null)
            {
                // The wrapper has no annotation, base, attributes or children; Define gives it
                // only the value type and marks it not abstract.
                wrapper = new DomComplexType(wrapperName, new XmlNode[0]);
                AddComplexType(wrapper);
                wrapper.Define(null, valueType, null, null, false);
            }
            return wrapper;
        }

        private static DomComplexType GetComplexType(XmlSchemaComplexType source, XmlQualifiedName name, IEnumerable<XmlNode> extraAnnotation)
        {
            // The name check comes first, so extra annotation from an element is applied only when
            // that element is the first path to reach the type.
            DomComplexType type = GetComplexType(name);
            if (type != null)
                return type;

            // The type's own appinfo elements come first, then those of the element that
            // introduced it.
            List<XmlNode> annotation = new List<XmlNode>(GetAnnotation(source));
            if (extraAnnotation != null)
                annotation.AddRange(extraAnnotation);
            type = new DomComplexType(name, annotation);
            AddComplexType(type);   // before its children, which may refer back to it

            DomComplexType baseType = null;
            XmlSchemaComplexType sourceBase = source.BaseXmlSchemaType as XmlSchemaComplexType;
            // A type deriving only from xs:anyType gets no Dom base; any other complex base is
            // built or fetched first, so its attributes and children are available for the
            // inheritance checks below.
            if (sourceBase != null && sourceBase.QualifiedName != s_anyType)
                baseType = GetComplexType(sourceBase, sourceBase.QualifiedName, null);

            DomSimpleType valueType = null;
            // Only text-only content with a datatype gets a value: the nearest simple type up the
            // base chain when one exists, else the built-in type matching the datatype.
            if (source.ContentType == XmlSchemaContentType.TextOnly && source.Datatype != null)
            {
                XmlSchemaSimpleType simpleBase = FindSimpleBase(source);
                valueType = simpleBase != null ? GetSimpleType(simpleBase) : GetBuiltInType(source.Datatype);
            }

            // all attributes and children, inherited ones too; an inherited one is passed as the
            // base type's own object, so Compile gives it no second slot
            List<DomMetaAttribute> attributes = new List<DomMetaAttribute>();
            foreach (XmlSchemaAttribute attribute in source.AttributeUses.Values)
            {
                DomMetaAttribute inherited = baseType != null ? baseType.GetAttribute(attribute.QualifiedName.Name) : null;
                // baseType is non-null only when sourceBase is, so sourceBase is safe to use here;
                // the inherited attribute is reused only if the base declares the same attribute
                // with the same default, otherwise a new one is made to carry this type's default.
                if (inherited != null && sourceBase.AttributeUses.Contains(attribute.QualifiedName)
                    && ((XmlSchemaAttribute)sourceBase.AttributeUses[attribute.QualifiedName]).DefaultValue == attribute.DefaultValue)
                {
                    attributes.Add(inherited);
                    continue;
                }
                // An attribute without a resolved schema type is treated as xs:string.
                DomSimpleType attributeType = attribute.AttributeSchemaType != null
                    ? GetSimpleType(attribute.AttributeSchemaType)
                    : GetBuiltInType(XmlSchemaType.GetBuiltInSimpleType(XmlTypeCode.String).Datatype);
                attributes.Add(new DomMetaAttribute(attribute.QualifiedName, attributeType, attribute.DefaultValue,
                    attribute.FixedValue, attribute.Use == XmlSchemaUse.Required, GetAnnotation(attribute)));
            }

            List<DomMetaElement> children = new List<DomMetaElement>();
            // The content particle is walked with outer occurrence 1..1, so top-level sequence
            // bounds pass through unchanged.
            AddChildren(source.ContentTypeParticle, 1, 1, type, baseType, children);

            // Define runs last, after the type was already registered, so recursive references
            // made while building children see the same instance.
            type.Define(baseType, valueType, attributes, children, source.IsAbstract);
            return type;
        }

        // flattens sequences, choices and groups into child elements; a choice's elements are optional
        private static void AddChildren(XmlSchemaParticle particle, decimal minOccurs, decimal maxOccurs, DomComplexType parent, DomComplexType baseType, List<DomMetaElement> children)
        {
            if (particle == null)
                return;
            // Occurrence bounds multiply down the tree: an element with maxOccurs 2 inside a
            // sequence with maxOccurs 3 gets max 6, and minOccurs 0 anywhere above makes it
            // optional.
            decimal min = minOccurs * particle.MinOccurs;
            decimal max = maxOccurs * particle.MaxOccurs;
            XmlSchemaElement element = particle as XmlSchemaElement;
            if (element != null)
            {
                // The first declaration of a name wins; a later particle with the same qualified
                // name is ignored, along with its occurrence bounds.
                foreach (DomMetaElement existing in children)
                {
                    if (existing.QualifiedName == element.QualifiedName)
                        return;
                }
                // A child the base type already has, matched by local name, is reused as the
                // base's own object together with its occurrence bounds.
                DomMetaElement inherited = baseType != null ? baseType.GetChild(element.QualifiedName.Name) : null;
                if (inherited != null)
                {
                    children.Add(inherited);
                    return;
                }
                DomComplexType type = GetElementType(element, parent);
                if (type != null)
                {
                    children.Add(new DomMetaElement(element.QualifiedName, type, ToInt(min), ToInt(max),
                        element.DefaultValue, element.FixedValue, GetAnnotation(element)));
                }
                return;
            }
            XmlSchemaGroupBase group = particle as XmlSchemaGroupBase;
            if (group != null)
            {
                // Any branch of a choice may be absent, so every element under it gets min 0
                // whatever its own minOccurs.
                if (group is XmlSchemaChoice)
                    min = 0;
                foreach (XmlSchemaObject item in group.Items)
                {
                    if (item is XmlSchemaParticle)
                        AddChildren((XmlSchemaParticle)item, min, max, parent, baseType, children);
                }
            }
        }

        private static int ToInt(decimal occurs)
        {
            // Caps large counts: an unbounded maxOccurs, or any product of 2147483647 or more,
            // becomes int.MaxValue.
            return occurs >= int.MaxValue ? int.MaxValue : (int)occurs;
        }

        // the named or derived simple type that a simple-content complex type extends or restricts
        private static XmlSchemaSimpleType FindSimpleBase(XmlSchemaComplexType source)
        {
            // Walks past complex bases, so a type extending another simple-content complex type
            // still finds the simple type underneath.
            for (XmlSchemaType type = source.BaseXmlSchemaType; type != null; type = type.BaseXmlSchemaType)
            {
                if (type is XmlSchemaSimpleType)
                    return (XmlSchemaSimpleType)type;
            }
            return null;
        }

        private static DomSimpleType GetSimpleType(XmlSchemaSimpleType source)
        {
            XmlQualifiedName name = source.QualifiedName;
            DomSimpleType type;
            // Only named types are cached; an anonymous simple type is built again each time it is
            // reached.
            if (!name.IsEmpty && s_simpleTypes.TryGetValue(name, out type))
                return type;

            bool isList = false;
            XmlSchemaDatatype datatype = source.Datatype;
            XmlSchemaSimpleType itemType = source;
            List<XmlSchemaFacet> facets = new List<XmlSchemaFacet>();
            // Collects restriction facets from the type up through its simple bases, stopping at
            // the first list type, whose item type then becomes itemType.
            for (XmlSchemaSimpleType t = source; t != null; t = t.BaseXmlSchemaType as XmlSchemaSimpleType)
            {
                XmlSchemaSimpleTypeRestriction restriction = t.Content as XmlSchemaSimpleTypeRestriction;
                if (restriction != null)
                {
                    foreach (XmlSchemaObject facet in restriction.Facets)
                        facets.Add((XmlSchemaFacet)facet);
                }
                XmlSchemaSimpleTypeList list = t.Content as XmlSchemaSimpleTypeList;
                if (list != null)
                {
                    isList = true;
                    itemType = list.BaseItemType;
                    break;
                }
            }
            // Catches lists not found by the walk above, such as the built-in list types; itemType
            // then stays the source itself.
            if (source.Datatype.Variety == XmlSchemaDatatypeVariety.List && !isList)
                isList = true;

            // A list's kind comes from its item type; it is turned into the matching array kind
            // further down.
            DomSimpleType.SimpleType kind = GetKind(isList ? itemType.Datatype : datatype);
            int length = 1;
            List<string> enumeration = new List<string>();
            DomValueValidator validator = null;
            // item facets come after the list's own (the length facet is the list's)
            if (isList && itemType != source)
            {
                for (XmlSchemaSimpleType t = itemType; t != null; t = t.BaseXmlSchemaType as XmlSchemaSimpleType)
                {
                    XmlSchemaSimpleTypeRestriction restriction = t.Content as XmlSchemaSimpleTypeRestriction;
                    if (restriction != null)
                    {
                        foreach (XmlSchemaObject facet in restriction.Facets)
                            facets.Add((XmlSchemaFacet)facet);
                    }
                }
            }
            // Bound facets chain validators, each new one wrapping the one before: minInclusive 0
            // then maxInclusive 1 gives a max validator wrapping a min validator.
            foreach (XmlSchemaFacet facet in facets)
            {
                if (facet is XmlSchemaEnumerationFacet)
                    enumeration.Add(facet.Value);
                else if (facet is XmlSchemaLengthFacet && isList)
                    length = int.Parse(facet.Value, CultureInfo.InvariantCulture);
                else if (facet is XmlSchemaMinInclusiveFacet)
                    validator = new DomMinInclusiveValidator(ToDouble(facet.Value), validator);
                else if (facet is XmlSchemaMaxInclusiveFacet)
                    validator = new DomMaxInclusiveValidator(ToDouble(facet.Value), validator);
                else if (facet is XmlSchemaMinExclusiveFacet)
                    validator = new DomMinExclusiveValidator(ToDouble(facet.Value), validator);
                else if (facet is XmlSchemaMaxExclusiveFacet)
                    validator = new DomMaxExclusiveValidator(ToDouble(facet.Value), validator);
            }
            // Enumerations are enforced only for string kinds; this check runs before the array
            // conversion, so a list of string items also gets it.
            if (enumeration.Count > 0 && kind == DomSimpleType.SimpleType.String)
                validator = new DomEnumValidator(enumeration.ToArray(), validator);
            if (isList)
            {
                kind = ToArrayKind(kind);
                bool fixedLength = false;
                // A list of xs:float with a length facet of 3 becomes a SingleArray of length 3;
                // without a length facet the length is int.MaxValue, meaning any count.
                foreach (XmlSchemaFacet facet in facets)
                    fixedLength |= facet is XmlSchemaLengthFacet;
                if (!fixedLength)
                    length = int.MaxValue;
            }

            if (name.IsEmpty)
                name = new XmlQualifiedName(datatype.TypeCode.ToString(), XmlSchema.Namespace);
            type = new DomSimpleType(name, GetAnnotation(source), kind, length, validator);
            // Tested on the original name, so the name made up just above never enters the cache.
            if (!source.QualifiedName.IsEmpty)
                s_simpleTypes.Add(name, type);
            return type;
        }

        private static DomSimpleType GetBuiltInType(XmlSchemaDatatype datatype)
        {
            // A type code with no built-in simple type falls back to xs:string.
            return GetSimpleType(XmlSchemaType.GetBuiltInSimpleType(datatype.TypeCode) ?? XmlSchemaType.GetBuiltInSimpleType(XmlTypeCode.String));
        }

        private static DomSimpleType.SimpleType GetKind(XmlSchemaDatatype datatype)
        {
            switch (datatype.TypeCode)
            {
                case XmlTypeCode.Boolean: return DomSimpleType.SimpleType.Boolean;
                case XmlTypeCode.Byte:
                // Signed and unsigned bytes both map to Int8.
                case XmlTypeCode.UnsignedByte: return DomSimpleType.SimpleType.Int8;
                case XmlTypeCode.Short: return DomSimpleType.SimpleType.Int16;
                case XmlTypeCode.UnsignedShort: return DomSimpleType.SimpleType.UInt16;
                case XmlTypeCode.Int:
                case XmlTypeCode.Integer:
                case XmlTypeCode.NonNegativeInteger:
                case XmlTypeCode.NonPositiveInteger:
                case XmlTypeCode.PositiveInteger:
                case XmlTypeCode.NegativeInteger: return DomSimpleType.SimpleType.Int32;
                case XmlTypeCode.UnsignedInt: return DomSimpleType.SimpleType.UInt32;
                case XmlTypeCode.Long: return DomSimpleType.SimpleType.Int64;
                case XmlTypeCode.UnsignedLong: return DomSimpleType.SimpleType.UInt64;
                case XmlTypeCode.Float: return DomSimpleType.SimpleType.Single;
                case XmlTypeCode.Double: return DomSimpleType.SimpleType.Double;
                case XmlTypeCode.Decimal: return DomSimpleType.SimpleType.Decimal;
                case XmlTypeCode.AnyUri: return DomSimpleType.SimpleType.Uri;
                case XmlTypeCode.DateTime:
                case XmlTypeCode.Date: return DomSimpleType.SimpleType.DateTime;
                // Every type code not listed, such as xs:token or xs:QName, is stored as a string.
                default: return DomSimpleType.SimpleType.String;
            }
        }

        private static DomSimpleType.SimpleType ToArrayKind(DomSimpleType.SimpleType kind)
        {
            switch (kind)
            {
                case DomSimpleType.SimpleType.Boolean: return DomSimpleType.SimpleType.BooleanArray;
                case DomSimpleType.SimpleType.Int8: return DomSimpleType.SimpleType.Int8Array;
                case DomSimpleType.SimpleType.Int16: return DomSimpleType.SimpleType.Int16Array;
                case DomSimpleType.SimpleType.Int32: return DomSimpleType.SimpleType.Int32Array;
                case DomSimpleType.SimpleType.Int64: return DomSimpleType.SimpleType.Int64Array;
                case DomSimpleType.SimpleType.UInt16: return DomSimpleType.SimpleType.UInt16Array;
                case DomSimpleType.SimpleType.UInt32: return DomSimpleType.SimpleType.UInt32Array;
                case DomSimpleType.SimpleType.UInt64: return DomSimpleType.SimpleType.UInt64Array;
                case DomSimpleType.SimpleType.Single: return DomSimpleType.SimpleType.SingleArray;
                case DomSimpleType.SimpleType.Double: return DomSimpleType.SimpleType.DoubleArray;
                case DomSimpleType.SimpleType.Decimal: return DomSimpleType.SimpleType.DecimalArray;
                // Kinds without an array form, such as Uri, DateTime and String, become string
                // arrays.
                default: return DomSimpleType.SimpleType.StringArray;
            }
        }

        private static double ToDouble(string value)
        {
            // Parsed with the invariant culture and float style, so a facet such as 1e3 gives 1000
            // whatever the machine's locale.
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static XmlNode[] GetAnnotation(XmlSchemaAnnotated item)
        {
            List<XmlNode> nodes = new List<XmlNode>();
            // Only appinfo content is kept; xs:documentation items and non-element nodes such as
            // text or comments are dropped, and an item without annotation gives an empty array,
            // not null.
            if (item.Annotation != null)
            {
                foreach (XmlSchemaObject annotationItem in item.Annotation.Items)
                {
                    XmlSchemaAppInfo appInfo = annotationItem as XmlSchemaAppInfo;
                    if (appInfo != null && appInfo.Markup != null)
                    {
                        foreach (XmlNode node in appInfo.Markup)
                        {
                            if (node is XmlElement)
                                nodes.Add(node);
                        }
                    }
                }
            }
            return nodes.ToArray();
        }

        private static void AddComplexType(DomComplexType type)
        {
            // Dictionary.Add throws on a repeated name, so callers look the name up before making
            // a new type.
            s_complexTypes.Add(type.Name, type);
            s_complexTypeList.Add(type);
        }

        #endregion

        /// <summary>
        /// Read on every Load; null means a new XmlUrlResolver is used each time.
        /// </summary>
        private static XmlResolver s_schemaResolver;
        /// <summary>
        /// The one schema set shared by all loads and registrations; it is recompiled on each of
        /// them.
        /// </summary>
        private static readonly XmlSchemaSet s_schemaSet = new XmlSchemaSet();
        private static readonly Dictionary<string, DomSchema> s_schemas = new Dictionary<string, DomSchema>();
        /// <summary>
        /// Holds the same types as s_complexTypeList; the dictionary serves name lookups, the list
        /// keeps creation order.
        /// </summary>
        private static readonly Dictionary<XmlQualifiedName, DomComplexType> s_complexTypes = new Dictionary<XmlQualifiedName, DomComplexType>();
        private static readonly List<DomComplexType> s_complexTypeList = new List<DomComplexType>();
        /// <summary>
        /// Holds only named simple types; anonymous ones are not kept here.
        /// </summary>
        private static readonly Dictionary<XmlQualifiedName, DomSimpleType> s_simpleTypes = new Dictionary<XmlQualifiedName, DomSimpleType>();
        private static readonly Dictionary<XmlQualifiedName, DomMetaElement> s_rootElements = new Dictionary<XmlQualifiedName, DomMetaElement>();
        private static readonly XmlQualifiedName s_anyType = new XmlQualifiedName("anyType", XmlSchema.Namespace);
        /// <summary>
        /// Taken by Load and Register around adding to the set and registering; the getters read
        /// the tables without it.
        /// </summary>
        private static readonly object s_lock = new object();
    }
}
