/*
 * Wraps the debugger's records (script variables with their use sites, call-stack frames, profiler
 * figures and memory-trace entries) and the named lists that hold them as typed views over DOM
 * objects. Each class ties itself to a DOM complex type in the "lua" namespace by tagging static
 * fields with the type and with its attribute and child-element names. Every property reads or
 * writes InternalObject through those fields, so the wrapper keeps no data of its own beyond the
 * view-only state of SledListTreeNodeType. The list classes reach their children through
 * GetChildren on a named element. Row types pair a ColumnValues getter with, where present, a
 * static ColumnNames array in the same order, and several setters copy their key value into a name
 * attribute as well.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Sled.Shared
{
    /// <summary>
    /// A row of the IDE's list and tree views: whether filters leave it visible, the key it is
    /// found by and a value for the view's own use (none of them is saved).
    /// </summary>
    public abstract class SledListTreeNodeType : DomObjectInterface
    {
        /// <summary>
        /// Starts true, so a new row is shown until a filter turns it off; as a plain property,
        /// changing it never touches the DOM object.
        /// </summary>
        public bool NodeVisible { get; set; } = true;
        /// <summary>
        /// Has no default and stays null until something assigns it.
        /// </summary>
        public string NodeUniqueName { get; set; }
        /// <summary>
        /// The class itself never reads this value.
        /// </summary>
        public object NodeTag { get; set; }

        /// <summary>The row's text in the columns of its window.</summary>
        public abstract string[] ColumnValues { get; }
    }

    /// <summary>Where a variable is used: file, line and which occurrence of its name on the line.</summary>
    public class SledVarLocationType : DomObjectInterface
    {
        /// <summary>
        /// Every metadata attribute in this class is passed this same constant, which ties each
        /// tagged field to this one DOM type in the "lua" namespace.
        /// </summary>
        private const string kDomComplexType = "SledVarLocationType";
        /// <summary>
        /// Starts as null and this class never assigns it, so it holds a type only once the field
        /// tagged with this attribute is filled in.
        /// </summary>
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        /// <summary>
        /// The getter uses "as string", so a missing value or one that is not a string comes back
        /// as null instead of throwing.
        /// </summary>
        [DomMetaAttribute("file", kDomComplexType, "lua")]
        public static DomMetaAttribute FileAttribute = null;
        public string File { get { return InternalObject.GetAttribute(FileAttribute) as string; } set { InternalObject.SetAttribute(FileAttribute, value); } }

        [DomMetaAttribute("line", kDomComplexType, "lua")]
        public static DomMetaAttribute LineAttribute = null;
        /// <summary>
        /// Unboxed with a cast: if GetAttribute returns null this throws NullReferenceException,
        /// and a boxed value of any type other than int throws InvalidCastException; no default is
        /// supplied here.
        /// </summary>
        public int Line { get { return (int)InternalObject.GetAttribute(LineAttribute); } set { InternalObject.SetAttribute(LineAttribute, value); } }

        /// <summary>
        /// Occurence tells apart two uses of the same name on one Line, so each keeps its own
        /// record; it is read with the same unboxing cast as Line.
        /// </summary>
        [DomMetaAttribute("occurence", kDomComplexType, "lua")]
        public static DomMetaAttribute OccurenceAttribute = null;
        public int Occurence { get { return (int)InternalObject.GetAttribute(OccurenceAttribute); } set { InternalObject.SetAttribute(OccurenceAttribute, value); } }
    }

    /// <summary>
    /// The name-plus-locations contract; in this file SledVarBaseType implements it, with both
    /// members backed by DOM data.
    /// </summary>
    public interface ISledVarBaseType
    {
        string Name { get; set; }
        /// <summary>
        /// There is no setter, so the list returned by the getter is the only way to reach a
        /// variable's locations.
        /// </summary>
        IList<SledVarLocationType> Locations { get; }
    }

    /// <summary>A variable of a script, with the places it is used.</summary>
    public class SledVarBaseType : SledListTreeNodeType, ISledVarBaseType, INameable
    {
        private const string kDomComplexType = "SledVarBaseType";
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        [DomMetaAttribute("name", kDomComplexType, "lua")]
        public static DomMetaAttribute NameAttribute = null;
        /// <summary>
        /// Serves INameable as well, and it is the only value the variable's row shows.
        /// </summary>
        public string Name { get { return InternalObject.GetAttribute(NameAttribute) as string; } set { InternalObject.SetAttribute(NameAttribute, value); } }

        [DomMetaElement("Locations", kDomComplexType, "lua")]
        public static DomMetaElement LocationsElement = null;
        /// <summary>
        /// Each read calls GetChildren on LocationsElement again; nothing is cached in the wrapper.
        /// </summary>
        public IList<SledVarLocationType> Locations { get { return this.GetChildren<SledVarLocationType>(LocationsElement); } }

        /// <summary>
        /// A one-entry array, so variable rows have a single column; a null Name becomes a null
        /// cell.
        /// </summary>
        public override string[] ColumnValues { get { return new string[] { Name }; } }
    }

    /// <summary>The root of a watch list; each language adds its own lists.</summary>
    public class SledVarBaseWatchListType : DomObjectInterface
    {
        /// <summary>
        /// Holds only a name here; the summary above says each language adds its own lists.
        /// </summary>
        private const string kDomComplexType = "SledVarBaseWatchListType";
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        [DomMetaAttribute("name", kDomComplexType, "lua")]
        public static DomMetaAttribute NameAttribute = null;
        public string Name { get { return InternalObject.GetAttribute(NameAttribute) as string; } set { InternalObject.SetAttribute(NameAttribute, value); } }
    }

    /// <summary>
    /// Covers the five frame fields but not Name; the call-stack list hands out its frames typed by
    /// this interface.
    /// </summary>
    public interface ISledCallStackType
    {
        string File { get; set; }
        string Function { get; set; }
        int LineDefined { get; set; }
        int LineEnd { get; set; }
        int Level { get; set; }
    }

    /// <summary>A frame of the call stack: file, function, its lines and its depth (0 is the top).</summary>
    public class SledCallStackType : SledListTreeNodeType, ISledCallStackType
    {
        private const string kDomComplexType = "SledCallStackType";
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        /// <summary>
        /// ColumnNames[i] labels ColumnValues[i]; both have four entries, and the "Current Line"
        /// column is filled from LineEnd.
        /// </summary>
        public static readonly string[] ColumnNames = { "Function", "File", "Line Defined", "Current Line" };

        [DomMetaAttribute("name", kDomComplexType, "lua")]
        public static DomMetaAttribute NameAttribute = null;
        /// <summary>
        /// Also written by Function's setter, so after setting Function both hold the same string;
        /// setting Name alone leaves Function as it was.
        /// </summary>
        public string Name { get { return InternalObject.GetAttribute(NameAttribute) as string; } set { InternalObject.SetAttribute(NameAttribute, value); } }

        [DomMetaAttribute("file", kDomComplexType, "lua")]
        public static DomMetaAttribute FileAttribute = null;
        public string File { get { return InternalObject.GetAttribute(FileAttribute) as string; } set { InternalObject.SetAttribute(FileAttribute, value); } }

        [DomMetaAttribute("function", kDomComplexType, "lua")]
        public static DomMetaAttribute FunctionAttribute = null;
        /// <summary>
        /// Writes two attributes, the function first and then the name, so the row's key always
        /// follows the function.
        /// </summary>
        public string Function { get { return InternalObject.GetAttribute(FunctionAttribute) as string; } set { InternalObject.SetAttribute(FunctionAttribute, value); Name = value; } }

        [DomMetaAttribute("linedefined", kDomComplexType, "lua")]
        public static DomMetaAttribute LineDefinedAttribute = null;
        /// <summary>
        /// LineDefined, LineEnd and Level all use the unboxing cast, so each must hold an int
        /// before its getter is read.
        /// </summary>
        public int LineDefined { get { return (int)InternalObject.GetAttribute(LineDefinedAttribute); } set { InternalObject.SetAttribute(LineDefinedAttribute, value); } }

        [DomMetaAttribute("lineend", kDomComplexType, "lua")]
        public static DomMetaAttribute LineEndAttribute = null;
        public int LineEnd { get { return (int)InternalObject.GetAttribute(LineEndAttribute); } set { InternalObject.SetAttribute(LineEndAttribute, value); } }

        [DomMetaAttribute("level", kDomComplexType, "lua")]
        public static DomMetaAttribute LevelAttribute = null;
        public int Level { get { return (int)InternalObject.GetAttribute(LevelAttribute); } set { InternalObject.SetAttribute(LevelAttribute, value); } }

        /// <summary>
        /// Builds a new array on each read and turns the two line numbers into text with ToString.
        /// </summary>
        public override string[] ColumnValues { get { return new string[] { Function, File, LineDefined.ToString(), LineEnd.ToString() }; } }
    }

    /// <summary>
    /// A named list whose frames are the children under the "CallStack" element.
    /// </summary>
    public class SledCallStackListType : DomObjectInterface
    {
        private const string kDomComplexType = "SledCallStackListType";
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        [DomMetaAttribute("name", kDomComplexType, "lua")]
        public static DomMetaAttribute NameAttribute = null;
        public string Name { get { return InternalObject.GetAttribute(NameAttribute) as string; } set { InternalObject.SetAttribute(NameAttribute, value); } }

        [DomMetaElement("CallStack", kDomComplexType, "lua")]
        public static DomMetaElement CallStackElement = null;
        /// <summary>
        /// The list is typed by the interface, so callers see only the frame fields, not Name or
        /// the node state.
        /// </summary>
        public IList<ISledCallStackType> CallStack { get { return this.GetChildren<ISledCallStackType>(CallStackElement); } }
    }

    /// <summary>The profiler's figures for one function; the times stay as the target sent them.</summary>
    public class SledProfileInfoType : SledListTreeNodeType
    {
        private const string kDomComplexType = "SledProfileInfoType";
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        /// <summary>
        /// Twelve labels in the same order as ColumnValues: "Calls" shows NumCalls, the next eight
        /// show the time strings, outer times before inner ones.
        /// </summary>
        public static readonly string[] ColumnNames = { "Function", "Calls", "Total", "Average", "Shortest", "Longest", "Total Inner", "Average Inner", "Shortest Inner", "Longest Inner", "File", "Line" };

        /// <summary>
        /// Has no property of its own; only Function's setter writes it, so the name mirrors the
        /// function.
        /// </summary>
        [DomMetaAttribute("name", kDomComplexType, "lua")]
        public static DomMetaAttribute NameAttribute = null;
        [DomMetaAttribute("function", kDomComplexType, "lua")]
        public static DomMetaAttribute FunctionAttribute = null;
        [DomMetaAttribute("numcalls", kDomComplexType, "lua")]
        public static DomMetaAttribute NumCallsAttribute = null;
        [DomMetaAttribute("timetotal", kDomComplexType, "lua")]
        public static DomMetaAttribute TimeTotalAttribute = null;
        [DomMetaAttribute("timeaverage", kDomComplexType, "lua")]
        public static DomMetaAttribute TimeAverageAttribute = null;
        [DomMetaAttribute("timemin", kDomComplexType, "lua")]
        public static DomMetaAttribute TimeMinAttribute = null;
        [DomMetaAttribute("timemax", kDomComplexType, "lua")]
        public static DomMetaAttribute TimeMaxAttribute = null;
        [DomMetaAttribute("timetotalinner", kDomComplexType, "lua")]
        public static DomMetaAttribute TimeTotalInnerAttribute = null;
        [DomMetaAttribute("timeaverageinner", kDomComplexType, "lua")]
        public static DomMetaAttribute TimeAverageInnerAttribute = null;
        [DomMetaAttribute("timemininner", kDomComplexType, "lua")]
        public static DomMetaAttribute TimeMinInnerAttribute = null;
        [DomMetaAttribute("timemaxinner", kDomComplexType, "lua")]
        public static DomMetaAttribute TimeMaxInnerAttribute = null;
        [DomMetaAttribute("file", kDomComplexType, "lua")]
        public static DomMetaAttribute FileAttribute = null;
        [DomMetaAttribute("line", kDomComplexType, "lua")]
        public static DomMetaAttribute LineAttribute = null;

        /// <summary>
        /// Sets the function and then the name attribute to the same value.
        /// </summary>
        public string Function { get { return Get(FunctionAttribute); } set { InternalObject.SetAttribute(FunctionAttribute, value); InternalObject.SetAttribute(NameAttribute, value); } }
        /// <summary>
        /// One of only two ints in the class, together with Line; both are unboxed and need a
        /// stored int before they are read.
        /// </summary>
        public int NumCalls { get { return (int)InternalObject.GetAttribute(NumCallsAttribute); } set { InternalObject.SetAttribute(NumCallsAttribute, value); } }
        /// <summary>
        /// The times are stored and returned as strings, so this class never parses them or
        /// converts their units.
        /// </summary>
        public string TimeTotal { get { return Get(TimeTotalAttribute); } set { InternalObject.SetAttribute(TimeTotalAttribute, value); } }
        public string TimeAverage { get { return Get(TimeAverageAttribute); } set { InternalObject.SetAttribute(TimeAverageAttribute, value); } }
        public string TimeMin { get { return Get(TimeMinAttribute); } set { InternalObject.SetAttribute(TimeMinAttribute, value); } }
        public string TimeMax { get { return Get(TimeMaxAttribute); } set { InternalObject.SetAttribute(TimeMaxAttribute, value); } }
        public string TimeTotalInner { get { return Get(TimeTotalInnerAttribute); } set { InternalObject.SetAttribute(TimeTotalInnerAttribute, value); } }
        public string TimeAverageInner { get { return Get(TimeAverageInnerAttribute); } set { InternalObject.SetAttribute(TimeAverageInnerAttribute, value); } }
        public string TimeMinInner { get { return Get(TimeMinInnerAttribute); } set { InternalObject.SetAttribute(TimeMinInnerAttribute, value); } }
        public string TimeMaxInner { get { return Get(TimeMaxInnerAttribute); } set { InternalObject.SetAttribute(TimeMaxInnerAttribute, value); } }
        public string File { get { return Get(FileAttribute); } set { InternalObject.SetAttribute(FileAttribute, value); } }
        public int Line { get { return (int)InternalObject.GetAttribute(LineAttribute); } set { InternalObject.SetAttribute(LineAttribute, value); } }

        public override string[] ColumnValues
        {
            // A new twelve-entry array on each read; only NumCalls and Line pass through ToString.
            get { return new string[] { Function, NumCalls.ToString(), TimeTotal, TimeAverage, TimeMin, TimeMax, TimeTotalInner, TimeAverageInner, TimeMinInner, TimeMaxInner, File, Line.ToString() }; }
        }

        /// <summary>
        /// Backs every string getter in this class; "as string" gives null for a missing or
        /// non-string value, while the setters call SetAttribute directly.
        /// </summary>
        private string Get(DomMetaAttribute attribute)
        {
            return InternalObject.GetAttribute(attribute) as string;
        }
    }

    /// <summary>
    /// A named list whose entries are the children under the "ProfileInfo" element.
    /// </summary>
    public class SledProfileInfoListType : DomObjectInterface
    {
        private const string kDomComplexType = "SledProfileInfoListType";
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        [DomMetaAttribute("name", kDomComplexType, "lua")]
        public static DomMetaAttribute NameAttribute = null;
        public string Name { get { return InternalObject.GetAttribute(NameAttribute) as string; } set { InternalObject.SetAttribute(NameAttribute, value); } }

        [DomMetaElement("ProfileInfo", kDomComplexType, "lua")]
        public static DomMetaElement ProfileInfoElement = null;
        /// <summary>
        /// Each read calls GetChildren again and keeps nothing in the wrapper.
        /// </summary>
        public IList<SledProfileInfoType> ProfileInfo { get { return this.GetChildren<SledProfileInfoType>(ProfileInfoElement); } }
    }

    /// <summary>One allocation, reallocation or release that the target's memory tracer saw.</summary>
    public class SledMemoryTraceType : SledListTreeNodeType
    {
        private const string kDomComplexType = "SledMemoryTraceType";
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        /// <summary>
        /// Six labels matching ColumnValues one for one.
        /// </summary>
        public static readonly string[] ColumnNames = { "Order", "What", "Old Address", "New Address", "Old Size", "New Size" };

        /// <summary>The next trace's number; it starts again at 1 each time tracing is turned on.</summary>
        public static int s_numMemTrace = 1;

        /// <summary>
        /// Has no property of its own; Order's setter keeps it equal to the order text.
        /// </summary>
        [DomMetaAttribute("name", kDomComplexType, "lua")]
        public static DomMetaAttribute NameAttribute = null;
        [DomMetaAttribute("order", kDomComplexType, "lua")]
        public static DomMetaAttribute OrderAttribute = null;
        [DomMetaAttribute("what", kDomComplexType, "lua")]
        public static DomMetaAttribute WhatAttribute = null;
        [DomMetaAttribute("oldaddress", kDomComplexType, "lua")]
        public static DomMetaAttribute OldAddressAttribute = null;
        [DomMetaAttribute("newaddress", kDomComplexType, "lua")]
        public static DomMetaAttribute NewAddressAttribute = null;
        [DomMetaAttribute("oldsize", kDomComplexType, "lua")]
        public static DomMetaAttribute OldSizeAttribute = null;
        [DomMetaAttribute("newsize", kDomComplexType, "lua")]
        public static DomMetaAttribute NewSizeAttribute = null;

        /// <summary>
        /// Order is kept as a string and is also written to the name attribute, so the row's name
        /// is its order text.
        /// </summary>
        public string Order { get { return InternalObject.GetAttribute(OrderAttribute) as string; } set { InternalObject.SetAttribute(OrderAttribute, value); InternalObject.SetAttribute(NameAttribute, value); } }
        public string What { get { return InternalObject.GetAttribute(WhatAttribute) as string; } set { InternalObject.SetAttribute(WhatAttribute, value); } }
        /// <summary>
        /// Addresses are kept as strings and shown exactly as they were stored.
        /// </summary>
        public string OldAddress { get { return InternalObject.GetAttribute(OldAddressAttribute) as string; } set { InternalObject.SetAttribute(OldAddressAttribute, value); } }
        public string NewAddress { get { return InternalObject.GetAttribute(NewAddressAttribute) as string; } set { InternalObject.SetAttribute(NewAddressAttribute, value); } }
        /// <summary>
        /// Both sizes are unboxed the same way as the other int properties.
        /// </summary>
        public int OldSize { get { return (int)InternalObject.GetAttribute(OldSizeAttribute); } set { InternalObject.SetAttribute(OldSizeAttribute, value); } }
        public int NewSize { get { return (int)InternalObject.GetAttribute(NewSizeAttribute); } set { InternalObject.SetAttribute(NewSizeAttribute, value); } }

        /// <summary>
        /// Only the two sizes pass through ToString; the other four cells are the stored strings.
        /// </summary>
        public override string[] ColumnValues { get { return new string[] { Order, What, OldAddress, NewAddress, OldSize.ToString(), NewSize.ToString() }; } }
    }

    /// <summary>
    /// A named list whose trace entries are the children under the "MemoryTrace" element.
    /// </summary>
    public class SledMemoryTraceListType : DomObjectInterface
    {
        private const string kDomComplexType = "SledMemoryTraceListType";
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        [DomMetaAttribute("name", kDomComplexType, "lua")]
        public static DomMetaAttribute NameAttribute = null;
        public string Name { get { return InternalObject.GetAttribute(NameAttribute) as string; } set { InternalObject.SetAttribute(NameAttribute, value); } }

        [DomMetaElement("MemoryTrace", kDomComplexType, "lua")]
        public static DomMetaElement MemoryTraceElement = null;
        public IList<SledMemoryTraceType> MemoryTrace { get { return this.GetChildren<SledMemoryTraceType>(MemoryTraceElement); } }
    }
}
