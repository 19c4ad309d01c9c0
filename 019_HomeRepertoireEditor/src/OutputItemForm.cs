/*
 * Edits the OutputItem stored in a ListViewItem's Tag, writing each change straight into that
 * object and resetting the list item's Text from its ToString. The constructor fills both combo
 * boxes, keeping an EnumSet in each combo's Tag, then selects the item's current type and value
 * type and loads the name and value text. Value text is checked by ValidateTypeValue, which shows
 * its own message on failure, and is stored when the user presses Enter, leaves the box or changes
 * the value type. The OK button only re-checks the enabled fields before setting DialogResult, so
 * stored edits stay in the object whichever button ends the dialog.
 */
using System;
using System.Windows.Forms;
using Home.Anim.Repertoire;
using Home.Core;

namespace Home.RepertoireEditor
{
  public partial class OutputItemForm : Form
  {
    /// <summary>
    /// List item being edited; every method casts its Tag to OutputItem and uses the result without
    /// a null check, so the Tag must hold an OutputItem before the form is built.
    /// </summary>
    ListViewItem m_outputItem = null;

    /// <summary>
    /// Both Populate calls must come first: InitTypeComboBox selects an entry, which raises
    /// TypeComboBox_SelectedIndexChanged, and that handler already reads ValueTypeComboBox.Tag. The
    /// value type handler is attached only inside InitValueTypeComboBox, so the STRING_SELECTION
    /// that the type handler picks for spawn actions or behaviours does not yet change the stored
    /// ValueType, and InitValueTypeComboBox then reselects the stored one.
    /// </summary>
    public OutputItemForm(ListViewItem item)
    {
      m_outputItem = item;
      InitializeComponent();

      PopulateTypeComboBox();
      PopulateValueTypeComboBox();
      InitTypeComboBox();
      InitNameTextBox();
      InitValueTypeComboBox();
      InitValueTextBox();
    }

    /// <summary>
    /// Moving from no selection to the stored type raises SelectedIndexChanged, so this call also
    /// lays out the labels and boxes for that type and writes the same type back to the item.
    /// </summary>
    private void InitTypeComboBox()
    {
      EnumSet<OutputItem.OutputItemType> itemSet = TypeComboBox.Tag as EnumSet<OutputItem.OutputItemType>;
      OutputItem outputItem = m_outputItem.Tag as OutputItem;
      TypeComboBox.SelectedItem = itemSet.GetItem(outputItem.ItemType);
    }

    /// <summary>
    /// Each EnumSet entry pairs an enum value with its display text; the set goes into the Tag so
    /// other methods can map a value back to its combo entry with GetItem. Set Next Behaviour is
    /// offered only under the Anim profile.
    /// </summary>
    private void PopulateTypeComboBox()
    {
      EnumSet<OutputItem.OutputItemType> itemSet = new EnumSet<OutputItem.OutputItemType>();
      itemSet.AddItem(OutputItem.OutputItemType.SET_REGISTER, "Set Register Value");
      itemSet.AddItem(OutputItem.OutputItemType.CLEAR_REGISTER, "Clear Register");
      itemSet.AddItem(OutputItem.OutputItemType.TRIGGER_EVENT, "Trigger Event");
      itemSet.AddItem(OutputItem.OutputItemType.SPAWN_ACTION, "Spawn Action");

      if (Config.Instance.Profile == Config.ProfileType.Anim)
      {
        itemSet.AddItem(OutputItem.OutputItemType.SET_NEXT_BEHAVIOUR, "Set Next Behaviour");
      }

      TypeComboBox.Tag = itemSet;
      TypeComboBox.Items.Clear();
      foreach (EnumItem<OutputItem.OutputItemType> item in itemSet.Items)
        TypeComboBox.Items.Add(item);
    }

    /// <summary>
    /// Writes the chosen type to the item first, then relabels, shows or hides and enables or
    /// disables the fields for that type. The Enabled flags set here decide what OKButton_Click
    /// validates: a disabled name or value box is skipped.
    /// </summary>
    private void TypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      OutputItem outputItem = m_outputItem.Tag as OutputItem;
      outputItem.ItemType = (TypeComboBox.SelectedItem as EnumItem<OutputItem.OutputItemType>).EnumValue;
      m_outputItem.Text = outputItem.ToString();

