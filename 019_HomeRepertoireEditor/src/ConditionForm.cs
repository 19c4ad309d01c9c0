/*
 * Edits one Condition, which is held in a tree node's Tag, through a small dialog. Each accepted
 * change is written straight into that object, and the node's label is refreshed as it goes. The
 * constructor fills the four combo boxes with enum-backed item sets kept in each box's Tag, then
 * selects the condition's current values, and only then wires the change handlers, so the initial
 * selections do not write back. Choosing a condition type shows or hides the source and target
 * fields and may force their value types. Typed text is checked by ValidateTypeValue on Enter, on
 * leaving a box, on a type change and on OK, and target text is then split into the condition's
 * value list by ParseTarget.
 */
using System;
using System.Windows.Forms;
using Home.Anim.Repertoire;

namespace Home.RepertoireEditor {
    public partial class ConditionForm : Form {
        /// <summary>
        /// Node being edited. Every handler casts its Tag to Condition, and its Text is rewritten
        /// after each accepted change, so the tree shows edits before the dialog closes.
        /// </summary>
        private TreeNode m_conditionNode;
        /// <summary>
        /// True when this condition is combined with a previous one. It enables the AND/OR controls
        /// and makes UpdateNodeText put "AND " or "OR " in front of the node text.
        /// </summary>
        private bool m_prefix;

        public ConditionForm( TreeNode conditionNode, bool prefix ) {
            m_conditionNode = conditionNode;
            m_prefix = prefix;

            InitializeComponent();

            // The Populate calls must all run before any Init call. Each Init reads the EnumSet
            // from a combo box's Tag, and InitConditionTypeComboBox already needs the source and
            // target sets through changeConditionTypeComboBox.
            PopulateConditionTypeComboBox();
            PopulateComparisonTypeComboBox();
            PopulateSourceTypeComboBox();
            PopulateTargetTypeComboBox();

            // Condition type goes first because changeConditionTypeComboBox sets Enabled and
            // Visible on the source and target controls. The later Init methods AND their group
            // check into those Enabled values rather than overwriting them. It also clears the
            // source text, which InitSourceTextBox then refills from the condition.
            InitConditionTypeComboBox();
            InitComparisonTypeComboBox();
            InitSourceTypeComboBox();
            InitSourceTextBox();
            InitTargetTypeComboBox();
            InitTargetTextBox();
            // The radio buttons' CheckedChanged handlers are wired in the designer, so setting
            // Checked here runs them. They write back the same Link value that was read.
            InitLinkButtons();

            // Gives the node its final label with the AND/OR prefix. InitSourceTypeComboBox and
            // InitTargetTypeComboBox left it as the bare condition text.
            UpdateNodeText();
        }
        private void InitConditionTypeComboBox() {
            Condition condition = m_conditionNode.Tag as Condition;

            EnumSet<Condition.ConditionType> set = conditionTypeComboBox.Tag as EnumSet<Condition.ConditionType>;
            // The selection is made before the handler below is attached, so it does not write
            // back into the condition. Group conditions get the box disabled.
            conditionTypeComboBox.SelectedItem = set.GetItem( condition.Type );
            conditionTypeComboBox.Enabled = !condition.IsGroup;
            conditionTypeComboBox.SelectedIndexChanged += new EventHandler( conditionTypeComboBox_SelectedIndexChanged );
            // Applies the field layout for the stored type once. Later changes arrive through
            // conditionTypeComboBox_SelectedIndexChanged.
            changeConditionTypeComboBox( condition.Type );
        }

        private void PopulateConditionTypeComboBox() {
            EnumSet<Condition.ConditionType> set = new EnumSet<Condition.ConditionType>();
            set.AddItem( Condition.ConditionType.COMPARE_BEHAVIOUR_AGE, "Compare Behaviour Age" );
            set.AddItem( Condition.ConditionType.COMPARE_CURRENT_BEHAVIOUR, "Compare Current Behaviour" );
            set.AddItem( Condition.ConditionType.COMPARE_NETWORK_AGE, "Compare Network Age" );
            set.AddItem( Condition.ConditionType.COMPARE_PREVIOUS_BEHAVIOUR, "Compare Previous Behaviour" );
            set.AddItem( Condition.ConditionType.COMPARE_PREVIOUS_STATE, "Compare Previous State" );
            set.AddItem( Condition.ConditionType.COMPARE_REGISTER, "Compare Register" );
            set.AddItem( Condition.ConditionType.COMPARE_STATE_AGE, "Compare State Age" );
            set.AddItem( Condition.ConditionType.COMPARE_VALUE, "Compare Value" );
            // The set is kept in Tag so other methods can map an enum value to its item with
            // GetItem. The handlers cast SelectedItem back to EnumItem to read EnumValue.
            conditionTypeComboBox.Tag = set;
            // Drops the plain strings the designer put in the box, leaving only EnumItem objects,
            // which every cast in this form expects.
            conditionTypeComboBox.Items.Clear();
            foreach ( EnumItem<Condition.ConditionType> item in set.Items ) {
                conditionTypeComboBox.Items.Add( item );
            }
        }

