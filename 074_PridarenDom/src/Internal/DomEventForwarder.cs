using System;

namespace Pridaren.Dom.Internal
{    
	/// <summary>
	/// Used to initialize DomValues during DomObject construction
	/// </summary>
	public struct DomInitializer
	{
		/// <summary>
		/// Pairs an attribute with the value to give it when the object is built.
		/// </summary>
		public readonly DomMetaAttribute MetaAttribute;
		public readonly object Value;

		public DomInitializer(DomMetaAttribute metaAttribute, object value)
		{
			MetaAttribute = metaAttribute;
			Value = value;
		}
	}

	/// <summary>
	/// Forwards DomObject events to another DomObject
	/// </summary>
    public abstract class DomEventForwarder : DomObjectListener
    {
        /// <summary>
        /// Method that allows derived classes to retrieve an updated version of the
        /// DomObject that they are forwarding events to
        /// </summary>
        protected internal abstract DomObject GetListener();
        
        #region Forwarders
        protected internal override void OnAttributeChanged(AttributeEventArgs e)
        {
            // Fetched again for every event, so a forwarder whose target goes away or changes
            // keeps working; a null target drops the event silently.
            DomObject listener = GetListener();
            if (listener != null)
            {
                listener.OnAttributeChanged(e);
            }
        }
        
        protected internal override void OnValueChanged(ValueEventArgs e)
        {
            DomObject listener = GetListener();
            if (listener != null)
            {
                listener.OnValueChanged(e);
            }
        }

        protected internal override void OnChildInserted(ChildEventArgs e)
        {
            DomObject listener = GetListener();
            if (listener != null)
            {
                listener.OnChildInserted(e);
            }
        } 

        protected internal override void OnChildRemoved(ChildEventArgs e)
        {
            DomObject listener = GetListener();
            if (listener != null)
            {
                listener.OnChildRemoved(e);
            }
        }      
        #endregion

    }

	/// <summary>
	/// DomEventForwarder used by DomValue to listen to its parent's change events
	/// by forwarding events to the DomObject
	/// </summary>
    public class DomParentEventForwarder : DomEventForwarder
    {
        public DomParentEventForwarder(DomObject domObject)
        {
            m_domObject = domObject;
        }

        /// <summary>
        /// Read on each call, so events follow the object to a new parent and are dropped while it
        /// has none.
        /// </summary>
        protected internal override DomObject GetListener()
        {
            // Throws if the forwarder was built with a null object, since the constructor does not
            // check it.
            return m_domObject.Parent;
        }

        private DomObject m_domObject = null;
    }

	/// <summary>
	/// DomEventForwarder that forwards events to a DomObject
	/// held through a WeakReference
	/// </summary>
    public class DomExternalEventForwarder : DomEventForwarder
    {
        public DomExternalEventForwarder(DomObject listener)
        {
            // The weak reference keeps this forwarder from holding the listener alive; once it is
            // collected, events are ignored.
            m_reference = new WeakReference(listener);
        }

        
        protected internal override DomObject GetListener()
        {
            // Null both when the target has been collected and when it was not a DomObject.
            return m_reference.Target as DomObject;
        }

        private WeakReference m_reference;
    }    
}
