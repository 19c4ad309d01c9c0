using System;

namespace Pridaren.Dom
{
    /// <summary>
    /// Attribute indicating that the class is a wrapper for DomObject.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class DomObjectInterfaceAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets whether class is a "stateless" wrapper, which just contains a DomObject reference
        /// and no other state.</summary>
        public bool Stateless
        {
            get { return m_stateless; }
            set { m_stateless = value; }
        }

        /// <summary>
        /// Defaults to false, so wrappers are treated as holding extra state unless marked
        /// otherwise.
        /// </summary>
        private bool m_stateless;
    }
}