        private void InitComparisonTypeComboBox() {
            Condition condition = m_conditionNode.Tag as Condition;

            EnumSet<Condition.ComparisonType> set = ComparisonTypeComboBox.Tag as EnumSet<Condition.ComparisonType>;
            // As with the condition type, the handler is attached only after this selection, so
            // construction does not change Comparison.
            ComparisonTypeComboBox.SelectedItem = set.GetItem( condition.Comparison );
            ComparisonTypeComboBox.Enabled = !condition.IsGroup;
            ComparisonTypeComboBox.SelectedIndexChanged += new EventHandler( ComparisonTypeComboBox_SelectedIndexChanged );
        }

        private void PopulateComparisonTypeComboBox() {
            EnumSet<Condition.ComparisonType> set = new EnumSet<Condition.ComparisonType>();
            set.AddItem( Condition.ComparisonType.EQUAL, "Equal" );
            set.AddItem( Condition.ComparisonType.GREATER_THAN, "Greater than" );
            set.AddItem( Condition.ComparisonType.GREATER_THAN_OR_EQUAL_TO, "Greater than or Equal to" );
            set.AddItem( Condition.ComparisonType.LESS_THAN, "Less than" );
            set.AddItem( Condition.ComparisonType.LESS_THAN_OR_EQUAL_TO, "Less than or Equal to" );
            set.AddItem( Condition.ComparisonType.NOT_EQUAL, "Not Equal" );
            ComparisonTypeComboBox.Tag = set;
            ComparisonTypeComboBox.Items.Clear();
            foreach ( EnumItem<Condition.ComparisonType> item in set.Items ) {
                ComparisonTypeComboBox.Items.Add( item );
            }
        }

        /// <summary>
        /// Stores the new type and re-lays out the fields. Source and target values are not
        /// revalidated here, apart from what forced type selections trigger.
        /// </summary>
        private void conditionTypeComboBox_SelectedIndexChanged( object sender, EventArgs e ) {
            Condition condition = m_conditionNode.Tag as Condition;
            condition.Type = ( conditionTypeComboBox.SelectedItem as EnumItem<Condition.ConditionType> ).EnumValue;
            changeConditionTypeComboBox( condition.Type );
        }

        /// <summary>
        /// Height is the top panel (SplitterDistance), plus the flow panel's current height, plus
        /// one OK button height, plus the splitter bar. With the designer sizes 116, 207 and 23 and
        /// a 4-pixel splitter, this gives 350. It is called after the visibility changes in
        /// changeConditionTypeComboBox.
        /// </summary>
        private void ResizeForm() {
           
            int ttl_height = splitContainer1.SplitterDistance + flowLayoutPanel1.Height;
            ttl_height += OkButton.Height + splitContainer1.SplitterRectangle.Height;
            Height = ttl_height;

        }

