using System.Collections.Generic;

using Pridaren.Dom.Editors;
using Pridaren.Editors.Services;

namespace SceneEditor
{
    /// <summary>
    /// Add commands that offer no popup entries in the asset lister.
    /// </summary>
    internal class SceneAddCommands : StandardAddCommands
    {
        /// <summary>
        /// An AssetLister target gets no popup entries. Every other target gets the base list.
        /// </summary>
        public override IEnumerable<object> GetPopupCommandTags(object target, object clicked)
        {
            AssetLister assetLister = target as AssetLister;
            if (assetLister != null)
            {
                return CommandPlugin.EmptyCommandList;
            }

            return base.GetPopupCommandTags(target, clicked);
        }
    }
}
