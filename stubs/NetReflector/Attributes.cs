// Stands in for the build server's NetReflector (Exortech.NetReflector): the attributes that name a
// plug-in's configuration elements. Nothing here reads a configuration; the caller sets the properties.
using System;

namespace Exortech.NetReflector
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ReflectorTypeAttribute : Attribute
    {
        public ReflectorTypeAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ReflectorPropertyAttribute : Attribute
    {
        public ReflectorPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public bool Required { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ReflectorCollectionAttribute : ReflectorPropertyAttribute
    {
        public ReflectorCollectionAttribute(string name) : base(name) { }

        public Type InstanceType { get; set; }
    }
}
