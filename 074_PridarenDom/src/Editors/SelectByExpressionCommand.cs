/*
 * Adds an Edit menu and toolbar command that selects DOM objects matching an XPath expression.
 * DoCommand hands the expression to Select, which compiles it against the root of each collection
 * in the repository. CheckSelection then walks each tree depth first, keeping the chain from root
 * to current object in a list so that a match can be added to the editor's selection as a full
 * path.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Pridaren.Editors.Plugins;
using Pridaren.Collections;
using Pridaren.Editors.Models;
using Pridaren.Editors.Services;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Plugin class for a command that selects objects matching an XPath expression.</summary>
    public class SelectByExpressionCommand : EditorCommandPlugin
    {
        private enum Command
        {
            SelectByExpression,
        }

        protected override bool Init(PluginDictionary plugins)
        {
            // The command is registered only if the base plugin initialized; otherwise false is
            // returned and nothing is registered.
            if (!base.Init(plugins))
            {
                return false;
            }
            CommandService.RegisterCommand(Command.SelectByExpression,
                                           StandardMenu.Edit,
                                           StandardCommandGroup.EditSelectAll,
                                           Localization.SelectByExpression + "...",
                                           Localization.SelectByExpression,
                                           Keys.None,
                                           null,
                                           CommandVisibility.Menu | CommandVisibility.Toolbar,
                                           this);
            return true;
        }

        /// <summary>
        /// Returns true for every tag, but the search runs only when doing is true.
        /// </summary>
        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            if ((Command)commandTag == Command.SelectByExpression)
            {
                if (doing)
                {
                    string expression = "gameObject[@name='cube' or @name='sphere']";
                    Select(expression, editor);
                }
            }
            return true;
        }

        protected override string GetCommandName(object commandTag, DomEditor editor)
        {
            if ((Command)commandTag == Command.SelectByExpression)
            {
                return "SelectByExpression";
            }
            return string.Empty;
        }

        private void Select(string expression, DomEditor editor)
        {
            foreach (DomCollection domCollection in DomEditor.Repository)
            {
                XPathNavigator navigator = domCollection.RootDomObject.CreateNavigator();

                XPathExpression exp = navigator.Compile(expression);

                // The namespace manager lets the expression use the xsi prefix, which would
                // otherwise fail to resolve.
                XmlNamespaceManager mgr = new XmlNamespaceManager(new NameTable());
                mgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                exp.SetContext(mgr);

                // The list starts with just the root, so the first check tests the root itself.
                List<DomObject> list = new List<DomObject>();
                list.Add(domCollection.RootDomObject);
                CheckSelection(navigator, list, editor, exp);
            }
        }

        /// <summary>
        /// The last list entry is the object under test, and earlier entries are its ancestors. For
        /// root R, child A and grandchild B, testing B sees the list [R, A, B]; a match selects the
        /// path R/A/B, and after the call the list is back to [R, A].
        /// </summary>
        private void CheckSelection(XPathNavigator navigator, List<DomObject> objList, DomEditor editor, XPathExpression exp)
        {
            DomObject parent = objList[objList.Count - 1];
            // The one navigator is moved to each object before matching, so it serves the whole
            // walk.
            navigator.MoveTo(parent.CreateNavigator());
            if (navigator.Matches(exp))
            {
                DomEditorContext context = editor.Context;
                context.Selection.Add(new Path<DomObject>(objList));
            }

            foreach (DomObject child in DomLogicalHierarchy.GetChildren(parent))
            {
                objList.Add(child);
                CheckSelection(navigator, objList, editor, exp);
                objList.Remove(child);
            }
        }
    }
}