        /// <summary>
        /// Maps each condition type to the fields shown and their labels. COMPARE_VALUE shows every
        /// field. COMPARE_REGISTER hides only the source type. The other six hide the source box
        /// and the target type, and fix the target type. The target text box stays visible for
        /// every type.
        /// </summary>
        private void changeConditionTypeComboBox( Condition.ConditionType cType ) {
            EnumSet<Condition.ValueType> sourceTypeSet = sourceTypeComboBox.Tag as EnumSet<Condition.ValueType>;
            EnumSet<Condition.ValueType> targetTypeSet = targetTypeComboBox.Tag as EnumSet<Condition.ValueType>;
            
            switch ( cType ) {
                case Condition.ConditionType.COMPARE_VALUE:
                    sourceLabel.Text = "Value";
                    sourceTypeComboBox.Enabled = true;
                    sourceTypeComboBox.Visible = true;
                    // Clears only the box. condition.SourceValue keeps its old value until new
                    // text is committed by Enter, Leave or a source type change.
                    sourceTextBox.Text = "";
                    targetLabel.Text = "Target";
                    sourceTextBox.Enabled = true;
                    sourceTextBox.Visible = true;
                    targetTypeComboBox.Enabled = true;
                    targetTypeComboBox.Visible = true;
                    ResizeForm();
                    break;
                case Condition.ConditionType.COMPARE_REGISTER:
                    sourceLabel.Text = "Register Name";
                    sourceTypeComboBox.Enabled = false;
                    sourceTypeComboBox.Visible = false;
                    // Fixes the source type to STRING for a register name. After construction the
                    // source handler is attached, so if the index changes, this also writes
                    // SourceType into the condition and validates the current source text.
                    sourceTypeComboBox.SelectedItem = sourceTypeSet.GetItem( Condition.ValueType.STRING );
                    sourceTextBox.Enabled = true;
                    sourceTextBox.Visible = true;
                    targetLabel.Text = "Target";
                    targetTypeComboBox.Enabled = true;
                    targetTypeComboBox.Visible = true;
                    ResizeForm();
                    break;
                case Condition.ConditionType.COMPARE_PREVIOUS_STATE:
                    sourceLabel.Text = "";
                    sourceTypeComboBox.Enabled = false;
                    sourceTypeComboBox.Visible = false;
                    // The source box is hidden, and OkButton_Click_1 validates only visible boxes.
                    // Whatever SourceValue the condition held stays in it.
                    sourceTextBox.Text = "";
                    sourceTextBox.Enabled = false;
                    sourceTextBox.Visible = false;
                    targetLabel.Text = "State Name";
                    targetTypeComboBox.Enabled = false;
                    targetTypeComboBox.Visible = false;
                    // After construction this fires targetTypeComboBox_SelectedIndexChanged when
                    // the index changes. That stores TargetType and re-parses the target text if
                    // it fits STRING.
                    targetTypeComboBox.SelectedItem = targetTypeSet.GetItem( Condition.ValueType.STRING );
                    ResizeForm();
                    break;
                case Condition.ConditionType.COMPARE_PREVIOUS_BEHAVIOUR:
                    sourceLabel.Text = "";
                    sourceTypeComboBox.Enabled = false;
                    sourceTypeComboBox.Visible = false;
                    sourceTextBox.Text = "";
                    sourceTextBox.Enabled = false;
                    sourceTextBox.Visible = false;
                    targetLabel.Text = "Behaviour Name";
                    targetTypeComboBox.Enabled = false;
                    targetTypeComboBox.Visible = false;
                    targetTypeComboBox.SelectedItem = targetTypeSet.GetItem( Condition.ValueType.STRING );
                    ResizeForm();
                    break;
                case Condition.ConditionType.COMPARE_CURRENT_BEHAVIOUR:
                    sourceLabel.Text = "";
                    sourceTypeComboBox.Enabled = false;
                    sourceTypeComboBox.Visible = false;
                    sourceTextBox.Text = "";
                    sourceTextBox.Enabled = false;
                    sourceTextBox.Visible = false;
                    targetLabel.Text = "Behaviour Name";
                    targetTypeComboBox.Enabled = false;
                    targetTypeComboBox.Visible = false;
                    targetTypeComboBox.SelectedItem = targetTypeSet.GetItem( Condition.ValueType.STRING );
                    ResizeForm();
                    break;
                case Condition.ConditionType.COMPARE_STATE_AGE:
                    sourceLabel.Text = "";
                    sourceTypeComboBox.Enabled = false;
                    sourceTypeComboBox.Visible = false;
                    sourceTextBox.Text = "";
                    sourceTextBox.Enabled = false;
                    sourceTextBox.Visible = false;
                    targetLabel.Text = "State Age";
                    targetTypeComboBox.Enabled = false;
                    targetTypeComboBox.Visible = false;
                    // The age types fix the target to NUMBER, so the target text must then parse
                    // as a float.
                    targetTypeComboBox.SelectedItem = targetTypeSet.GetItem( Condition.ValueType.NUMBER );
                    ResizeForm();
                    break;
                case Condition.ConditionType.COMPARE_BEHAVIOUR_AGE:
                    sourceLabel.Text = "";
                    sourceTypeComboBox.Enabled = false;
                    sourceTypeComboBox.Visible = false;
                    sourceTextBox.Text = "";
                    sourceTextBox.Enabled = false;
                    sourceTextBox.Visible = false;
                    targetLabel.Text = "Behaviour Age";
                    targetTypeComboBox.Enabled = false;
                    targetTypeComboBox.Visible = false;
                    targetTypeComboBox.SelectedItem = targetTypeSet.GetItem( Condition.ValueType.NUMBER );
                    ResizeForm();
                    break;
                case Condition.ConditionType.COMPARE_NETWORK_AGE:
                    sourceLabel.Text = "";
                    sourceTypeComboBox.Enabled = false;
                    sourceTypeComboBox.Visible = false;
                    sourceTextBox.Text = "";
                    sourceTextBox.Enabled = false;
                    sourceTextBox.Visible = false;
                    targetLabel.Text = "Network Age";
                    targetTypeComboBox.Enabled = false;
                    targetTypeComboBox.Visible = false;
                    targetTypeComboBox.SelectedItem = targetTypeSet.GetItem( Condition.ValueType.NUMBER );
                    ResizeForm();
                    break;
            }   
            // Refreshes the label, since the forced type selections above may have changed the
            // condition.
            UpdateNodeText();
        }