      OutputItem.OutputItemType itemType = (TypeComboBox.SelectedItem as EnumItem<OutputItem.OutputItemType>).EnumValue;

      EnumSet<OutputItem.DataType> types = ValueTypeComboBox.Tag as EnumSet<OutputItem.DataType>;

      switch (itemType)
      {
        case OutputItem.OutputItemType.SET_REGISTER:
          NameLabel.Enabled = true;
          NameLabel.Text = "Register Name";
          NameTextBox.Enabled = true;
          NameTextBox.Visible = true;
          toolTip1.SetToolTip(NameLabel, "Enter the name of the animation register to be set");

          ValueTypeLabel.Text = "Value Type";
          toolTip1.SetToolTip(ValueTypeLabel, "Select the appropriate type for the chosen register");
          ValueTypeLabel.Enabled = true;
          ValueTypeLabel.Visible = true;
          ValueTypeComboBox.Enabled = true;
          ValueTypeComboBox.Visible = true;
          ValueLabel.Text = "Value";
          toolTip1.SetToolTip(ValueLabel, "Enter the register value");
          ValueLabel.Enabled = true;
          ValueTextBox.Enabled = true;
          ValueTextBox.Visible = true;
          break;

        case OutputItem.OutputItemType.CLEAR_REGISTER:
          NameLabel.Enabled = true;
          NameLabel.Text = "Register Name";
          NameTextBox.Enabled = true;
          NameTextBox.Visible = true;
          toolTip1.SetToolTip(NameLabel, "Enter the name of the animation register to be cleared");

          ValueTypeLabel.Text = "";
          ValueTypeLabel.Enabled = false;
          ValueTypeLabel.Visible = false;
          ValueTypeComboBox.Enabled = false;
          ValueTypeComboBox.Visible = false;
          ValueLabel.Text = "";
          ValueLabel.Enabled = false;
          ValueTextBox.Enabled = false;
          ValueTextBox.Visible = false;
          
          break;

        case OutputItem.OutputItemType.TRIGGER_EVENT:
          NameLabel.Enabled = true;
          NameLabel.Text = "Event Name";
          toolTip1.SetToolTip(NameLabel, "Enter the name of the animation event to be triggered");
          NameTextBox.Enabled = true;
          NameTextBox.Visible = true;

          ValueTypeLabel.Text = "Parameter Type";
          toolTip1.SetToolTip(ValueTypeLabel, "Select the appropriate parameter type for the chosen event");
          ValueTypeLabel.Enabled = true;
          ValueTypeLabel.Visible = true;
          ValueTypeComboBox.Enabled = true;
          ValueTypeComboBox.Visible = true;
          ValueLabel.Text = "Parameter Value";
          toolTip1.SetToolTip(ValueLabel, "Enter the value of the parameter to be passed to the event");
          ValueLabel.Enabled = true;
          ValueTextBox.Enabled = true;
          ValueTextBox.Visible = true;
          break;

        // Spawn actions take no name and use a comma-separated string selection; once the value
        // type handler is attached, this selection stores STRING_SELECTION and reparses the
        // current text if it validates.
        case OutputItem.OutputItemType.SPAWN_ACTION:
          NameLabel.Text = "";
          NameLabel.Enabled = false;
          NameTextBox.Enabled = false;
          NameTextBox.Visible = false;

          ValueTypeLabel.Text = "";
          ValueTypeLabel.Enabled = false;
          ValueTypeLabel.Visible = false;
          ValueTypeComboBox.SelectedItem = types.GetItem(OutputItem.DataType.STRING_SELECTION);
          ValueTypeComboBox.Enabled = false;
          ValueTypeComboBox.Visible = false;

          ValueLabel.Text = "Actions (comma-separated)";
          ValueLabel.Enabled = true;
          ValueTextBox.Enabled = true;
          ValueTextBox.Visible = true;
          toolTip1.SetToolTip(ValueLabel, "Enter the action(s) to be spawned (an action is chosen at random if several are specified)");
          break;

        // Behaviour names get the same forced string selection as spawn actions, so several names
        // are entered comma-separated.
        case OutputItem.OutputItemType.SET_NEXT_BEHAVIOUR:
          NameLabel.Text = "";
          NameLabel.Enabled = false;
          NameTextBox.Enabled = false;
          NameTextBox.Visible = false;

          ValueTypeLabel.Text = "";
          ValueTypeLabel.Enabled = false;
          ValueTypeLabel.Visible = false;
          ValueTypeComboBox.SelectedItem = types.GetItem(OutputItem.DataType.STRING_SELECTION);
          ValueTypeComboBox.Enabled = false;

          ValueTypeComboBox.Enabled = false;

          ValueLabel.Text = "Behaviour Name(s)";
          ValueLabel.Enabled = true;
          toolTip1.SetToolTip(ValueLabel, "Enter the behaviour to be set next");
          ValueTextBox.Enabled = true;
          ValueTextBox.Visible = true;
          break;
      }
    }
    
