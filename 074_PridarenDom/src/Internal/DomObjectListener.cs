using System;
using System.Reflection;

namespace Pridaren.Dom.Internal
{
    /// <summary>
    /// Base class for DomObject remote listeners. It provides the infrastructure for
    /// probing which protected methods are overridden in a particular listener, so
    /// that only those events that need to be raised remotely use remote calls for
    /// raising events</summary>
    public class DomObjectListener
    {
        #region Internal methods and fields

        internal const int ReceivesOnAttributeChanged = 1;
        internal const int ReceivesOnValueChanged = 2;
        internal const int ReceivesOnChildInserted = 4;
        internal const int ReceivesOnChildRemoved = 8;
        /// <summary>
        /// Number of low bits holding the Receives flags; the listener id is placed above them.
        /// </summary>
        private const int NotificationFlags = 4;

        /// <summary>
        /// Returns a code for a listener type: a new id in the high bits, plus one flag for each
        /// notification method the type overrides. Each call uses up a new id, even for the same
        /// type.
        /// </summary>
        internal static int GetId(Type type)
        {
            Type interfaceType = typeof(DomObjectListener);
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            MethodInfo method;
            int flag = 0;
            // GetMethod always finds the base declaration, so DeclaringType differs from
            // DomObjectListener only when a subclass overrides the method.
            method = type.GetMethod("OnAttributeChanged", flags);
            if (method.DeclaringType != interfaceType) flag |= ReceivesOnAttributeChanged;
            method = type.GetMethod("OnValueChanged", flags);
            if (method.DeclaringType != interfaceType) flag |= ReceivesOnValueChanged;
            method = type.GetMethod("OnChildInserted", flags);
            if (method.DeclaringType != interfaceType) flag |= ReceivesOnChildInserted;
            method = type.GetMethod("OnChildRemoved", flags);
            if (method.DeclaringType != interfaceType) flag |= ReceivesOnChildRemoved;
            // Limits the id so that shifting it left by 4 still fits in a positive int.
            if (s_nextId == ((1 << 27) - 4)) 
                throw new InvalidOperationException("Too many interface creators");
            // For example id 5 with only OnValueChanged overridden gives (5 << 4) + 2 = 82.
            return (s_nextId++ << NotificationFlags) + flag;
        }
        #endregion

        /// <summary>
        /// Raised for attribute changes (as long as one of the properties that represents
        /// the attribute raises AttributeChanged). Not raised for referenced attribute data
        /// types, which must raise ValueChanged.</summary>
        /// <param name="e">Attribute event argument</param>
        protected internal virtual void OnAttributeChanged(AttributeEventArgs e) { }
        
        /// <summary>
        /// Raised for attribute changes, regardless of the attribute being a value
        /// type or a reference type</summary>
        /// <param name="e">Value event argument</param>
        protected internal virtual void OnValueChanged(ValueEventArgs e) { }

        /// <summary>
        /// Raised after any child object has been inserted, regardless of being
        /// a DomNode or DomNodeList child</summary>
        /// <param name="e">Child event argument</param>
        protected internal virtual void OnChildInserted(ChildEventArgs e) { }

        /// <summary>
        /// Raised for after child object has been removed, regardless of being
        /// a DomNode or DomNodeList child</summary>
        /// <param name="e">Child event argument</param>
        protected internal virtual void OnChildRemoved(ChildEventArgs e) { }

        private static int s_nextId;
    }
}