        private void InitSourceTypeComboBox() {
            Condition condition = m_conditionNode.Tag as Condition;

            EnumSet<Condition.ValueType> set = sourceTypeComboBox.Tag as EnumSet<Condition.ValueType>;
            sourceTypeComboBox.SelectedItem = set.GetItem( condition.SourceType );
            // Writes unprefixed text; the constructor's final UpdateNodeText replaces it.
            m_conditionNode.Text = condition.ToString();
            // ANDs with the Enabled value set by changeConditionTypeComboBox. A box disabled for
            // the condition type therefore stays disabled, and group conditions disable it too.
            sourceTypeComboBox.Enabled = sourceTypeComboBox.Enabled && !condition.IsGroup;
            sourceTypeComboBox.SelectedIndexChanged += new EventHandler( sourceTypeComboBox_SelectedIndexChanged );
        }

        private void PopulateSourceTypeComboBox() {
            EnumSet<Condition.ValueType> set = new EnumSet<Condition.ValueType>();
            set.AddItem( Condition.ValueType.INTEGER, "Integer" );
            set.AddItem( Condition.ValueType.NUMBER, "Floating point" );
            set.AddItem( Condition.ValueType.BOOLEAN, "Boolean" );
            set.AddItem( Condition.ValueType.STRING, "String" );
            sourceTypeComboBox.Tag = set;
            sourceTypeComboBox.Items.Clear();
            foreach ( EnumItem<Condition.ValueType> item in set.Items ) {
                sourceTypeComboBox.Items.Add( item );
            }
        }

        private void InitSourceTextBox() {
            Condition condition = m_conditionNode.Tag as Condition;
            // Overrides any empty text changeConditionTypeComboBox may have written during
            // construction.
            sourceTextBox.Text = condition.SourceValue;
            sourceTextBox.Enabled = sourceTextBox.Enabled && !condition.IsGroup;
        }

        /// <summary>
        /// Enter commits the source text. Setting Handled keeps the carriage return out of the text
        /// box. If the text does not fit the selected type, a message is shown, the condition is
        /// left unchanged, and the box keeps the typed text.
        /// </summary>
        private void sourceTextBox_KeyPress( object sender, KeyPressEventArgs e ) {
            if ( e.KeyChar == '\r' ) {
                // Validates against the combo box's current selection, which its handler has
                // already copied into condition.SourceType.
                Condition.ValueType type = ( sourceTypeComboBox.SelectedItem as EnumItem<Condition.ValueType> ).EnumValue;
                if ( !ValidateTypeValue( type, sourceTextBox.Text ) ) {
                    e.Handled = true;
                    return;
                }
            
                Condition condition = m_conditionNode.Tag as Condition;
                condition.SourceValue = sourceTextBox.Text;
                UpdateNodeText();
                e.Handled = true;
            }
        }
        private void InitTargetTypeComboBox() {
            Condition condition = m_conditionNode.Tag as Condition;

            EnumSet<Condition.ValueType> set = targetTypeComboBox.Tag as EnumSet<Condition.ValueType>;
            targetTypeComboBox.SelectedItem = set.GetItem( condition.TargetType );
            m_conditionNode.Text = condition.ToString();
            // Same rule as the source type box: the Enabled state left by
            // changeConditionTypeComboBox is kept and narrowed for group conditions.
            targetTypeComboBox.Enabled = targetTypeComboBox.Enabled && !condition.IsGroup;
            targetTypeComboBox.SelectedIndexChanged += new EventHandler( targetTypeComboBox_SelectedIndexChanged );
        }

