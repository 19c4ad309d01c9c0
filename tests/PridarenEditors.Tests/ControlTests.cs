/*
 * Tests for a tree control, a property control and a vector editor. SetUp builds a fresh adaptor
 * for each test, with root holding a and b and a holding a1, plus an empty path selection and a
 * tree bound to both. TearDown disposes that tree. The tree shows the adaptor's labels, which are
 * the names in upper case, so the assertions compare against "ROOT", "A", "B" and so on. Selection
 * and expansion, by contrast, use the raw names.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using NUnit.Framework;
using Pridaren.Collections;
using Pridaren.Controls;
using Pridaren.Editors.Host.Internal;
using Pridaren.Editors.Models;
using Pridaren.Editors.Selection;

namespace PridarenEditors.Tests
{
    public class ControlTests
    {
        private TreeAdaptor m_adaptor;
        private Multiselection<Path<string>> m_selection;
        private TreeModelControl<string> m_tree;

        [SetUp]
        public void SetUp()
        {
            m_adaptor = new TreeAdaptor();
            m_adaptor.Children["root"] = new List<string> { "a", "b" };
            m_adaptor.Children["a"] = new List<string> { "a1" };
            m_selection = new Multiselection<Path<string>>();
            m_tree = new TreeModelControl<string>();
            // The two modes are combined with |, so the tree allows multiple selection and label
            // editing together.
            m_tree.Bind(m_adaptor, m_selection, TreeControlMode.Multiselect | TreeControlMode.AllowLabelEdit);
        }

        [TearDown]
        public void TearDown()
        {
            // SetUp makes a new control before every test, so each one is disposed here.
            m_tree.Dispose();
        }

        [Test]
        public void TreeShowsAdaptorAndFollowsItsChanges()
        {
            Node root = m_tree.Nodes[0];
            Assert.AreEqual("ROOT", root.Text);
            root.Expand();
            Assert.AreEqual(new[] { "A", "B" }, Texts(root.Nodes));

            // Insert raises ItemInserted, and the tree shows C at index 1 with no explicit
            // refresh.
            m_adaptor.Insert("root", 1, "c");
            Assert.AreEqual(new[] { "A", "C", "B" }, Texts(root.Nodes));
            m_adaptor.Checked.Add("b");
            // Changing Checked raises no adaptor event, so the tree must be refreshed by hand
            // before the check mark shows.
            m_tree.UpdateItems();
            Assert.IsTrue(root.Nodes[2].Checked);
            // The expansion tree holds raw item values, not labels, in display order: the root,
            // then a, c and b.
            ITree<string> expansion = m_tree.GetExpansion();
            Assert.AreEqual("root", expansion.Value);
            Assert.AreEqual(new[] { "a", "c", "b" }, new[] { expansion[0].Value, expansion[1].Value, expansion[2].Value });
        }

        [Test]
        public void SelectionFlowsBothWays()
        {
            // Setting the path root/a/a1 selects A1 even though a was never expanded in this test.
            m_selection.Set(new Path<string>(new[] { "root", "a", "a1" }));
            Assert.AreEqual("A1", m_tree.SelectedNode.Text);

            // Selecting b in the tree replaces the selection with the single path root/b.
            m_tree.Nodes[0].Nodes[1].Select();
            CollectionAssert.AreEqual(new[] { new Path<string>(new[] { "root", "b" }) }, m_selection);
        }

        [Test]
        public void LabelEditAndCheckAreReported()
        {
            m_tree.Nodes[0].Expand();
            Node b = m_tree.Nodes[0].Nodes[1];
            LabelEditedEventArgs<string> edited = null;
            ItemCheckedEventArgs<string> check = null;
            m_tree.LabelEdited += (s, e) => edited = e;
            m_tree.TreeNodeChecked += (s, e) => check = e;

            string label = "bee";
            // The handler is called directly, with the label passed by ref. The event carries the
            // item b and the typed "bee", and the test expects label to be reset to the adaptor's
            // "B" afterwards.
            m_tree.OnAfterLabelEdit(b, ref label);
            b.Checked = true;
            // The node is ticked first, so OnAfterCheck reports Checked as true.
            m_tree.OnAfterCheck(b);

            Assert.AreEqual("b", edited.Item);
            Assert.AreEqual("bee", edited.Label);
            Assert.AreEqual("B", label);
            Assert.IsTrue(check.Checked);
        }

        [Test]
        public void PropertyControlParsesTextIntoTheProperty()
        {
            var target = new Target { Count = 1 };
            var control = new PropertyControl { SelectedObject = target, Property = TypeDescriptor.GetProperties(target)["Count"] };
            int edits = 0;
            control.PropertyValueEdited += (s, e) => edits++;
            // The text box is looked up by its control name, m_textBox.
            var text = (TextBox)control.Controls["m_textBox"];

            text.Text = "42";
            // "42" parses into Count. "x" then fails, which leaves Count at 42, restores the text
            // to "42" and raises no second edit event.
            Assert.IsTrue(control.Parse());
            text.Text = "x";
            Assert.IsFalse(control.Parse());

            Assert.AreEqual(42, target.Count);
            Assert.AreEqual("42", text.Text);
            Assert.AreEqual(1, edits);
        }

        [Test]
        public void VectorEditorHoldsOneToThirtyTwoValues()
        {
            var editor = new VectorEditor();
            // Values are kept to three decimals, so 3.12345 becomes 3.123. The editor holds one
            // child control per value, 3 here.
            editor.VectorValue = new[] { 1f, 2.5f, 3.12345f };
            CollectionAssert.AreEqual(new[] { 1f, 2.5f, 3.123f }, editor.VectorValue);
            Assert.AreEqual(3, editor.Controls.Count);
            // 33 values is one past the limit of 32 and throws.
            Assert.Throws<System.Exception>(() => editor.VectorValue = new float[33]);
        }

        public class Target
        {
            public int Count { get; set; }
        }

        /// <summary>
        /// Collects the labels of the given nodes, in their order.
        /// </summary>
        private static string[] Texts(NodeCollection nodes)
        {
            var texts = new List<string>();
            foreach (Node node in nodes)
                texts.Add(node.Text);
            return texts.ToArray();
        }
    }
}
