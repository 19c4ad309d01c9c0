/*
 * Blocks certain DOM edits by throwing InvalidCommandException from the child insert and remove
 * hooks, which cancels the command. Inserting under an object that can act as an IGame is refused.
 * Removal is refused around a game, or when a PrefabOverride is taken off a PrefabInstance.
 */
namespace Pridaren.Games.Editors
{
    using System;
    using Pridaren.Dom;
    using Pridaren.Dom.Editors;
    using Pridaren.Editors.Commands;
    using Pridaren.Editors.Plugins;
    using Pridaren.Games.Viewers;
    using Pridaren.Games.Editors.Internal;
    using Localization = Pridaren.Games.Localization;

    public class GameValidator : DomValidatorPlugin
    {
        protected override void OnChildInserting(Object sender, ChildEventArgs e)
        {
            if (e.Parent.CanCreateInterface<IGame>())
            {
                throw new InvalidCommandException(Localization.Game);
            }
        }

        protected override void OnChildRemoving(object sender, ChildEventArgs e)
        {
            // Both sides are checked, so a game object itself cannot be removed, and neither can
            // its direct children.
            if (e.OldChild.CanCreateInterface<IGame>()
                || e.Parent.CanCreateInterface<IGame>())
            {
                throw new InvalidCommandException(Localization.Folders);
            }

            // A PrefabInstance reads its prefab reference through this override child, so removing
            // it would detach the instance from its prefab.
            if (e.OldChild.CanCreateInterface<PrefabOverride>()
                && e.Parent.CanCreateInterface<PrefabInstance>())
            {
                throw new InvalidCommandException("Can't delete prefab on instance.");
            }
        }
    }
}