        private void PopulateTargetTypeComboBox() {
            EnumSet<Condition.ValueType> set = new EnumSet<Condition.ValueType>();
            set.AddItem( Condition.ValueType.INTEGER, "Integer" );
            set.AddItem( Condition.ValueType.NUMBER, "Floating-point" );
            set.AddItem( Condition.ValueType.BOOLEAN, "Boolean" );
            set.AddItem( Condition.ValueType.STRING, "String" );
            set.AddItem( Condition.ValueType.INTEGER_RANGE, "Integer Range" );
            set.AddItem( Condition.ValueType.NUMBER_RANGE, "Floating-point Range" );
            set.AddItem( Condition.ValueType.INTEGER_SELECTION, "Integer Selection" );
            set.AddItem( Condition.ValueType.NUMBER_SELECTION, "Floating point Selection" );
            set.AddItem( Condition.ValueType.STRING_SELECTION, "String Selection" );
            targetTypeComboBox.Tag = set;
            targetTypeComboBox.Items.Clear();
            foreach ( EnumItem<Condition.ValueType> item in set.Items ) {
                targetTypeComboBox.Items.Add( item );
            }
        }

        /// <summary>
        /// Rebuilds the display text from the stored list, the inverse of ParseTarget. An
        /// INTEGER_RANGE with ["2","7"] becomes "(2:7)". A STRING_SELECTION with ["a","b"] builds
        /// "(a,b," and, after TrimEnd, "(a,b)". Other types show the first value, and an empty list
        /// gives an empty box.
        /// </summary>
        private void InitTargetTextBox() {
            Condition condition = m_conditionNode.Tag as Condition;
            string target = "";
            if ( condition.TargetValues.Count != 0 ) {
                switch ( condition.TargetType ) {
                    case Condition.ValueType.INTEGER_RANGE:
                    case Condition.ValueType.NUMBER_RANGE:
                        // Reads only the first two entries, relying on ParseTarget storing exactly
                        // two values for range types.
                        target = "(" + condition.TargetValues[0] + ":" + condition.TargetValues[1] + ")";
                        break;
                    case Condition.ValueType.INTEGER_SELECTION:
                    case Condition.ValueType.NUMBER_SELECTION:
                    case Condition.ValueType.STRING_SELECTION:
                        target = "(";
                        foreach ( string val in condition.TargetValues ) {
                            target += val + ",";
                        }
                        target = target.TrimEnd( new char[] { ',' } );
                        target += ")";
                        break;
                    default:
                        target = condition.TargetValues[0];
                        break;
                }
            }
            
            targetTextBox.Text = target;
            targetTextBox.Enabled = targetTextBox.Enabled && !condition.IsGroup;
        }

