/*
 * Gives the plug-in's window titles. Each title is looked up by its own key in the embedded
 * Localization resources every time a property is read, so the text follows the current UI
 * culture.
 */
using System.Resources;

namespace Pridaren.Sled.Plugin.Lua
{
    /// <summary>The plug-in's window titles, from its Localization resources.</summary>
    internal static class Localization
    {
        /// <summary>
        /// The base name must match the resource's namespace-qualified name in this assembly; a key
        /// missing from it makes GetString return null.
        /// </summary>
        private static readonly ResourceManager s_resources = new ResourceManager("Pridaren.Sled.Plugin.Lua.Resources.Localization", typeof(Localization).Assembly);

        internal static string SledLuaGlobalsTitle { get { return s_resources.GetString("SledLuaGlobalsTitle"); } }
        internal static string SledLuaLocalsTitle { get { return s_resources.GetString("SledLuaLocalsTitle"); } }
        internal static string SledLuaUpvaluesTitle { get { return s_resources.GetString("SledLuaUpvaluesTitle"); } }
        internal static string SledLuaCallStackTitle { get { return s_resources.GetString("SledLuaCallStackTitle"); } }
        internal static string SledLuaProfileInfoTitle { get { return s_resources.GetString("SledLuaProfileInfoTitle"); } }
        internal static string SledLuaMemoryTraceTitle { get { return s_resources.GetString("SledLuaMemoryTraceTitle"); } }
        internal static string SledLuaWatchListTitle { get { return s_resources.GetString("SledLuaWatchListTitle"); } }
        internal static string SledLuaProfileFuncCallsTitle { get { return s_resources.GetString("SledLuaProfileFuncCallsTitle"); } }
    }
}
