using System;
using System.Collections.Generic;
using Home.Core;

namespace Home.Object.Controls.Selecter
{
    /// <summary>Whether a filter takes part in the search.</summary>
    public enum FilterLogicEnabled { Yes, No }

    /// <summary>Whether the selector shows a filter for the user to change.</summary>
    public enum FilterUiVisibile { Yes, No }

    /// <summary>
    /// One field filter of the FilteredSelector: a value an object must match while the filter is
    /// enabled. A visible filter is a row of the selector (a check box and the value).
    /// </summary>
    public abstract class SearchFilterBase
    {
        public string Value { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; private set; }

        public SearchFilterBase Init(string value, FilterLogicEnabled enabled, FilterUiVisibile visible)
        {
            Value = value;
            Enabled = enabled == FilterLogicEnabled.Yes;
            Visible = visible == FilterUiVisibile.Yes;
            return this;
        }

        public abstract string Label { get; }

        /// <summary>The values offered for the filter (none: free text).</summary>
        public virtual List<string> Choices { get { return new List<string>(); } }

        public abstract bool Allow(IObjectDef objectDef);

        protected bool Matches(string text)
        {
            return text != null && text.IndexOf(Value ?? "", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }

    /// <summary>The object holds the component named by the value.</summary>
    public class ComponentFilter : SearchFilterBase
    {
        public override string Label { get { return "Component"; } }
        public override bool Allow(IObjectDef objectDef) { return objectDef.GetComponent(Value) != null; }
    }

    /// <summary>The object is made for the rig (uuid) of the value.</summary>
    public class RigFilter : SearchFilterBase
    {
        public override string Label { get { return "Rig"; } }
        public override List<string> Choices { get { return HomeIds.GetRigIds(); } }
        public override bool Allow(IObjectDef objectDef) { return Matches(SafeObjectAccess.SafeGetMetaDataString(objectDef, "rigs", null)); }
    }

    /// <summary>The clothing object's component id (its avatar slot kind) is the value.</summary>
    public class CharComponentFilter : SearchFilterBase
    {
        public override string Label { get { return "Type"; } }
        public override List<string> Choices { get { return HomeIds.GetComponentIds(); } }
        public override bool Allow(IObjectDef objectDef)
        {
            return string.Equals(SafeObjectAccess.SafeGetClothingObjectComponentId(objectDef.Uuid), Value, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>The object's uuid holds the value.</summary>
    public class UuidFilter : SearchFilterBase
    {
        public override string Label { get { return "Uuid"; } }
        public override bool Allow(IObjectDef objectDef) { return Matches(objectDef.Uuid.ToString()); }
    }

    /// <summary>The object's English name holds the value.</summary>
    public class NameFilter : SearchFilterBase
    {
        public override string Label { get { return "Name"; } }
        public override bool Allow(IObjectDef objectDef) { return Matches(SafeObjectAccess.SafeGetLocalisedNameString(objectDef, "")); }
    }
}
