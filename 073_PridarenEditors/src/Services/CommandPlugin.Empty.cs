using System.Collections.Generic;

namespace Pridaren.Editors.Services
{
    public abstract partial class CommandPlugin
    {
        /// <summary>An empty list of command tags, for plug-ins that offer no context menu commands</summary>
        public static readonly IEnumerable<object> EmptyCommandList = new object[0];
    }
}
