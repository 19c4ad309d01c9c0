using System;
using Pridaren.Dom;
using Home.Object.Dom.Types;

namespace Home.Object.Dom
{
    #region ObjEd Primitives
    /// <summary>
    /// Binds the schema type "phraseType" so its DOM elements can be recognised by type.
    /// </summary>
    public class DomLocalisedPhraseCollection : DomObjectInterface
    {
        /// <summary>
        /// The type of complex element
        /// </summary>
        [DomComplexType("phraseType", "http://home.scedev.net/schema/object")]
        public static DomComplexType Type;
    }
    public class DomLocalisedPhrase : DomObjectInterface
    {
        /// <summary>
        /// The type of complex element
        /// </summary>
        [DomComplexType("langType", "http://home.scedev.net/schema/object")]
        public static DomComplexType Type;
    }
    public class DomMetadataSet : DomObjectInterface
    {
        /// <summary>
        /// The type of complex element
        /// </summary>
        [DomComplexType("metadatasetType", "http://home.scedev.net/schema/object")]
        public static DomComplexType Type;
    }
    /// <summary>
    /// Registers the same "bag" complex type as ComponentDataTypeBag, adding the "name" attribute.
    /// </summary>
    public class DomObjectBag : DomObjectInterface
    {
        /// <summary>
        /// The type of complex element
        /// </summary>
        [DomComplexType("bag", "http://home.scedev.net/schema/object")]
        public static DomComplexType Type;

        /// <summary>
        /// Attribute: name
        /// </summary>
        [DomMetaAttribute("name", "bag", "http://home.scedev.net/schema/object")]
        public static DomMetaAttribute Name;
    }
    /// <summary>
    /// Binds "objectType", the complex type of an object definition.
    /// </summary>
    public class DomObjectDef : DomObjectInterface
    {
        /// <summary>
        /// The type of complex element
        /// </summary>
        [DomComplexType("objectType", "http://home.scedev.net/schema/object")]
        public static DomComplexType Type;
    }
    /// <summary>
    /// The resource classes below bind their schema types the same way, one class per type name.
    /// </summary>
    public class DomResources : DomObjectInterface
    {
        /// <summary>
        /// The type of complex element
        /// </summary>
        [DomComplexType("resourceFileType", "http://home.scedev.net/schema/object")]
        public static DomComplexType Type;
    }
    public class DomLocalResourceList : DomObjectInterface
    {
        /// <summary>
        /// The type of complex element
        /// </summary>
        [DomComplexType("localResourceListType", "http://home.scedev.net/schema/object")]
        public static DomComplexType Type;

    }
    public class DomExternalResourceList : DomObjectInterface
    {
        /// <summary>
        /// The type of complex element
        /// </summary>
        [DomComplexType("externalResourceListType", "http://home.scedev.net/schema/object")]
        public static DomComplexType Type;
    }
    #endregion
}