        /// <summary>
        /// Returns true when val fits the type. Otherwise it shows a MessageBox with the reason and
        /// returns false, so callers only need to stop. Null or empty is accepted only for STRING.
        /// A type with no case below, such as STRING with text, passes unchecked.
        /// </summary>
        private bool ValidateTypeValue( Condition.ValueType type, string val ) {
            if ( string.IsNullOrEmpty( val ) ) {
                if ( type == Condition.ValueType.STRING ) {
                    // String can be a single character i.e. "" in XML
                    return true;
                }
                MessageBox.Show( "All non-string parameters must be given a value." );
                return false;
            }
            else {
                switch ( type ) {
                    case Condition.ValueType.INTEGER_RANGE: {
                        // Trim strips every leading and trailing parenthesis, so "(1:10)" and
                        // "1:10" both become "1:10" and split into "1" and "10". "(1:2:3)" gives
                        // three parts and is refused.
                        string trimmedText = val.Trim( new char[] { '(', ')' } );
                        string[] values = trimmedText.Split( new char[] { ':' } );
                        if (values.Length != 2) {
                            MessageBox.Show ("Range values need to be of the form (start:finish)");
                            return false;
                        }
                        foreach (string range_val in values) {
                            int i;
                            // int.TryParse with default styles allows surrounding whitespace, so
                            // "( 1: 10)" passes, and ParseTarget will store " 1" and " 10" as
                            // written.
                            bool integerParse = int.TryParse( range_val, out i );
                            if ( !integerParse ) {
                                MessageBox.Show("At least one value in the range isn't an integer");
                                return false;
                            }
                            if (range_val.Contains(",")) {
                                MessageBox.Show("Please do not use commas when entering integer values.");
                                return false;
                            }
                        }
                        break;
                    }
                    case Condition.ValueType.NUMBER_RANGE: {
                        string trimmedText = val.Trim( new char[] { '(', ')' } );
                        string[] values = trimmedText.Split( new char[] { ':' } );
                        if (values.Length != 2) {
                            MessageBox.Show ("Range values need to be of the form (start:finish)");
                            return false;
                        }
                        foreach (string range_val in values) {
                            float f;
                            // float.TryParse with default styles accepts the current culture's
                            // thousands separators, so "1,000" can parse. The comma check after it
                            // refuses such input.
                            bool integerParse = float.TryParse( range_val, out f );
                            if ( !integerParse ) {
                                MessageBox.Show("At least one value in the range isn't a float");
                                return false;
                            }
                            if (range_val.Contains(",")) {
                                MessageBox.Show("Please do not use commas when entering float values.");
                                return false;
                            }
                        }
                        break;
                    }
                    case Condition.ValueType.STRING_SELECTION: {
                        string trimmedText = val.Trim( new char[] { '(', ')' } );
                        // Text like "(a,b,c)" gives ["a","b","c"]. The entries of a string
                        // selection are not checked, so any non-empty text passes.
                        string[] values = trimmedText.Split( new char[] { ',' } );
                        if (values.Length == 0) {
                            MessageBox.Show ("Selection values need to be of the form (val_1,val_2,...,val_n)");
                            return false;
                        }
                        break;
                    }
                    case Condition.ValueType.INTEGER_SELECTION: {
                        string trimmedText = val.Trim( new char[] { '(', ')' } );
                        string[] values = trimmedText.Split( new char[] { ',' } );
                        if (values.Length == 0) {
                            MessageBox.Show ("Selection values need to be of the form (val_1,val_2,...,val_n)");
                            return false;
                        }
                        foreach (string selection_val in values) {
                            int i;
                            // Every entry must parse: "(1,2,x)" is refused at "x".
                            bool integerParse = int.TryParse( selection_val, out i );
                            if ( !integerParse ) {
                                MessageBox.Show("At least one value in the selection isn't an integer");
                                return false;
                            }
                        }
                        break;
                    }
                    case Condition.ValueType.NUMBER_SELECTION: {
                        string trimmedText = val.Trim( new char[] { '(', ')' } );
                        string[] values = trimmedText.Split( new char[] { ',' } );
                        if (values.Length == 0) {
                            MessageBox.Show ("Selection values need to be of the form (val_1,val_2,...,val_n)");
                            return false;
                        }
                        foreach (string selection_val in values) {
                            float f;
                            bool floatParse = float.TryParse( selection_val, out f );
                            if ( !floatParse ) {
                                MessageBox.Show("At least one value in the selection isn't a float");
                                return false;
                            }
                        }
                        break;
                    }
                    case Condition.ValueType.INTEGER: {
                        int i;
                        bool integerParse = int.TryParse( val, out i );
                        if ( !integerParse ) {
                            MessageBox.Show( "Input text is not a valid integer" );
                            return false;
                        }
                        if (val.Contains(",")) {
                            MessageBox.Show("Please do not use commas when entering integer values.");
                            return false;
                        }
                        break;
                    }
                    case Condition.ValueType.NUMBER: {
                        float f;
                        bool floatParse = float.TryParse( val, out f );
                        if ( !floatParse ) {
                            MessageBox.Show( "Input text is not a valid floating point number" );
                            return false;
                        }
                        // Like the range case, this catches input that float.TryParse accepted
                        // only because of a thousands separator.
                        if (val.Contains(",")) {
                            MessageBox.Show("Please do not use commas when entering float values.");
                            return false;
                        }
                        break;
                    }
                    case Condition.ValueType.BOOLEAN: {
                        bool b;
                        // bool.TryParse accepts "true" or "false" in any letter case. Text such as
                        // "1" or "yes" is refused.
                        bool booleanParse = bool.TryParse( val, out b );
                        if ( !booleanParse ) {
                            MessageBox.Show( "Input text is not a valid boolean" );
                            return false;
                        }
                        break;
                    }
                }
            }
            return true;
        }

