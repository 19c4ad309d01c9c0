using System.Collections.Generic;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Base of the command plug-ins that act on the active DomEditor: a command is available when
    /// DoCommand(tag, editor, false) says so, and is done as one undoable step of the editor's
    /// context (named by GetCommandName); DoAfterCommand then runs outside that step.</summary>
    public abstract class EditorCommandPlugin : CommandPlugin, ICommandPlugin
    {
        /// <summary>Gets the editor the commands act on: the active command context, if it is a DomEditor</summary>
        public DomEditor ActiveEditor
        {
            get { return CommandContext.ActiveContext as DomEditor; }
        }

        public override bool CanDoCommand(object commandTag)
        {
            DomEditor editor = ActiveEditor;
            return editor != null && editor.Context != null && DoCommand(commandTag, editor, false);
        }

        public override void DoCommand(object commandTag)
        {
            DomEditor editor = ActiveEditor;
            if (editor == null || editor.Context == null)
                return;
            editor.Context.Recorder.DoLogicalCommand(delegate { DoCommand(commandTag, editor, true); },
                GetCommandName(commandTag, editor));
            DoAfterCommand(commandTag, editor);
        }

        public override void UpdateCommand(object commandTag, CommandState state)
        {
            DomEditor editor = ActiveEditor;
            if (editor != null && editor.Context != null)
                UpdateCommand(commandTag, state, editor);
        }

        /// <summary>Called when a command context becomes active</summary>
        public virtual void ActivateTarget(CommandContext target)
        {
        }

        /// <summary>Gets the commands to offer in the context menu of the target</summary>
        public virtual IEnumerable<object> GetPopupCommandTags(object target, object clicked)
        {
            return EmptyCommandList;
        }

        /// <summary>Gets whether the command can be done on the editor and, if doing is set, does it</summary>
        protected abstract bool DoCommand(object commandTag, DomEditor editor, bool doing);

        /// <summary>Gets the name of the undoable step the command makes</summary>
        protected virtual string GetCommandName(object commandTag, DomEditor editor)
        {
            return commandTag.ToString();
        }

        /// <summary>Called after the command was done, outside its undoable step</summary>
        protected virtual void DoAfterCommand(object commandTag, DomEditor editor)
        {
        }

        /// <summary>Updates the command's menu text and check mark for the editor</summary>
        protected virtual void UpdateCommand(object commandTag, CommandState state, DomEditor editor)
        {
        }
    }
}