    private void InitNameTextBox()
    {
      OutputItem outputItem = m_outputItem.Tag as OutputItem;
      NameTextBox.Text = outputItem.Name;
    }

    /// <summary>
    /// Enter stores the name without any check; marking the key handled keeps the control from
    /// processing the carriage return.
    /// </summary>
    private void NameTextBox_KeyPress(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == '\r')
      {
        OutputItem outputItem = m_outputItem.Tag as OutputItem;
        outputItem.Name = NameTextBox.Text;
        m_outputItem.Text = outputItem.ToString();
        e.Handled = true;
      }
    }

    /// <summary>
    /// The stored type is selected before the handler is attached, so this initial selection
    /// neither writes back to the item nor reparses its values.
    /// </summary>
    private void InitValueTypeComboBox()
    {
      EnumSet<OutputItem.DataType> types = ValueTypeComboBox.Tag as EnumSet<OutputItem.DataType>;
      OutputItem outputItem = m_outputItem.Tag as OutputItem;
      ValueTypeComboBox.SelectedItem = types.GetItem(outputItem.ValueType);
      ValueTypeComboBox.SelectedIndexChanged += new EventHandler(ValueTypeComboBox_SelectedIndexChanged);
    }

    /// <summary>
    /// Offers nine value types; the set is kept in the Tag for GetItem lookups by the handlers.
    /// </summary>
    private void PopulateValueTypeComboBox()
    {
      EnumSet<OutputItem.DataType> types = new EnumSet<OutputItem.DataType>();
      types.AddItem(OutputItem.DataType.STRING, "String");
      types.AddItem(OutputItem.DataType.INTEGER, "Integer");
      types.AddItem(OutputItem.DataType.NUMBER, "Floating point");
      types.AddItem(OutputItem.DataType.BOOLEAN, "Boolean");
      types.AddItem(OutputItem.DataType.STRING_SELECTION, "String Selection");
      types.AddItem(OutputItem.DataType.INTEGER_SELECTION, "Integer Selection");
      types.AddItem(OutputItem.DataType.NUMBER_SELECTION, "Floating point Selection");
      types.AddItem(OutputItem.DataType.INTEGER_RANGE, "Integer Range");
      types.AddItem(OutputItem.DataType.NUMBER_RANGE, "Floating point Range");
      
      ValueTypeComboBox.Tag = types;
      ValueTypeComboBox.Items.Clear();
      foreach (EnumItem<OutputItem.DataType> item in types.Items)
        ValueTypeComboBox.Items.Add(item);
    }

    /// <summary>
    /// Rebuilds the text from the stored values, the reverse of ParseValueTextBox: range values 0
    /// and 2 become 0:2 and selection values a and b become a,b, without parentheses. A single
    /// stored value is shown alone, with no delimiter.
    /// </summary>
    private void InitValueTextBox()
    {
      OutputItem outputItem = m_outputItem.Tag as OutputItem;
      string text = "";
      string delimiter = ",";
      if (outputItem.ValueType == OutputItem.DataType.INTEGER_RANGE || outputItem.ValueType == OutputItem.DataType.NUMBER_RANGE)
        delimiter = ":";
      text = string.Join(delimiter, outputItem.Values.ToArray());
      ValueTextBox.Text = text;
    }

    /// <summary>
    /// The new type is stored even when the current text does not fit it; then ValidateTypeValue
    /// shows its message and Values keep their earlier contents until valid text is committed.
    /// </summary>
    private void ValueTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      OutputItem outputItem = m_outputItem.Tag as OutputItem;
      outputItem.ValueType = (ValueTypeComboBox.SelectedItem as EnumItem<OutputItem.DataType>).EnumValue;
      if (ValidateTypeValue(outputItem.ValueType, ValueTextBox.Text))
      {
        ParseValueTextBox();
        m_outputItem.Text = outputItem.ToString();
      }
    }

    /// <summary>
    /// Expects text that has already passed ValidateTypeValue for the current ValueType. The
    /// optional surrounding parentheses are dropped, as validation allows; elements are otherwise
    /// stored as typed, without trimming: "(a, b)" gives "a" and " b".
    /// </summary>
    private void ParseValueTextBox()
    {
      OutputItem outputItem = m_outputItem.Tag as OutputItem;
      switch (outputItem.ValueType)
      {
        case OutputItem.DataType.INTEGER_RANGE:
        case OutputItem.DataType.NUMBER_RANGE:
          // Trim strips any run of parentheses at either end, so (0:2) and ((0:2)) both give 0 and
          // 2; parentheses inside the text are kept.
          string[] parts = ValueTextBox.Text.Trim(new char[] { '(', ')' }).Split(':');
          if (parts.Length != 2)
          {
            MessageBox.Show("Please enter a valid range, eg 0:2", "Invalid Range", MessageBoxButtons.OK);
            return;
          }
          outputItem.Values.Clear();
          outputItem.Values.Add(parts[0]);
          outputItem.Values.Add(parts[1]);
          break;

        case OutputItem.DataType.STRING_SELECTION:
        case OutputItem.DataType.INTEGER_SELECTION:
        case OutputItem.DataType.NUMBER_SELECTION:
          string[] values = ValueTextBox.Text.Trim(new char[] { '(', ')' }).Split(',');
          outputItem.Values.Clear();
          foreach (string value in values)
          {
            outputItem.Values.Add(value);
          }
          break;

        // STRING, INTEGER, NUMBER and BOOLEAN keep the whole text as one value, so commas stay
        // inside a string value.
        default:
          outputItem.Values.Clear();
          outputItem.Values.Add(ValueTextBox.Text);
          break;
      }
    }

    /// <summary>
    /// Validates against the combo's current selection rather than the stored ValueType; the two
    /// match once the value type handler is attached. The key is marked handled whether or not the
    /// text is valid, so Enter never reaches the text box.
    /// </summary>
    private void ValueTextBox_KeyPress(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == '\r')
      {
        OutputItem outputItem = m_outputItem.Tag as OutputItem;
        OutputItem.DataType type = (ValueTypeComboBox.SelectedItem as EnumItem<OutputItem.DataType>).EnumValue;

        if (ValidateTypeValue(type, ValueTextBox.Text))
        {
          ParseValueTextBox();
          m_outputItem.Text = outputItem.ToString();
          e.Handled = true;
        }
        else
          e.Handled = true;
      }
    }

    /// <summary>
    /// Returns whether text value is consistent with the given type
    /// </summary>
    /// <param name="type"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    private bool ValidateTypeValue(OutputItem.DataType type, string val)
    {
      // Every failing branch shows its own message before returning false, so callers only need to
      // stop. Empty text passes for STRING alone and is rejected for every other type, ranges and
      // selections included.
      if (string.IsNullOrEmpty(val))
      {
        if (type == OutputItem.DataType.STRING)
        {
          return true;
        }
        else
        {
          MessageBox.Show("All non-string parameters must be given a value.");
          return false;
        }
      }
      switch (type)
      {
        case OutputItem.DataType.INTEGER_RANGE:
          {
            // For (0:2) the trim and split give 0 and 2, which passes; 0:2:4 gives three parts and
            // fails, as does 5 with only one part.
            string[] parts = val.Trim(new char[] { '(', ')' }).Split(':');

            if (parts.Length != 2)
            {
              MessageBox.Show("Range values need to be of the form (start:finish)");
              return false;
            }
            foreach (string part in parts)
            {
              int i;
              if (!int.TryParse(part, out i))
              {
                MessageBox.Show("At least one value in the range isn't an integer");
                return false;
              }
              else if (part.Contains(","))
              {
                MessageBox.Show("Please do not use commas when entering integer values.");
                return false;
              }
            }
          }
          break;

        case OutputItem.DataType.NUMBER_RANGE:
          {
            string[] parts = val.Trim(new char[] { '(', ')' }).Split(':');

            if (parts.Length != 2)
            {
              MessageBox.Show("Range values need to be of the form (start:finish)");
              return false;
            }
            foreach (string part in parts)
            {
              float f;
              // float.TryParse accepts group separators by default, so text such as 1,000 can
              // parse as a number; the comma check that follows rejects it.
              if (!float.TryParse(part, out f))
              {
                MessageBox.Show("At least one value in the range isn't a float.");
                return false;
              }
              else if (part.Contains(","))
              {
                MessageBox.Show("Please do not use commas when entering float values.");
                return false;
              }
            }
          }
          break;

        case OutputItem.DataType.STRING_SELECTION:
          // Parts are not trimmed, so a,,b fails on its empty middle part while a, b passes with
          // the leading space kept in the second value.
          string[] parts1 = val.Trim(new char[] { '(', ')' }).Split(',');
          if (parts1.Length == 0)
          {
            MessageBox.Show("Selection values need to be of the form (val_1,val_2,...,val_n)");
            return false;
          }
          foreach (string part in parts1)
          {
            if (string.IsNullOrEmpty(part))
            {
              MessageBox.Show("At least one value in the selection is an empty string");
              return false;
            }
          }
          break;

        case OutputItem.DataType.INTEGER_SELECTION:
          string[] parts2 = val.Trim(new char[] { '(', ')' }).Split(',');
          if (parts2.Length == 0)
          {
            MessageBox.Show("Selection values need to be of the form (val_1,val_2,...,val_n)");
            return false;
          }
          foreach (string part in parts2)
          {
            int i;
            // int.TryParse allows leading and trailing white space by default, so 1, 2 passes here
            // and is later stored as 1 and a space followed by 2.
            if (!int.TryParse(part, out i))
            {
              MessageBox.Show("At least one value in the selection isn't an integer");
              return false;
            }
          }
          break;

        case OutputItem.DataType.NUMBER_SELECTION:
          string[] parts3 = val.Trim(new char[] { '(', ')' }).Split(',');
          if (parts3.Length == 0)
          {
            MessageBox.Show("Selection values need to be of the form (val_1,val_2,...,val_n)");
            return false;
          }
          foreach (string part in parts3)
          {
            float f;
            if (!float.TryParse(part, out f))
            {
              MessageBox.Show("At least one value in the selection isn't a float");
              return false;
            }
          }
          break;

        case OutputItem.DataType.INTEGER:
          {
            int i;
            if (!int.TryParse(val, out i))
            {
              MessageBox.Show("Input text is not a valid integer");
              return false;
            }
            else if (val.Contains(","))
            {
              MessageBox.Show("Please do not use commas when entering integer values.");
              return false;
            }
          }
          break;

        case OutputItem.DataType.NUMBER:
          {
            float f;
            // Same comma rule as for range parts: parsing alone can accept a group separator.
            if (!float.TryParse(val, out f))
            {
              MessageBox.Show("Input text is not a valid floating point number.");
              return false;
            }
            else if (val.Contains(","))
            {
              MessageBox.Show("Please do not use commas when entering float values.");
              return false;
            }
          }
          break;
        // bool.TryParse accepts true or false in any letter case; text such as 1 or yes is
        // rejected.
        case OutputItem.DataType.BOOLEAN:
          bool b;
          if (!bool.TryParse(val, out b))
          {
            MessageBox.Show("Input text is not a valid boolean");
            return false;
          }
          break;
      }
      // Non-empty STRING text matches no case and passes.
      return true;
    }
    
    /// <summary>
    /// Clicking the button takes focus from a text box, so its Leave handler has normally stored
    /// the text before this runs; this method only re-checks the enabled fields against the stored
    /// types and sets DialogResult, which ends the dialog when it was shown with ShowDialog.
    /// </summary>
    private void OKButton_Click(object sender, EventArgs e)
    {
      OutputItem outputItem = m_outputItem.Tag as OutputItem;
      if (NameTextBox.Enabled)
      {
        if (string.IsNullOrEmpty(NameTextBox.Text))
        {
          MessageBox.Show("Please enter a name");
          return;
        }
        if (!ValidateTypeValue(OutputItem.DataType.STRING, NameTextBox.Text))
          return;
      }
      if (ValueTextBox.Enabled)
      {
        // Checks the stored ValueType first, then the rule tied to the item type.
        if (!ValidateTypeValue(outputItem.ValueType, ValueTextBox.Text))
          return;
        if (!ValidateItemTypeValue(outputItem.ItemType, ValueTextBox.Text))
          return;
      }
      this.DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Only reports Cancel; values already stored in the OutputItem are not restored here.
    /// </summary>
    private void CancelButton_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
    }

    /// <summary>
    /// Stores the name with no check, so an empty name can be kept; OK rejects it only while the
    /// name box is enabled.
    /// </summary>
    private void NameTextBox_Leave(object sender, EventArgs e)
    {
      OutputItem outputItem = m_outputItem.Tag as OutputItem;
      outputItem.Name = NameTextBox.Text;
      m_outputItem.Text = outputItem.ToString();
    }

    /// <summary>
    /// Repeats the parsing of ParseValueTextBox, validating with the combo's type while the parse
    /// switches on the stored ValueType. Text that fails validation is not stored, and focus still
    /// moves on.
    /// </summary>
    private void ValueTextBox_Leave(object sender, EventArgs e)
    {
      OutputItem outputItem = m_outputItem.Tag as OutputItem;
      OutputItem.DataType type = (ValueTypeComboBox.SelectedItem as EnumItem<OutputItem.DataType>).EnumValue;
      if (!ValidateTypeValue(type, ValueTextBox.Text))
        return;

      switch (outputItem.ValueType)
      {
        case OutputItem.DataType.INTEGER_RANGE:
        case OutputItem.DataType.NUMBER_RANGE:
          string[] parts = ValueTextBox.Text.Trim(new char[] { '(', ')' }).Split(':');
          if (parts.Length != 2)
          {
            MessageBox.Show("Please enter a valid range, eg 0:2", "Invalid Range", MessageBoxButtons.OK);
            return;
          }
          outputItem.Values.Clear();
          outputItem.Values.Add(parts[0]);
          outputItem.Values.Add(parts[1]);
          break;

        case OutputItem.DataType.STRING_SELECTION:
        case OutputItem.DataType.INTEGER_SELECTION:
        case OutputItem.DataType.NUMBER_SELECTION:
          string[] values = ValueTextBox.Text.Trim(new char[] { '(', ')' }).Split(',');
          outputItem.Values.Clear();
          foreach (string value in values)
          {
            outputItem.Values.Add(value);
          }
          break;

        default:
          outputItem.Values.Clear();
          outputItem.Values.Add(ValueTextBox.Text);
          break;
      }

      m_outputItem.Text = outputItem.ToString();
    }

    /// <summary>
    /// Adds per-item-type rules after the value type check; only SPAWN_ACTION has one, which
    /// matters when the stored value type is STRING, the one type ValidateTypeValue lets through
    /// empty.
    /// </summary>
    private bool ValidateItemTypeValue(OutputItem.OutputItemType type, string value)
    {
      switch (type)
      {
        case OutputItem.OutputItemType.SPAWN_ACTION:
          if (string.IsNullOrEmpty(value))
          {
            MessageBox.Show("You need to specify at least one action");
            return false;
          }
          break;

        default:
          return true;
      }
      return true;
    }

  }
}