        private void targetTypeComboBox_SelectedIndexChanged( object sender, EventArgs e ) {
            Condition condition = m_conditionNode.Tag as Condition;

            EnumSet<Condition.ValueType> targetSet = targetTypeComboBox.Tag as EnumSet<Condition.ValueType>;
            // TargetType is stored before validation. When the current text does not fit the new
            // type, a message is shown and the condition keeps the new type with its previous
            // target values.
            condition.TargetType = ( targetTypeComboBox.SelectedItem as EnumItem<Condition.ValueType> ).EnumValue;
            if ( ValidateTypeValue( condition.TargetType, targetTextBox.Text ) ) {
                // ParseTarget runs only after validation passed, because its range branch indexes
                // two parts.
                ParseTarget();
                UpdateNodeText();
            }
        }

        private void andRadioButton_CheckedChanged( object sender, EventArgs e ) {
            Condition condition = m_conditionNode.Tag as Condition;
            // Moving the selection between the two buttons fires both handlers. Each derives Link
            // from its own button (true means AND), so they agree.
            condition.Link = andRadioButton.Checked;
            UpdateNodeText();
        }

        private void orRadioButton_CheckedChanged( object sender, EventArgs e ) {
            Condition condition = m_conditionNode.Tag as Condition;
            // Link is false exactly when OR is checked.
            condition.Link = !orRadioButton.Checked;
            UpdateNodeText();
        }

        private void InitLinkButtons() {
            // Without a previous condition there is nothing to combine with, so the link controls
            // are disabled. The stored Link is still shown by the checks below.
            linkLabel.Enabled = m_prefix;
            andRadioButton.Enabled = m_prefix;
            orRadioButton.Enabled = m_prefix;
            Condition condition = m_conditionNode.Tag as Condition;
            andRadioButton.Checked = condition.Link;
            orRadioButton.Checked = !condition.Link;
        }

        /// <summary>
        /// Label is "AND " or "OR " followed by condition.ToString() when m_prefix is set,
        /// otherwise just the condition text. A condition with Link false and a prefix is shown as
        /// "OR " and its text.
        /// </summary>
        private void UpdateNodeText() {
            Condition condition = m_conditionNode.Tag as Condition;
            string text = "";
            if ( m_prefix ) {
                if ( condition.Link ) {
                    text += "AND ";
                }
                else {
                    text += "OR ";
                }
            }
            text += condition.ToString();
            m_conditionNode.Text = text;
        }

        /// <summary>
        /// Same Enter handling as the source box. Valid text is split into TargetValues by
        /// ParseTarget, according to the selected target type.
        /// </summary>
        private void targetTextBox_KeyPress( object sender, KeyPressEventArgs e ) {
            if ( e.KeyChar == '\r' ) {
                Condition condition = m_conditionNode.Tag as Condition;

                Condition.ValueType type = ( targetTypeComboBox.SelectedItem as EnumItem<Condition.ValueType> ).EnumValue;
                if ( !ValidateTypeValue( type, targetTextBox.Text ) ) {
                    e.Handled = true;
                    return;
                }
                ParseTarget();
            
                UpdateNodeText();
                e.Handled = true;
            }
        }

        private void CancelButton_Click( object sender, EventArgs e ) {
        }

        private void sourceTypeComboBox_SelectedIndexChanged( object sender, EventArgs e ) {
            Condition condition = m_conditionNode.Tag as Condition;

            EnumSet<Condition.ValueType> set = sourceTypeComboBox.Tag as EnumSet<Condition.ValueType>;
            // SourceType is stored even when validation fails. SourceValue is replaced only when
            // the current text fits the new type.
            condition.SourceType = ( sourceTypeComboBox.SelectedItem as EnumItem<Condition.ValueType> ).EnumValue;
            if ( ValidateTypeValue( condition.SourceType, sourceTextBox.Text ) ) {
                condition.SourceValue = sourceTextBox.Text;
                UpdateNodeText();
            }
        }

