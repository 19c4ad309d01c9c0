/*
 * Edits one property of one object in a single row. A borderless text box is used when the
 * property is writable and its TypeConverter can parse strings; otherwise a read-only label is
 * shown. A button opens a UITypeEditor. Setting SelectedObject or Property rebuilds this
 * arrangement through UpdateProperty, and every value change refreshes the shown text through
 * UpdateText. The control also serves as the IWindowsFormsEditorService for the editors it opens:
 * DropDownControl shows an editor's control in a borderless DropForm below the row and pumps
 * messages until that form goes away. When the property has no editor but its converter offers
 * standard values, a private StandardValuesEditor lists them, and double-clicking cycles through
 * them.
 */
namespace Pridaren.Editors.Host.Internal
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using Pridaren.Editors.Host.Internal;
    using Pridaren.Utilities;

    /// <summary>
    /// PropertyValue reads and writes through Property on SelectedObject, so both must be set
    /// before it, Parse or the button are used. UpdateProperty hides all three child controls while
    /// either one is null.
    /// </summary>
    public class PropertyControl : UserControl, IWindowsFormsEditorService, IServiceProvider
    {
        public PropertyControl()
        {
            // Handlers are attached after InitializeComponent because the child controls are
            // created there.
            this.InitializeComponent();
            this.m_button.Click += new EventHandler(this.button_Click);
            this.m_textBox.KeyDown += new KeyEventHandler(this.textBox_KeyDown);
            this.m_textBox.DoubleClick += new EventHandler(this.textBox_DoubleClick);
            this.m_label.DoubleClick += new EventHandler(this.label_DoubleClick);
        }

        public void SelectAll()
        {
            this.m_textBox.SelectAll();
        }

        public void DeselectAll()
        {
            this.m_textBox.DeselectAll();
        }

        /// <summary>
        /// Set by UpdateProperty. It is true only when the property is writable and its converter
        /// accepts strings, which is also when the text box rather than the label is shown.
        /// </summary>
        public bool CanParse
        {
            get
            {
                return this.m_canParse;
            }
        }

        /// <summary>
        /// Converts the text box content with the property's converter and writes it only when it
        /// differs from the current value, raising PropertyValueChanged and then
        /// PropertyValueEdited. Any conversion or set failure restores the current value's text,
        /// selects it for retyping and returns false. True means the text was accepted, even when
        /// nothing changed.
        /// </summary>
        public bool Parse()
        {
            object oldValue = this.PropertyValue;
            try
            {
                object newValue = this.m_property.Converter.ConvertFromString(this.m_textBox.Text);
                if (!object.Equals(oldValue, newValue))
                {
                    this.PropertyValue = newValue;
                    this.OnPropertyValueEdited(EventArgs.Empty);
                }
            }
            catch
            {
                this.UpdateText();
                this.SelectAll();
                return false;
            }
            return true;
        }

        public object SelectedObject
        {
            get
            {
                return this.m_obj;
            }
            set
            {
                this.m_obj = value;
                this.OnSelectedObjectChanged(EventArgs.Empty);
            }
        }

        public PropertyDescriptor Property
        {
            get
            {
                return this.m_property;
            }
            set
            {
                this.m_property = value;
                this.OnPropertyChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Both accessors go through the descriptor on every call, with nothing cached. Setting
        /// raises PropertyValueChanged but not PropertyValueEdited, which only Parse, the button
        /// and double-click cycling add.
        /// </summary>
        public object PropertyValue
        {
            get
            {
                return this.m_property.GetValue(this.m_obj);
            }
            set
            {
                this.m_property.SetValue(this.m_obj, value);
                this.OnPropertyValueChanged(EventArgs.Empty);
            }
        }

        public event EventHandler PropertyValueChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_PropertyValueChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_PropertyValueChanged -= value;
            }
        }

        public event EventHandler PropertyValueEdited
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_PropertyValueEdited += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_PropertyValueEdited -= value;
            }
        }

        public event EventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_PropertyChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_PropertyChanged -= value;
            }
        }

        public event EventHandler SelectedObjectChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_SelectedObjectChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_SelectedObjectChanged -= value;
            }
        }

        /// <summary>
        /// Nulling the field ends the wait loop in DropDownControl; StandardValuesEditor relies on
        /// this to close its list after a pick.
        /// </summary>
        public void CloseDropDown()
        {
            this.m_dropForm.Close();
            this.m_dropForm = null;
        }

        /// <summary>
        /// Blocks like a modal call while keeping the UI responsive. The form is placed with its
        /// right edge on the control's right edge and its top on the control's bottom. For example,
        /// a Width of 150 and a 100-wide form put its left at x 50 in control coordinates,
        /// converted to screen. The loop pumps messages and sleeps 5 ms until Escape hides the
        /// form, deactivation closes it, or CloseDropDown clears the field.
        /// </summary>
        public void DropDownControl(Control control)
        {
            this.m_dropForm = new DropForm(control);
            this.m_dropForm.Location = this.PointToScreen(new Point(this.Width - this.m_dropForm.Width, this.Height));
            this.m_dropForm.Show(this.FindForm());
            while ((this.m_dropForm != null) && this.m_dropForm.Visible)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Modal editors get the hosting form as owner, so the dialog belongs to it.
        /// </summary>
        public DialogResult ShowDialog(Form dialog)
        {
            return dialog.ShowDialog(this.FindForm());
        }

        /// <summary>
        /// Returns this control as the editor service, so an editor given this control as provider
        /// can call DropDownControl, CloseDropDown and ShowDialog. Other service types fall back to
        /// Component.GetService.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof(IWindowsFormsEditorService))
            {
                return this;
            }
            return base.GetService(serviceType);
        }

        /// <summary>
        /// Text is refreshed after the handlers run, so the shown text reflects the value as it
        /// stands once they return.
        /// </summary>
        protected virtual void OnPropertyValueChanged(EventArgs e)
        {
            if (this.m_PropertyValueChanged != null)
            {
                this.m_PropertyValueChanged(this, e);
            }
            this.UpdateText();
        }

        protected virtual void OnPropertyValueEdited(EventArgs e)
        {
            if (this.m_PropertyValueEdited != null)
            {
                this.m_PropertyValueEdited(this, e);
            }
            this.UpdateText();
        }

        /// <summary>
        /// Changing the descriptor or the object re-evaluates the editor, the button and which text
        /// control is shown.
        /// </summary>
        protected virtual void OnPropertyChanged(EventArgs e)
        {
            if (this.m_PropertyChanged != null)
            {
                this.m_PropertyChanged(this, e);
            }
            this.UpdateProperty();
        }

        protected virtual void OnSelectedObjectChanged(EventArgs e)
        {
            if (this.m_SelectedObjectChanged != null)
            {
                this.m_SelectedObjectChanged(this, e);
            }
            this.UpdateProperty();
        }

        /// <summary>
        /// The button sits against the right edge at its preferred height and is centred
        /// vertically. The text box takes the remaining width, and the label is laid exactly over
        /// the text box because at most one of the two is visible.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            this.m_button.Left = this.Width - this.m_button.PreferredSize.Width;
            this.m_button.Height = this.m_button.PreferredSize.Height;
            this.m_button.Top = (this.Height - this.m_button.Height) / 2;
            this.m_textBox.Left = 0;
            this.m_textBox.Top = (this.Height - this.m_textBox.PreferredHeight) / 2;
            if (this.m_button.Visible)
            {
                this.m_textBox.Width = this.Width - this.m_button.Width;
            }
            else
            {
                this.m_textBox.Width = this.Width;
            }
            this.m_label.Size = this.m_textBox.Size;
            this.m_label.Location = this.m_textBox.Location;
        }

        /// <summary>
        /// Runs the chosen UITypeEditor with this control as service provider; a drop-down editor
        /// returns only after DropDownControl's loop ends. The result is written only if it differs
        /// from the old value.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            object oldValue = this.PropertyValue;
            ITypeDescriptorContext context = new TypeDescriptorContext(this);
            object newValue = this.m_editor.EditValue(context, this, oldValue);
            if (!object.Equals(oldValue, newValue))
            {
                this.PropertyValue = newValue;
                this.OnPropertyValueEdited(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Escape discards typed text by reloading the current value; nothing is written.
        /// </summary>
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.UpdateText();
            }
        }

        private void textBox_DoubleClick(object sender, EventArgs e)
        {
            this.CycleValues();
        }

        private void label_DoubleClick(object sender, EventArgs e)
        {
            this.CycleValues();
        }

        /// <summary>
        /// An editor from the descriptor takes priority, and the standard-values list is only a
        /// fallback. The button appears only for writable properties that end up with an editor. It
        /// shows "v" for drop-down style and "…" for any other style.
        /// </summary>
        private void UpdateProperty()
        {
            if (this.m_obj == null || this.m_property == null)
            {
                this.m_textBox.Visible = false;
                this.m_label.Visible = false;
                this.m_button.Visible = false;
            }
            else
            {
                this.m_editor = (UITypeEditor) this.m_property.GetEditor(typeof(UITypeEditor));
                TypeConverter typeConverter = this.m_property.Converter;

                // A read-only property, or a converter that cannot parse strings, gets the label
                // instead, so the value stays visible but cannot be typed.
                this.m_canParse = !this.m_property.IsReadOnly && typeConverter.CanConvertFrom(typeof(string));
                this.m_textBox.Visible = this.m_canParse;
                this.m_label.Visible = !this.m_canParse;

                if (this.m_editor == null && typeConverter.GetStandardValuesSupported())
                {
                    this.m_editor = new StandardValuesEditor(typeConverter.GetStandardValues(), this);
                }

                bool createEditorButton = !this.m_property.IsReadOnly && this.m_editor != null;
                this.m_button.Visible = createEditorButton;
                if (createEditorButton)
                {
                    if (this.m_editor.GetEditStyle() == UITypeEditorEditStyle.DropDown)
                    {
                        this.m_button.Text = "v";
                    }
                    else
                    {
                        this.m_button.Text = "…";
                    }
                }
                this.UpdateText();
            }
        }

        /// <summary>
        /// Fills both the text box and the label from the converter's string form. A converter that
        /// throws NotSupportedException leaves both blank instead of propagating.
        /// </summary>
        private void UpdateText()
        {
            if (this.m_obj != null && this.m_property != null)
            {
                TypeConverter converter = this.m_property.Converter;
                try
                {
                    string value = converter.ConvertToString(this.PropertyValue);
                    this.m_textBox.Text = value;
                    this.m_label.Text = value;
                }
                catch (NotSupportedException)
                {
                    this.m_textBox.Text = "";
                    this.m_label.Text = "";
                }
            }
        }

        /// <summary>
        /// Double-click advances to the next standard value and wraps around. Example: with values
        /// {A, B, C} and C current, the index goes from 2 to 3, which is not below Count 3, so A is
        /// set. A current value not in the list leaves everything unchanged.
        /// </summary>
        private void CycleValues()
        {
            if (!this.m_property.IsReadOnly)
            {
                TypeConverter converter = this.m_property.Converter;
                if (converter.GetStandardValuesSupported())
                {
                    System.Collections.ArrayList values = new System.Collections.ArrayList(converter.GetStandardValues());
                    int index = values.IndexOf(this.PropertyValue);
                    if (index >= 0)
                    {
                        index++;
                        if (index >= values.Count)
                        {
                            index = 0;
                        }
                        this.PropertyValue = values[index];
                        this.OnPropertyValueEdited(EventArgs.Empty);
                    }
                }
            }
        }

        #region original code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region designer code
        /// <summary>
        /// Creates the three child controls. The text box and button positions set here are
        /// recomputed by OnLayout.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_button = new Button();
            this.m_textBox = new TextBox();
            this.m_label = new Label();
            this.SuspendLayout();

            var font = new Font("Lucida Console", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.m_button.Font = font;
            this.m_button.Location = new Point(112, 27);
            this.m_button.Name = "m_button";
            this.m_button.Size = new Size(22, 18);
            this.m_button.TabIndex = 1;
            this.m_button.TabStop = false;
            this.m_button.Text = "…";
            this.m_button.UseVisualStyleBackColor = true;

            this.m_textBox.BorderStyle = BorderStyle.None;
            this.m_textBox.Location = new Point(3, 27);
            this.m_textBox.Name = "m_textBox";
            this.m_textBox.Size = new Size(147, 13);
            this.m_textBox.TabIndex = 0;
            this.m_textBox.Text = "text box";

            this.m_label.AutoEllipsis = true;
            this.m_label.Location = new Point(4, 47);
            this.m_label.Name = "m_label";
            this.m_label.Size = new Size(100, 23);
            this.m_label.TabIndex = 2;
            this.m_label.Text = "label";
            this.m_label.TextAlign = ContentAlignment.MiddleLeft;

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.m_label);
            this.Controls.Add(this.m_button);
            this.Controls.Add(this.m_textBox);
            this.Name = "PropertyControl";
            this.Size = new Size(150, 80);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private EventHandler m_PropertyValueChanged;
        private EventHandler m_PropertyValueEdited;
        private EventHandler m_PropertyChanged;
        private EventHandler m_SelectedObjectChanged;
        /// <summary>
        /// Object whose property is edited; TypeDescriptorContext also exposes it as Instance.
        /// </summary>
        private object m_obj;
        private PropertyDescriptor m_property;
        /// <summary>
        /// Non-null from DropDownControl until CloseDropDown runs.
        /// </summary>
        private Form m_dropForm;
        private bool m_canParse;
        /// <summary>
        /// Either the descriptor's editor or a StandardValuesEditor; null means the button stays
        /// hidden.
        /// </summary>
        private UITypeEditor m_editor;
        private IContainer components;
        private Button m_button;
        private TextBox m_textBox;
        private Label m_label;
        #endregion
        #region Inner-classes

        /// <summary>
        /// Borderless popup without a taskbar entry that wraps the editor's control in a bordered
        /// panel sized to that control.
        /// </summary>
        private class DropForm : Form
        {
            public DropForm(Control control)
            {
                this.SuspendLayout();

                var panel = new Panel
                {
                    BorderStyle = BorderStyle.FixedSingle, 
                    ClientSize = control.Size
                };
                panel.Controls.Add(control);

                this.BackColor = SystemColors.Window;
                ClientSize = panel.Size;
                this.FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.Manual;
                // KeyPreview lets the form see Escape before the hosted control does.
                KeyPreview = true;
                this.Controls.Add(panel);
                this.ResumeLayout(false);
            }

            protected override unsafe void WndProc(ref Message msg)
            {
                base.WndProc(ref msg);
                // For the message whose LParam points at a MINMAXINFO structure, the minimum
                // tracking width is lowered to 1 pixel. This keeps the system's minimum window
                // width from widening the popup beyond the hosted control.
                if (msg.Msg == 0x24)
                {
                    User32.MINMAXINFO* minmaxinfo = (User32.MINMAXINFO*) msg.LParam.ToPointer();
                    minmaxinfo->ptMinTrackSize.X = 1;
                }
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                base.OnKeyDown(e);
                // Plain Escape only hides the form. That is enough to end DropDownControl's loop,
                // after which the editor reads whatever item is selected.
                if ((e.Modifiers == Keys.None) && (e.KeyCode == Keys.Escape))
                {
                    this.Hide();
                }
            }

            /// <summary>
            /// Losing activation closes and disposes the form. Clearing Controls first detaches the
            /// panel, so disposing the form does not dispose the hosted control, which the editor
            /// still reads after the loop ends.
            /// </summary>
            protected override void OnDeactivate(EventArgs e)
            {
                base.OnDeactivate(e);
                this.Controls.Clear();
                this.Close();
                this.Dispose();
            }
        }

        /// <summary>
        /// Drop-down editor built from a converter's standard values.
        /// </summary>
        private class StandardValuesEditor : UITypeEditor
        {
            public StandardValuesEditor(System.Collections.ICollection values, PropertyControl propertyControl)
            {
                this.m_values = values;
                this.m_propertyControl = propertyControl;
            }

            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.DropDown;
            }

            /// <summary>
            /// Fills a list box with the values, preselects the one equal to the current value, and
            /// shows the list through the editor service. The SelectedIndexChanged handler is
            /// attached after preselection, so only a later pick closes the drop-down. The height
            /// fits at most 12 items: 20 values with an ItemHeight of 13 give 156 pixels and a
            /// scrolling list. The width matches the PropertyControl. Any exception is written to
            /// OutDevice, and the value passed in is returned.
            /// </summary>
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                this.m_editorService = provider.GetService(typeof (IWindowsFormsEditorService))
                    as IWindowsFormsEditorService;
                if (this.m_editorService != null)
                {
                    try
                    {
                        var listBox = new ListBox {BorderStyle = BorderStyle.None};
                        foreach (object valueItem in this.m_values)
                        {
                            listBox.Items.Add(valueItem);
                            if (object.Equals(value, valueItem))
                            {
                                listBox.SelectedItem = valueItem;
                            }
                        }
                        int maxItemsToShow = Math.Min(12, this.m_values.Count);
                        int height = maxItemsToShow * listBox.ItemHeight;
                        int width = this.m_propertyControl.Width;
                        listBox.ClientSize = new Size(width, height);
                        listBox.SelectedIndexChanged += new EventHandler(this.listBox_SelectedIndexChanged);
                        this.m_editorService.DropDownControl(listBox);

                        object selectedItem = listBox.SelectedItem;
                        if (selectedItem != null)
                        {
                            value = selectedItem;
                        }
                    }
                    catch (Exception ex)
                    {
                        OutDevice.OutLine(MessageType.Error, ex.Message);
                        OutDevice.OutLine(MessageType.Info, ex.StackTrace);
                    }
                }
                // The service is held only for one edit, so the selection handler can close that
                // edit's drop-down.
                this.m_editorService = null;
                return value;
            }

            private void listBox_SelectedIndexChanged(object sender, EventArgs e)
            {
                this.m_editorService.CloseDropDown();
            }

            #region fields
            private System.Collections.ICollection m_values;
            private PropertyControl m_propertyControl;
            private IWindowsFormsEditorService m_editorService;
            #endregion
        }

        /// <summary>
        /// Context handed to editors. Instance and PropertyDescriptor are read live from the owner,
        /// there is no container, and change notifications are accepted without any action.
        /// </summary>
        private class TypeDescriptorContext : ITypeDescriptorContext, IServiceProvider
        {
            public TypeDescriptorContext(PropertyControl owner)
            {
                this.m_owner = owner;
            }

            public IContainer Container
            {
                get
                {
                    return null;
                }
            }

            public object Instance
            {
                get
                {
                    return this.m_owner.m_obj;
                }
            }

            public PropertyDescriptor PropertyDescriptor
            {
                get
                {
                    return this.m_owner.m_property;
                }
            }

            public bool OnComponentChanging()
            {
                return true;
            }

            public void OnComponentChanged()
            {
            }

            public object GetService(Type serviceType)
            {
                return this.m_owner.GetService(serviceType);
            }

            #region fields
            private PropertyControl m_owner;
            #endregion
        }
        #endregion

    }
}
