/*
 * Stores named values for an owning object definition and raises a change event whenever a value
 * is written through SetValue. Bind subscribes a definition's ComponentChanged to that event, so
 * each SetValue call both stores the value and notifies the bound definition. Reads go straight to
 * the dictionary. GetData() returns the live dictionary itself, so writes made through it raise no
 * event.
 */
namespace Home.Object
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public class ObjectComponent : IParentable, IAnnotatedObject
    {
        private ComponentChangedHandler m_changed;
        private ObjectDef m_parent;
        private string m_type;
        private Dictionary<string, object> m_data;
        private ObjectAnnotations m_annotations;

        public event ComponentChangedHandler Changed
        {
            // Synchronized locks on the instance during add and remove, so concurrent
            // subscriptions cannot lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_changed += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_changed -= value;
            }
        }

        internal ObjectComponent(ObjectDef o, string type, ObjectAnnotations annotations)
        {
            this.m_parent = o;
            this.m_type = type;
            this.m_data = new Dictionary<string, object>();
            this.m_annotations = annotations;
        }

        internal void Bind(IObjectDef o)
        {
            // Each call adds another subscription, so binding the same definition twice delivers
            // every change to it twice.
            this.m_changed += new ComponentChangedHandler(o.ComponentChanged);
        }

        public Dictionary<string, object> GetData()
        {
            return this.m_data;
        }

        public Dictionary<string, object> GetData(Type type)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> pair in this.m_data)
            {
                // The type must match exactly, so values of derived types are left out and null
                // values never match.
                if (pair.Value != null && pair.Value.GetType() == type)
                {
                    dictionary.Add(pair.Key, pair.Value);
                }
            }
            return dictionary;
        }

        public object GetData(string name)
        {
            // A missing name and a name stored with null both return null, so callers cannot tell
            // them apart.
            if (this.m_data.ContainsKey(name))
            {
                return this.m_data[name];
            }
            return null;
        }

        private void OnChanged(string name, object value)
        {
            if (this.m_changed != null)
            {
                this.m_changed(this, new ComponentEventArgs(name, value));
            }
        }

        public void SetValue(string name, object value)
        {
            // The indexer adds or overwrites the value, and the event fires even when the value is
            // unchanged.
            this.m_data[name] = value;
            this.OnChanged(name, value);
        }

        public ObjectAnnotations Annotations
        {
            get
            {
                return this.m_annotations;
            }
        }

        public object ParentObject
        {
            get { return m_parent; }
        }

        public IParentable Parent
        {
            get
            {
                return this.m_parent;
            }
        }

        public string Type
        {
            get
            {
                return this.m_type;
            }
            set
            {
                this.m_type = value;
            }
        }

        public delegate void ComponentChangedHandler(object sender, ComponentEventArgs e);
    }
}
