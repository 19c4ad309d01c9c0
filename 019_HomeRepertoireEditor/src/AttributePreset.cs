/*
 * Holds a named preset of attribute values; a new preset starts as type STRING with an empty value
 * list for callers to fill.
 */
using System;
using System.Collections.Generic;
using Home.Anim.Repertoire;
using Attribute = Home.Anim.Repertoire.Attribute;

namespace Home.RepertoireEditor
{
    public class AttributePreset
    {
        public String Name;
        public Attribute.AttributeType Type;
        public List<string> Values;

        public AttributePreset(String name)
        {
            Name = name;
            Type = Attribute.AttributeType.STRING;
            Values = new List<string>();
        }
    }
}