        /// <summary>
        /// Only the boxes visible for the current condition type are checked, against the types
        /// stored in the condition. On failure the dialog stays open with the message shown.
        /// </summary>
        private void OkButton_Click_1( object sender, EventArgs e ) {
            Condition condition = m_conditionNode.Tag as Condition;
            if ( sourceTextBox.Visible && !ValidateTypeValue( condition.SourceType, sourceTextBox.Text ) ) {
                return;
            }
            if (targetTextBox.Visible && !ValidateTypeValue( condition.TargetType, targetTextBox.Text ) ) {
                return;
            }

            // set the default Target Value - say this is a string - see issue #182784
            if ( condition.TargetType == Condition.ValueType.STRING && condition.TargetValues.Count == 0 ) {
                // Only a STRING target is given this default. For other types an empty list stays
                // empty.
                condition.TargetValues.Add( "" );
            }

            // Setting DialogResult before Close lets a caller that showed the form modally read
            // OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ComparisonTypeComboBox_SelectedIndexChanged( object sender, EventArgs e ) {
            Condition condition = m_conditionNode.Tag as Condition;
            condition.Comparison = ( ComparisonTypeComboBox.SelectedItem as EnumItem<Condition.ComparisonType> ).EnumValue;
            UpdateNodeText();
        }

        /// <summary>
        /// Losing focus commits the source like Enter does. Invalid text shows the message and
        /// leaves the condition's old value in place.
        /// </summary>
        private void sourceTextBox_Leave( object sender, EventArgs e ) {
            Condition.ValueType type = ( sourceTypeComboBox.SelectedItem as EnumItem<Condition.ValueType> ).EnumValue;
            if ( !ValidateTypeValue( type, sourceTextBox.Text ) ) {
                return;
            }

            Condition condition = m_conditionNode.Tag as Condition;
            condition.SourceValue = sourceTextBox.Text;
            UpdateNodeText();
        }

        /// <summary>
        /// Replaces TargetValues from the target text according to condition.TargetType; callers
        /// validate first. NUMBER_RANGE "(4.5:9)" gives ["4.5","9"], STRING_SELECTION "(x,y)" gives
        /// ["x","y"], and INTEGER "12" gives ["12"]. Parts are stored as strings exactly as split,
        /// whitespace included.
        /// </summary>
        private void ParseTarget() {
            Condition condition = m_conditionNode.Tag as Condition;

            switch ( condition.TargetType ) {
                case Condition.ValueType.INTEGER_RANGE:
                case Condition.ValueType.NUMBER_RANGE: {
                    string[] valuesVal = targetTextBox.Text.Trim( new char[] { '(', ')' } ).Split( new char[] { ':' } );
                    // Clearing first keeps a range at exactly two entries, which InitTargetTextBox
                    // reads as the start and end.
                    condition.TargetValues.Clear();
                    condition.TargetValues.Add( valuesVal[0] );
                    condition.TargetValues.Add( valuesVal[1] );
                    break;
                }
                case Condition.ValueType.INTEGER_SELECTION:
                case Condition.ValueType.NUMBER_SELECTION:
                case Condition.ValueType.STRING_SELECTION: {
                    string[] valueStrs = targetTextBox.Text.Trim( new char[] { '(', ')' } ).Split( new char[] { ',' } );
                    condition.TargetValues.Clear();
                    foreach (string val_str in valueStrs) {
                        condition.TargetValues.Add( val_str);
                    }
                    break;
                }
                default:
                    condition.TargetValues.Clear();
                    // Single-value types, and STRING with empty text, store exactly one entry, so
                    // an empty string target becomes [""].
                    condition.TargetValues.Add( targetTextBox.Text );
                    break;
            }
        }

        /// <summary>
        /// Losing focus commits the target like Enter does. Invalid text shows the message and
        /// leaves TargetValues unchanged.
        /// </summary>
        private void targetTextBox_Leave( object sender, EventArgs e ) {
            Condition condition = m_conditionNode.Tag as Condition;

            Condition.ValueType type = ( targetTypeComboBox.SelectedItem as EnumItem<Condition.ValueType>) .EnumValue;
            if ( !ValidateTypeValue( type, targetTextBox.Text ) ) {
                return;
            }

            // Update the Target Values Array
            ParseTarget();
                
            UpdateNodeText();
        }

        /// <summary>
        /// Only sets the result and closes. Changes the handlers already wrote into the condition
        /// and the node text remain in place.
        /// </summary>
        private void CancelButton_Click_1( object sender, EventArgs e ) {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }

}
