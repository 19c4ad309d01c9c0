/*
 * Edit commands that block Delete and Cut when a selected object's parent forbids removing that
 * child. When the doing flag is false, DoCommand asks CanDelete and returns false on refusal. In
 * every other case, and when deletion is allowed, the command goes to the standard handling.
 */
#region Using Directives


using System.Collections.Generic;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Services;
using Pridaren.Dom;
using Tao.OpenGl;
using SceneEditor.Internal;

#endregion


namespace SceneEditor
{
    internal class SceneEditCommands : StandardEditCommands
    {
        protected override bool DoCommand( object commandTag, DomEditor editor, bool doing )
        {
            // Only the call with doing false is checked; the call with doing true passes straight
            // to the base.
            if ( !doing )
            {
                switch ( (StandardCommand)commandTag )
                {
                    case StandardCommand.EditDelete:
                        if ( !CanDelete( editor ) )
                            return false;
                        break;

                    case StandardCommand.EditCut:
                        if ( !CanDelete( editor ) )
                            return false;
                        break;
                }
            }
            return base.DoCommand( commandTag, editor, doing );
        }

        private bool CanDelete( DomEditor editor )
        {
            // Only the topmost selected objects are checked, so a child that is selected along
            // with its ancestor adds no separate check.
            IList<DomObject> contexts = DomObject.GetRootDomObjects( editor.LogicalSelection );
            foreach ( DomObject context in contexts )
            {
                // Any selected object whose parent exposes IProtectedChildren and refuses its
                // deletion decides the result. If there is none, deletion is allowed.
                if ( context.Parent != null && context.Parent.CanCreateInterface<IProtectedChildren>() )
                {
                    if ( !context.Parent.CreateInterface<IProtectedChildren>().CanDeleteChild( context ) )
                        return false;
                }
            }
            return true;
        }
    }




}
