using System;

namespace Home.Dcc.Object
{
    /// <summary>The kinds of object a scene exports; an object of a kind holds the component of that name in lower case.</summary>
    public enum ObjectType
    {
        Decoration,
        Furniture,
        Clothing
    }

    public static class ObjectTypeCore
    {
        /// <summary>The type named by an export profile's id ("furniture", "Clothing"); an unknown id throws ArgumentException.</summary>
        public static ObjectType GetFromProfileId(string profileId)
        {
            return (ObjectType)Enum.Parse(typeof(ObjectType), profileId, true);
        }
    }
}
