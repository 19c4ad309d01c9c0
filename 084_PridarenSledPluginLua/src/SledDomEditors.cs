using System.Windows.Forms;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Sled.Controls;

namespace Pridaren.Sled.Plugin.Lua
{
    /// <summary>
    /// A debugger window (call stack, profiler, memory trace) showing the objects under the
    /// root of the collection it is bound to.
    /// </summary>
    public class SledDomListTreeEditor : IControlHostClient
    {
        private readonly SledListTreeView m_view;
        private readonly StandardControlGroup m_group;

        public SledDomListTreeEditor(string title, string[] columnNames, StandardControlGroup group)
        {
            m_view = new SledListTreeView(title, columnNames);
            m_group = group;
        }

        public ISledListTreeView ListTreeView { get { return m_view; } }

        public DomEditorContext Context { get; private set; }

        public bool AllowSorting
        {
            get { return m_view.AllowSorting; }
            set { m_view.AllowSorting = value; }
        }

        public void Initialize(PluginDictionary plugins)
        {
            plugins.GetPlugin<IControlHostService>().RegisterControl(m_view, m_group, this);
        }

        /// <summary>Shows a collection, and again after each change to it; null shows nothing.</summary>
        public void Bind(DomEditorContext context)
        {
            if (Context != null)
            {
                Context.MasterCollection.ChildInserted -= Collection_Changed;
                Context.MasterCollection.ChildRemoved -= Collection_Changed;
                Context.MasterCollection.AttributeChanged -= Collection_Changed;
            }
            Context = context;
            if (Context != null)
            {
                Context.MasterCollection.ChildInserted += Collection_Changed;
                Context.MasterCollection.ChildRemoved += Collection_Changed;
                Context.MasterCollection.AttributeChanged += Collection_Changed;
            }
            Refresh();
        }

        private void Collection_Changed(object sender, System.EventArgs e)
        {
            Refresh();
        }

        /// <summary>Binds as Bind does; the flag only says that the window is being emptied.</summary>
        public void Bind(DomEditorContext context, bool clearing)
        {
            Bind(context);
        }

        /// <summary>Adds an object under the root of the bound collection.</summary>
        public virtual void Insert(DomObject domObject)
        {
            InsertOnRoot(domObject);
        }

        public void InsertOnRoot(DomObject domObject)
        {
            if (Context == null)
                return;
            DomObject root = Context.MasterCollection.RootDomObject;
            root.AddChild(root.Type.Children[0], domObject);
        }

        public void Remove(DomObject domObject)
        {
            if (domObject.Parent != null)
                domObject.Parent.RemoveChild(domObject);
        }

        public void Refresh()
        {
            m_view.Show(Context == null ? null : Context.MasterCollection.RootDomObject);
        }

        public void Activate(Control control) { }
        public void Deactivate(Control control) { }
        public bool Close(Control control) { return true; }
    }

    /// <summary>
    /// A variables window (globals, locals, upvalues, watches); in the locals and upvalues a
    /// table's fields go under the table they belong to.
    /// </summary>
    public class SledDomLuaVarEditor : SledDomListTreeEditor
    {
        public SledDomLuaVarEditor(string title, string[] columnNames, StandardControlGroup group)
            : base(title, columnNames, group)
        {
        }

        public override void Insert(DomObject domObject)
        {
            if (Context is SledDomLightLuaVarContext)
                ((SledDomLightLuaVarContext)Context).Insert(domObject, true);
            else
                base.Insert(domObject);
        }
    }

    /// <summary>The profiler's function calls: one row for each function and call count.</summary>
    public class SledDomProfileFunctionCallEditor : SledDomListTreeEditor
    {
        public SledDomProfileFunctionCallEditor(string title, string[] columnNames, StandardControlGroup group)
            : base(title, columnNames, group)
        {
        }
    }
}
