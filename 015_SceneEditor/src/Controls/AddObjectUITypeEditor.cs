using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml;

using Pridaren.Controls.PropertyEditing;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Editors.Internal;
using Pridaren.Dom.Internal;

using SceneInterfaces;
using Sce.Atf;

namespace SceneEditor.Controls
{
	/// <summary>
    /// Editor for adding object children in the property grid.
	/// </summary>
    class AddObjectUITypeEditor: UITypeEditor, IPropertyEditor, IAnnotatedParams
    {
        private Button m_button = null;
        private ComboBox m_comboBox = null;
        private DomObject m_owner;
        private PropertyDescriptor m_descriptor = null;

        /// <summary>
        /// Maps the name shown in the combo box to a complex type local name. It is null when no
        /// annotation parameters were given, and then no combo box is built.
        /// </summary>
        private Dictionary<string, string> m_dataDictionary = null;

        /// <summary>
        /// Handler for when the button has been clicked. User will drill down
        /// further into the object because it is going to be a sub object that
        /// they will need to handle itself.
        /// </summary>
        private void button_OnClickEventHandler(object sender, EventArgs e)
        {
            // The owner's annotation whose displayName equals the property name supplies, in its
            // "name" attribute, the child element name for the new object.
            XmlNode annotationNode = null;
            foreach (XmlNode currentAnnotationNode in ((DomAnnotated)m_owner.Type).Annotation)
            {
                if (currentAnnotationNode.Attributes["displayName"] != null &&
                    currentAnnotationNode.Attributes["displayName"].Value.ToString() == m_descriptor.Name)
                {
                    annotationNode = currentAnnotationNode;
                    break;
                }
            }

            // If we didn't find an annotation cant really create a new node
            if (annotationNode == null)
            {
                return;
            }

            string objectChildName = annotationNode.Attributes["name"].Value;

            // Without a combo box, the child is created with the element's own type and named
            // after the property.
            if (m_comboBox == null)
            {
                // Create the child using the specific type as per the old method
                DomObject createdChild = m_owner.CreateChild(objectChildName);
                createdChild.SetAttribute("name", m_descriptor.Name);

                // Initialise with defaults
                GameObjectUtils.Inititialise(createdChild.CreateInterface<GameObject>());

                // attach
                m_owner.AddChild(objectChildName, createdChild);
                return;
            }

            // Don't do anything if there is no object selected..
            if (m_comboBox.SelectedItem == null || m_comboBox.SelectedItem.ToString() == "")
            {
                return;
            }

            // Create the child using the DataComplexType from the values in the combobox
            DomObject dataChild = new DomObject(DomSchemaRegistry.GetComplexType(new XmlQualifiedName(m_dataDictionary[m_comboBox.SelectedItem.ToString()], "http://home.soltaza.net/schema/sceneeditor/1_3_0")));
            dataChild.SetAttribute("name", m_descriptor.Name);

            // Initialise with defaults
            var interfc = dataChild.CreateInterface<GameObject>();        
            GameObjectUtils.Inititialise(interfc);

            // attach
            m_owner.AddChild(objectChildName, dataChild);
        }

        #region IPropertyEditor Members

        public Control GetEditingControl(EditingControlContext context)
        {
            return GetEditingControl(context.LastSelected, context.Descriptor);
        }

        /// <summary>
        /// The combo box sits at the left and the button fills the rest of the panel. m_owner is
        /// set last and is read when the button is clicked.
        /// </summary>
        public Control GetEditingControl(object owner, PropertyDescriptor descriptor)
        {
            m_descriptor = descriptor;

            Panel panel = new Panel();

            if (m_dataDictionary != null)
            {
                m_comboBox = new ComboBox();
                foreach (string objectName in m_dataDictionary.Keys)
                {
                    m_comboBox.Items.Add(objectName);
                }
            }

            m_button = new Button();
            if (m_comboBox == null)
            {
                m_button.Text = "Add " + m_descriptor.Name;
            }
            else
            {
                m_button.Text = "Add";
            }
            m_button.Click += new EventHandler(button_OnClickEventHandler);
            m_button.Width = panel.Width;

            if (m_comboBox != null)
            {
                // For example, a panel 200 wide with a combo 121 wide gives a button 79 wide
                // starting at x = 121.
                m_button.Width -= m_comboBox.Width;
                m_button.Left = m_comboBox.Width;
            }

            // The panel is only as tall as the button.
            panel.Height = m_button.Height;
            // When m_comboBox is null, Windows Forms ignores this Add.
            panel.Controls.Add(m_comboBox);
            panel.Controls.Add(m_button);

            m_owner = (DomObject) owner;
            return panel;
        }

        #endregion

        #region IAnnotatedParams Members

        /// <summary>
        /// Each parameter must be "displayName;typeName". Fewer than two non-empty parts throws
        /// IndexOutOfRangeException, and a repeated display name throws ArgumentException.
        /// </summary>
        public void Initialize(string[] parameters)
        {
            if (parameters.Length > 0)
            {
                m_dataDictionary = new Dictionary<string, string>();

                foreach (string parameter in parameters)
                {
                    string[] separatedParameter = parameter.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    m_dataDictionary.Add(separatedParameter[0], separatedParameter[1]);
                }

            }
        }

        #endregion
    }
}
