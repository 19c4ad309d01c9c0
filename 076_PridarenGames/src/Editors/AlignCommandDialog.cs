/*
 * Collects alignment options for an AlignCommand in a tool window and hands them back to it. The
 * owner sets the source paths and the target through the write-only properties, then calls
 * UpdateControls. UpdateControls refreshes the title, the target label, the instructions and the
 * Apply button, then raises OptionsChanged. Apply turns the current control states into an
 * AlignmentOptions and passes it to the owner's Align. The pick-target button toggles a picking
 * mode on the owner, and FinishedPickingTarget queues a click to end it. Settings writes the check
 * states of the option controls to an XML string and reads them back, and closing the form only
 * hides it, so one instance and its state are reused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Sce.Atf;
using Sce.Atf.Applications;

using Pridaren.Dom;
using Pridaren.Utilities;
using Pridaren.Collections;

namespace Pridaren.Games.Editors
{
    public class AlignCommandDialog : Form
    {
        /// <summary>
        /// m_owner is still null while InitializeComponent runs. This causes no problem because the
        /// pivot buttons are checked there before their CheckedChanged handlers are attached, so no
        /// handler runs during construction.
        /// </summary>
        public AlignCommandDialog(AlignCommand owner)
        {            
            InitializeComponent();

            m_owner = owner;            
        }


        /// <summary>
        /// Raised at the end of every UpdateControls call, so it fires after every option change,
        /// after Reset and after each refresh requested by the owner.
        /// </summary>
        internal event EventHandler OptionsChanged;

        /// <summary>
        /// Builds a new AlignmentOptions from the live control states on each call. Axis flags are
        /// OR-ed together, so checking X and Z gives X | Z, and checking no axis leaves the value
        /// the new object starts with.
        /// </summary>
        internal AlignmentOptions GetOptions()
        {
            AlignmentOptions options = new AlignmentOptions();

            // set position stuffs
            if (alignPositionX.Checked)
                options.PositionAxes |= ConstraintAxes.X;
            if (alignPositionY.Checked)
                options.PositionAxes |= ConstraintAxes.Y;
            if (alignPositionZ.Checked)
                options.PositionAxes |= ConstraintAxes.Z;

            // The first checked button in this chain wins. If none is checked, TargetPosition
            // keeps the value the new AlignmentOptions starts with.
            if (targetMinimumButton.Checked)
                options.TargetPosition = PositionCalculation.Minimum;
            else if (targetCenterButton.Checked)
                options.TargetPosition = PositionCalculation.Center;
            else if (targetBottomCenterButton.Checked)
                options.TargetPosition = PositionCalculation.BottomCenter;
            else if (targetPivotButton.Checked)
                options.TargetPosition = PositionCalculation.PivotPoint;
            else if (targetSurfacePointButton.Checked)
                options.TargetPosition = PositionCalculation.SurfacePoint;
            else if (targetMaximumButton.Checked)
                options.TargetPosition = PositionCalculation.Maximum;
            // This is copied even when UpdateControls has disabled the box because no orientation
            // axis is checked, so a disabled but checked box still yields true.
            options.UseTargetNormal = targetUseNormalCheckBox.Checked;

            // This is the same chain as for the target, but it fills SourcePosition from the
            // current-object group.
            if (currentMinimumButton.Checked)
                options.SourcePosition = PositionCalculation.Minimum;
            else if (currentCenterButton.Checked)
                options.SourcePosition = PositionCalculation.Center;
            else if (currentBottomCenterButton.Checked)
                options.SourcePosition = PositionCalculation.BottomCenter;
            else if (currentPivotButton.Checked)
                options.SourcePosition = PositionCalculation.PivotPoint;
            else if (currentSurfacePointButton.Checked)
                options.SourcePosition = PositionCalculation.SurfacePoint;
            else if (currentMaximumButton.Checked)
                options.SourcePosition = PositionCalculation.Maximum;
            options.UseSourceNormal = currentUseNormalCheckBox.Checked;

            // set rotation options
            if (orientationXCheckBox.Checked)
                options.OrientationAxes |= ConstraintAxes.X;
            if (orientationYCheckBox.Checked)
                options.OrientationAxes |= ConstraintAxes.Y;
            if (orientationZCheckBox.Checked)
                options.OrientationAxes |= ConstraintAxes.Z;

            // set scale options
            if (matchScaleXCheckBox.Checked)
                options.ScaleAxes |= ConstraintAxes.X;
            if (matchScaleYCheckBox.Checked)
                options.ScaleAxes |= ConstraintAxes.Y;
            if (matchScaleZCheckBox.Checked)
                options.ScaleAxes |= ConstraintAxes.Z;

            return options;
        }

        /// <summary>
        /// Assigning this does not refresh the form. The caller must call UpdateControls afterwards
        /// before the title, the Apply button or the instructions reflect the new selection.
        /// </summary>
        internal ICollection<Path<DomObject>> CurrentObjects
        {
            set { m_currentObjects = value; }
        }

        /// <summary>
        /// As with CurrentObjects, the target label changes only on the next UpdateControls call.
        /// </summary>
        internal Path<DomObject> Target
        {
            set { m_target = value; }
        }

        /// <summary>
        /// The title and target label are refreshed first, then the pick-mode text. The branch
        /// chain below then writes instructionsLabel again, so its message is the one left on
        /// screen. The target is tested first: with neither a target nor sources, the form asks for
        /// a target.
        /// </summary>
        internal void UpdateControls()
        {
            
            SetTitle(m_currentObjects);
            SetTarget(m_target);
            UpdateTargetModeControls();

            // default is that it's enabled, then figure out if anything is disabled
            if (m_target == null)
            {
                // we are missing a target
                applyButton.Enabled = false;
                instructionsLabel.Text = Localization.SelectTargetInstructions; 
            }
            else if (m_currentObjects == null || m_currentObjects.Count == 0)
            {
                // we are missing a current object
                applyButton.Enabled = false;
                instructionsLabel.Text = Localization.SelectSourceInstructions;
            }
            else if (m_currentObjects.Count > 1 &&
                currentSurfacePointButton.Checked)
            {
                // if using a surface point for alignment, current selection should only have
                // one object.
                applyButton.Enabled = false;
                instructionsLabel.Text = "Select only one object when using surface point";
            }
            else
            {
                // we have what we need
                applyButton.Enabled = true;
                instructionsLabel.Text = Localization.PressApplyInstructions;
            }

            // The twelve point-choice radio buttons can only be chosen while at least one position
            // axis is checked. With X, Y and Z all unchecked, every one of them is disabled.
            bool positionResultChecked =
                alignPositionX.Checked || alignPositionY.Checked || alignPositionZ.Checked;

            currentMinimumButton.Enabled = positionResultChecked;
            targetMinimumButton.Enabled = positionResultChecked;
            currentCenterButton.Enabled = positionResultChecked;
            targetCenterButton.Enabled = positionResultChecked;
            currentBottomCenterButton.Enabled = positionResultChecked;
            targetBottomCenterButton.Enabled = positionResultChecked;
            currentPivotButton.Enabled= positionResultChecked;
            targetPivotButton.Enabled = positionResultChecked;
            currentSurfacePointButton.Enabled = positionResultChecked;
            targetSurfacePointButton.Enabled = positionResultChecked;
            currentMaximumButton.Enabled = positionResultChecked;
            targetMaximumButton.Enabled = positionResultChecked;

            // The use-normal boxes depend on the orientation axes, not the position axes.
            bool orientationResultChecked =
                orientationXCheckBox.Checked || orientationYCheckBox.Checked || orientationZCheckBox.Checked;
            targetUseNormalCheckBox.Enabled = orientationResultChecked;
            currentUseNormalCheckBox.Enabled = orientationResultChecked;
            

            // Copying the delegate to a local first means that a handler removed between the null
            // test and the call cannot cause a null invocation.
            var handler = OptionsChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        /// <summary>
        /// Cuts the title at the first " (" so that the suffix from the previous call is replaced,
        /// not stacked. For example, "T (A)" becomes "T", then " (", then the new Id, and then ")"
        /// is appended. A base title that itself contains " (" would be cut at that point as well.
        /// </summary>
        private void SetTitle(ICollection<Path<DomObject>> currentObjects)
        {
            StringBuilder sb = new StringBuilder(Text);
            int index = Text.IndexOf(" (");
            if (index >= 0)
                sb.Remove(index, Text.Length - index);

            sb.Append(" (");
            if (currentObjects == null || currentObjects.Count == 0)
                sb.Append(Localization.NoSourceObjects);
            else if (currentObjects.Count > 0)
            {
                // Count is known to be at least one here, so MoveNext succeeds. The Id shown is
                // that of the final element of whichever path the collection's enumerator yields
                // first.
                IEnumerator<Path<DomObject>> enumer = currentObjects.GetEnumerator();
                enumer.MoveNext();
                sb.Append(enumer.Current.Last.Id);
                // With three sources, AndSomeMore is formatted with 2, the number not already
                // named.
                if (currentObjects.Count > 1)
                    sb.Append(string.Format(Localization.AndSomeMore, currentObjects.Count - 1));
            }
            sb.Append(')');
            Text = sb.ToString();
        }
        /// <summary>
        /// Shows the Id of the path's final element, or clears the label when no target is set.
        /// </summary>
        private void SetTarget(Path<DomObject> target)
        {
            if (target != null)
                targetLabel.Text = target.Last.Id;
            else
                targetLabel.Text = string.Empty;
        }
        /// <summary>
        /// Only touches instructionsLabel while picking. The button caption alternates between the
        /// pick text and the cancel text according to m_pickingTarget.
        /// </summary>
        private void UpdateTargetModeControls()
        {
            if (m_pickingTarget)
            {
                instructionsLabel.Text = Localization.PickTargetModeInstructions;
                pickTargetButton.Text = Localization.CancelPick;
            }
            else
                pickTargetButton.Text = Localization.PickTarget;
        }
        /// <summary>
        /// The base method is not called, so the form's Activated event is not raised for this
        /// form.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
        }

        /// <summary>
        /// Cancelling the close and hiding keeps this instance alive, so its check states, owner
        /// and selection survive for the next showing. Only the local pick flag is cleared here;
        /// the pick button caption follows the next time UpdateTargetModeControls runs.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel = true;
            Hide();
            m_pickingTarget = false;
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Clears sources, target and pick mode, then refreshes. The title then shows
        /// NoSourceObjects, the target label is empty and Apply is disabled. The option check
        /// states are left as they are.
        /// </summary>
        internal void Reset()
        {
            CurrentObjects = null;
            Target = null;
            m_pickingTarget = false;

            UpdateControls();
        }

        /// <summary>
        /// Each option control becomes one attribute on the root element, named by the control's
        /// Name and valued by bool.ToString, for example alignPositionX="True". Renaming a control
        /// in InitializeComponent therefore changes the saved format. The three "all" boxes are not
        /// stored, because they are derived from their axes.
        /// </summary>
        internal string Settings
        {
            get
            {
                XmlDocument document = new XmlDocument();
                // The declaration is part of InnerXml, so the returned string starts with it, and
                // the setter's LoadXml accepts it back.
                XmlDeclaration declaration = document.CreateXmlDeclaration("1.0", Encoding.UTF8.WebName, "yes");
                document.AppendChild(declaration);

                XmlElement root = document.CreateElement("AlignCommandSettings");
                document.AppendChild(root);
                SaveSetting(root, alignPositionX);
                SaveSetting(root, alignPositionY);
                SaveSetting(root, alignPositionZ);

                SaveSetting(root, targetMaximumButton);
                SaveSetting(root, targetBottomCenterButton);
                SaveSetting(root, targetPivotButton);
                SaveSetting(root, targetSurfacePointButton);
                SaveSetting(root, targetCenterButton);
                SaveSetting(root, targetMinimumButton);
                SaveSetting(root, targetUseNormalCheckBox);

                SaveSetting(root, currentMaximumButton);
                SaveSetting(root, currentBottomCenterButton);
                SaveSetting(root, currentPivotButton);
                SaveSetting(root, currentSurfacePointButton);
                SaveSetting(root, currentCenterButton);
                SaveSetting(root, currentMinimumButton);
                SaveSetting(root, currentUseNormalCheckBox);

                SaveSetting(root, orientationXCheckBox);
                SaveSetting(root, orientationYCheckBox);
                SaveSetting(root, orientationZCheckBox);

                SaveSetting(root, matchScaleXCheckBox);
                SaveSetting(root, matchScaleYCheckBox);
                SaveSetting(root, matchScaleZCheckBox);

                return document.InnerXml;
            }
            // Clearing XmlResolver stops LoadXml from resolving external resources. Malformed XML
            // makes LoadXml throw before any control changes, and a root with another name returns
            // with nothing changed. Each changed check state fires its CheckedChanged handler, so
            // the "all" boxes and UpdateControls follow along during the load.
            set
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.LoadXml(value);
                XmlElement root = document.DocumentElement;
                if (root == null || root.Name != "AlignCommandSettings")
                    return;

                LoadSetting(root, alignPositionX);
                LoadSetting(root, alignPositionY);
                LoadSetting(root, alignPositionZ);

                LoadSetting(root, targetMaximumButton);
                LoadSetting(root, targetBottomCenterButton);
                LoadSetting(root, targetPivotButton);
                LoadSetting(root, targetSurfacePointButton);
                LoadSetting(root, targetCenterButton);
                LoadSetting(root, targetMinimumButton);
                LoadSetting(root, targetUseNormalCheckBox);

                LoadSetting(root, currentMaximumButton);
                LoadSetting(root, currentBottomCenterButton);
                LoadSetting(root, currentPivotButton);
                LoadSetting(root, currentSurfacePointButton);
                LoadSetting(root, currentCenterButton);
                LoadSetting(root, currentMinimumButton);
                LoadSetting(root, currentUseNormalCheckBox);

                LoadSetting(root, orientationXCheckBox);
                LoadSetting(root, orientationYCheckBox);
                LoadSetting(root, orientationZCheckBox);

                LoadSetting(root, matchScaleXCheckBox);
                LoadSetting(root, matchScaleYCheckBox);
                LoadSetting(root, matchScaleZCheckBox);
            }
        }
        /// <summary>
        /// The CheckBox and RadioButton overloads are identical; both take the attribute name from
        /// the control's Name.
        /// </summary>
        private static void SaveSetting(XmlElement element, CheckBox button)
        {
            element.SetAttribute(button.Name, button.Checked.ToString());
        }
        private static void SaveSetting(XmlElement element, RadioButton button)
        {
            element.SetAttribute(button.Name, button.Checked.ToString());
        }
        /// <summary>
        /// GetAttribute returns an empty string for a missing attribute, so the control keeps its
        /// current state. Text that bool.Parse rejects, such as "yes", throws a FormatException and
        /// leaves the remaining controls unloaded.
        /// </summary>
        private static void LoadSetting(XmlElement element, CheckBox button)
        {
            string attribute = element.GetAttribute(button.Name);
            if (attribute != string.Empty)
                button.Checked = bool.Parse(attribute);
        }
        private static void LoadSetting(XmlElement element, RadioButton button)
        {
            string attribute = element.GetAttribute(button.Name);
            if (attribute != string.Empty)
                button.Checked = bool.Parse(attribute);
        }

        #region Event Handlers

        /// <summary>
        /// The options are read at click time, and the form stays open afterwards, so Apply can be
        /// pressed repeatedly with different settings.
        /// </summary>
        private void applyButton_Click(object sender, EventArgs e)
        {
            AlignmentOptions options = GetOptions();            
            m_owner.Align(options);

        }
        /// <summary>
        /// This matches Button.PerformClick's signature so that it can be passed to BeginInvoke.
        /// </summary>
        private delegate void PerformClickDelegate();

        /// <summary>
        /// Each click flips the mode and notifies the owner: the first click begins target
        /// selection and the next one ends it. Only the mode text is refreshed here, not the full
        /// UpdateControls.
        /// </summary>
        private void pickTargetButton_Click(object sender, EventArgs e)
        {
            m_pickingTarget = !m_pickingTarget;
            if (m_pickingTarget)
                m_owner.BeginTargetSelection();
            else
                m_owner.EndTargetSelection();

            UpdateTargetModeControls();
        }

        /// <summary>
        /// Queues a click on the UI thread, not a direct call, so the toggle runs after the current
        /// event finishes. It flips m_pickingTarget back to false and calls EndTargetSelection. If
        /// picking is not active when this is called, the queued click starts a new pick instead.
        /// </summary>
        internal void FinishedPickingTarget()
        {
            this.pickTargetButton.BeginInvoke(new PerformClickDelegate(this.pickTargetButton.PerformClick));            
        }

        /// <summary>
        /// The guard makes the per-axis handlers return early while the three axes are set. Without
        /// it, setting X to true while Y is still false would make UpdateAllPositionCheckBox set
        /// this box to false partway through. UpdateControls runs once, after all three axes are
        /// set.
        /// </summary>
        private void allPositionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_guard.CanEnter)
                return;

            using (m_guard.EnterAndExit())
            {
                alignPositionX.Checked = allPositionCheckBox.Checked;
                alignPositionY.Checked = allPositionCheckBox.Checked;
                alignPositionZ.Checked = allPositionCheckBox.Checked;

                UpdateControls();
            }
        }

        /// <summary>
        /// The X, Y and Z handlers share one routine that recomputes the "all" box from the three
        /// axes.
        /// </summary>
        private void alignPositionX_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAllPositionCheckBox();
        }

        private void alignPositionY_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAllPositionCheckBox();
        }

        private void alignPositionZ_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAllPositionCheckBox();
        }

        /// <summary>
        /// Sets the "all" box to the AND of the three axes. For example, X and Y checked with Z
        /// unchecked gives false. Doing this inside the guard makes the "all" box's own handler
        /// return early; otherwise, unchecking it would push false back and clear X and Y. While
        /// the "all" handler holds the guard, this returns at once, and that handler's single
        /// UpdateControls call covers the refresh.
        /// </summary>
        private void UpdateAllPositionCheckBox()
        {
            if (!m_guard.CanEnter)
                return;

            using (m_guard.EnterAndExit())
            {
                if (alignPositionX.Checked &&
                    alignPositionY.Checked &&
                    alignPositionZ.Checked)
                {
                    allPositionCheckBox.Checked = true;
                }
                else
                {
                    allPositionCheckBox.Checked = false;
                }

                UpdateControls();
            }
        }

        /// <summary>
        /// This applies the same guarded propagation as allPositionCheckBox_CheckedChanged to the
        /// three orientation axes.
        /// </summary>
        private void allOrientCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_guard.CanEnter)
                return;

            using (m_guard.EnterAndExit())
            {
                orientationXCheckBox.Checked = allOrientCheckBox.Checked;
                orientationYCheckBox.Checked = allOrientCheckBox.Checked;
                orientationZCheckBox.Checked = allOrientCheckBox.Checked;

                UpdateControls();
            }
        }

        private void orientationXCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAllOrientationCheckBox();
        }

        private void orientationYCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAllOrientationCheckBox();
        }

        private void orientationZCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAllOrientationCheckBox();
        }

        /// <summary>
        /// This works like UpdateAllPositionCheckBox but for orientation. The result also drives
        /// the enabled state of the two use-normal boxes through UpdateControls.
        /// </summary>
        private void UpdateAllOrientationCheckBox()
        {
            if (!m_guard.CanEnter)
                return;

            using (m_guard.EnterAndExit())
            {
                if (orientationXCheckBox.Checked &&
                    orientationYCheckBox.Checked &&
                    orientationZCheckBox.Checked)
                {
                    allOrientCheckBox.Checked = true;
                }
                else
                {
                    allOrientCheckBox.Checked = false;
                }

                UpdateControls();
            }
        }

        /// <summary>
        /// This applies the same guarded propagation to the three scale axes.
        /// </summary>
        private void allScaleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_guard.CanEnter)
                return;

            using (m_guard.EnterAndExit())
            {
                matchScaleXCheckBox.Checked = allScaleCheckBox.Checked;
                matchScaleYCheckBox.Checked = allScaleCheckBox.Checked;
                matchScaleZCheckBox.Checked = allScaleCheckBox.Checked;

                UpdateControls();
            }
        }

        private void matchScaleXCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAllScaleCheckBox();
        }

        private void matchScaleYCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAllScaleCheckBox();
        }

        private void matchScaleZCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAllScaleCheckBox();
        }

        /// <summary>
        /// This works like UpdateAllPositionCheckBox but for the scale axes.
        /// </summary>
        private void UpdateAllScaleCheckBox()
        {
            if (!m_guard.CanEnter)
                return;

            using (m_guard.EnterAndExit())
            {
                if (matchScaleXCheckBox.Checked &&
                    matchScaleYCheckBox.Checked &&
                    matchScaleZCheckBox.Checked)
                {
                    allScaleCheckBox.Checked = true;
                }
                else
                {
                    allScaleCheckBox.Checked = false;
                }

                UpdateControls();
            }
        }

        /// <summary>
        /// Switching radio buttons in a group changes Checked on both the old and the new button,
        /// so UpdateControls runs for each of them.
        /// </summary>
        private void currentMinimumButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void currentCenterButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }
        private void currentBottomCenterButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void currentPivotButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }
        /// <summary>
        /// This change matters to UpdateControls because checking this button with more than one
        /// source disables Apply.
        /// </summary>
        private void currentSurfacePointButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }
        private void currentMaximumButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void targetMinimumButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void targetCenterButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }
        private void targetBottomCenterButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void targetPivotButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }
        private void targetSurfacePointButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void targetMaximumButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// The refresh here re-raises OptionsChanged so that listeners see the new normal setting.
        /// </summary>
        private void currentUseNormalCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void targetUseNormalCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        #endregion // Event Handlers

        #region Overrides

        /// <summary>
        /// Because closing is cancelled in OnFormClosing, the close button never disposes the form.
        /// Disposal happens only when Dispose is called on it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text and layout come from the resources keyed by each control's name. The two pivot
        /// buttons start checked, and their Checked values are set before their CheckedChanged
        /// handlers are attached, so no handler runs here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(AlignCommandDialog));
            this.applyButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.allPositionCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.targetSurfacePointButton = new System.Windows.Forms.RadioButton();
            this.targetBottomCenterButton = new System.Windows.Forms.RadioButton();
            this.targetMaximumButton = new System.Windows.Forms.RadioButton();
            this.targetPivotButton = new System.Windows.Forms.RadioButton();
            this.targetCenterButton = new System.Windows.Forms.RadioButton();
            this.targetMinimumButton = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.currentSurfacePointButton = new System.Windows.Forms.RadioButton();
            this.currentBottomCenterButton = new System.Windows.Forms.RadioButton();
            this.currentMaximumButton = new System.Windows.Forms.RadioButton();
            this.currentPivotButton = new System.Windows.Forms.RadioButton();
            this.currentCenterButton = new System.Windows.Forms.RadioButton();
            this.currentMinimumButton = new System.Windows.Forms.RadioButton();
            this.alignPositionZ = new System.Windows.Forms.CheckBox();
            this.alignPositionY = new System.Windows.Forms.CheckBox();
            this.alignPositionX = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.targetUseNormalCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.currentUseNormalCheckBox = new System.Windows.Forms.CheckBox();
            this.allOrientCheckBox = new System.Windows.Forms.CheckBox();
            this.orientationZCheckBox = new System.Windows.Forms.CheckBox();
            this.orientationYCheckBox = new System.Windows.Forms.CheckBox();
            this.orientationXCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.allScaleCheckBox = new System.Windows.Forms.CheckBox();
            this.matchScaleZCheckBox = new System.Windows.Forms.CheckBox();
            this.matchScaleYCheckBox = new System.Windows.Forms.CheckBox();
            this.matchScaleXCheckBox = new System.Windows.Forms.CheckBox();
            this.instructionsLabel = new System.Windows.Forms.Label();
            this.pickTargetButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.targetLabel = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.SuspendLayout();
            // 
            // applyButton
            // 
            resources.ApplyResources(this.applyButton, "applyButton");
            this.applyButton.Name = "applyButton";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.allPositionCheckBox);
            this.groupBox1.Controls.Add(this.groupBox3);
            this.groupBox1.Controls.Add(this.groupBox2);
            this.groupBox1.Controls.Add(this.alignPositionZ);
            this.groupBox1.Controls.Add(this.alignPositionY);
            this.groupBox1.Controls.Add(this.alignPositionX);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // allPositionCheckBox
            // 
            resources.ApplyResources(this.allPositionCheckBox, "allPositionCheckBox");
            this.allPositionCheckBox.Name = "allPositionCheckBox";
            this.allPositionCheckBox.UseVisualStyleBackColor = true;
            this.allPositionCheckBox.CheckedChanged += new System.EventHandler(this.allPositionCheckBox_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.targetSurfacePointButton);
            this.groupBox3.Controls.Add(this.targetBottomCenterButton);
            this.groupBox3.Controls.Add(this.targetMaximumButton);
            this.groupBox3.Controls.Add(this.targetPivotButton);
            this.groupBox3.Controls.Add(this.targetCenterButton);
            this.groupBox3.Controls.Add(this.targetMinimumButton);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // targetSurfacePointButton
            // 
            resources.ApplyResources(this.targetSurfacePointButton, "targetSurfacePointButton");
            this.targetSurfacePointButton.Name = "targetSurfacePointButton";
            this.targetSurfacePointButton.UseVisualStyleBackColor = true;
            this.targetSurfacePointButton.CheckedChanged += new System.EventHandler(this.targetSurfacePointButton_CheckedChanged);
            // 
            // targetBottomCenterButton
            // 
            resources.ApplyResources(this.targetBottomCenterButton, "targetBottomCenterButton");
            this.targetBottomCenterButton.Name = "targetBottomCenterButton";
            this.targetBottomCenterButton.UseVisualStyleBackColor = true;
            this.targetBottomCenterButton.CheckedChanged += new System.EventHandler(this.targetBottomCenterButton_CheckedChanged);
            // 
            // targetMaximumButton
            // 
            resources.ApplyResources(this.targetMaximumButton, "targetMaximumButton");
            this.targetMaximumButton.Name = "targetMaximumButton";
            this.targetMaximumButton.UseVisualStyleBackColor = true;
            this.targetMaximumButton.CheckedChanged += new System.EventHandler(this.targetMaximumButton_CheckedChanged);
            // 
            // targetPivotButton
            // 
            resources.ApplyResources(this.targetPivotButton, "targetPivotButton");
            this.targetPivotButton.Checked = true;
            this.targetPivotButton.Name = "targetPivotButton";
            this.targetPivotButton.TabStop = true;
            this.targetPivotButton.UseVisualStyleBackColor = true;
            this.targetPivotButton.CheckedChanged += new System.EventHandler(this.targetPivotButton_CheckedChanged);
            // 
            // targetCenterButton
            // 
            resources.ApplyResources(this.targetCenterButton, "targetCenterButton");
            this.targetCenterButton.Name = "targetCenterButton";
            this.targetCenterButton.UseVisualStyleBackColor = true;
            this.targetCenterButton.CheckedChanged += new System.EventHandler(this.targetCenterButton_CheckedChanged);
            // 
            // targetMinimumButton
            // 
            resources.ApplyResources(this.targetMinimumButton, "targetMinimumButton");
            this.targetMinimumButton.Name = "targetMinimumButton";
            this.targetMinimumButton.UseVisualStyleBackColor = true;
            this.targetMinimumButton.CheckedChanged += new System.EventHandler(this.targetMinimumButton_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.currentSurfacePointButton);
            this.groupBox2.Controls.Add(this.currentBottomCenterButton);
            this.groupBox2.Controls.Add(this.currentMaximumButton);
            this.groupBox2.Controls.Add(this.currentPivotButton);
            this.groupBox2.Controls.Add(this.currentCenterButton);
            this.groupBox2.Controls.Add(this.currentMinimumButton);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // currentSurfacePointButton
            // 
            resources.ApplyResources(this.currentSurfacePointButton, "currentSurfacePointButton");
            this.currentSurfacePointButton.Name = "currentSurfacePointButton";
            this.currentSurfacePointButton.UseVisualStyleBackColor = true;
            this.currentSurfacePointButton.CheckedChanged += new System.EventHandler(this.currentSurfacePointButton_CheckedChanged);
            // 
            // currentBottomCenterButton
            // 
            resources.ApplyResources(this.currentBottomCenterButton, "currentBottomCenterButton");
            this.currentBottomCenterButton.Name = "currentBottomCenterButton";
            this.currentBottomCenterButton.UseVisualStyleBackColor = true;
            this.currentBottomCenterButton.CheckedChanged += new System.EventHandler(this.currentBottomCenterButton_CheckedChanged);
            // 
            // currentMaximumButton
            // 
            resources.ApplyResources(this.currentMaximumButton, "currentMaximumButton");
            this.currentMaximumButton.Name = "currentMaximumButton";
            this.currentMaximumButton.UseVisualStyleBackColor = true;
            this.currentMaximumButton.CheckedChanged += new System.EventHandler(this.currentMaximumButton_CheckedChanged);
            // 
            // currentPivotButton
            // 
            resources.ApplyResources(this.currentPivotButton, "currentPivotButton");
            this.currentPivotButton.Checked = true;
            this.currentPivotButton.Name = "currentPivotButton";
            this.currentPivotButton.TabStop = true;
            this.currentPivotButton.UseVisualStyleBackColor = true;
            this.currentPivotButton.CheckedChanged += new System.EventHandler(this.currentPivotButton_CheckedChanged);
            // 
            // currentCenterButton
            // 
            resources.ApplyResources(this.currentCenterButton, "currentCenterButton");
            this.currentCenterButton.Name = "currentCenterButton";
            this.currentCenterButton.UseVisualStyleBackColor = true;
            this.currentCenterButton.CheckedChanged += new System.EventHandler(this.currentCenterButton_CheckedChanged);
            // 
            // currentMinimumButton
            // 
            resources.ApplyResources(this.currentMinimumButton, "currentMinimumButton");
            this.currentMinimumButton.Name = "currentMinimumButton";
            this.currentMinimumButton.UseVisualStyleBackColor = true;
            this.currentMinimumButton.CheckedChanged += new System.EventHandler(this.currentMinimumButton_CheckedChanged);
            // 
            // alignPositionZ
            // 
            resources.ApplyResources(this.alignPositionZ, "alignPositionZ");
            this.alignPositionZ.Name = "alignPositionZ";
            this.alignPositionZ.UseVisualStyleBackColor = true;
            this.alignPositionZ.CheckedChanged += new System.EventHandler(this.alignPositionZ_CheckedChanged);
            // 
            // alignPositionY
            // 
            resources.ApplyResources(this.alignPositionY, "alignPositionY");
            this.alignPositionY.Name = "alignPositionY";
            this.alignPositionY.UseVisualStyleBackColor = true;
            this.alignPositionY.CheckedChanged += new System.EventHandler(this.alignPositionY_CheckedChanged);
            // 
            // alignPositionX
            // 
            resources.ApplyResources(this.alignPositionX, "alignPositionX");
            this.alignPositionX.Name = "alignPositionX";
            this.alignPositionX.UseVisualStyleBackColor = true;
            this.alignPositionX.CheckedChanged += new System.EventHandler(this.alignPositionX_CheckedChanged);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.groupBox7);
            this.groupBox4.Controls.Add(this.groupBox6);
            this.groupBox4.Controls.Add(this.allOrientCheckBox);
            this.groupBox4.Controls.Add(this.orientationZCheckBox);
            this.groupBox4.Controls.Add(this.orientationYCheckBox);
            this.groupBox4.Controls.Add(this.orientationXCheckBox);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.targetUseNormalCheckBox);
            resources.ApplyResources(this.groupBox7, "groupBox7");
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.TabStop = false;
            // 
            // targetUseNormalCheckBox
            // 
            resources.ApplyResources(this.targetUseNormalCheckBox, "targetUseNormalCheckBox");
            this.targetUseNormalCheckBox.Name = "targetUseNormalCheckBox";
            this.targetUseNormalCheckBox.UseVisualStyleBackColor = true;
            this.targetUseNormalCheckBox.CheckedChanged += new System.EventHandler(this.targetUseNormalCheckBox_CheckedChanged);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.currentUseNormalCheckBox);
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // currentUseNormalCheckBox
            // 
            resources.ApplyResources(this.currentUseNormalCheckBox, "currentUseNormalCheckBox");
            this.currentUseNormalCheckBox.Name = "currentUseNormalCheckBox";
            this.currentUseNormalCheckBox.UseVisualStyleBackColor = true;
            this.currentUseNormalCheckBox.CheckedChanged += new System.EventHandler(this.currentUseNormalCheckBox_CheckedChanged);
            // 
            // allOrientCheckBox
            // 
            resources.ApplyResources(this.allOrientCheckBox, "allOrientCheckBox");
            this.allOrientCheckBox.Name = "allOrientCheckBox";
            this.allOrientCheckBox.UseVisualStyleBackColor = true;
            this.allOrientCheckBox.CheckedChanged += new System.EventHandler(this.allOrientCheckBox_CheckedChanged);
            // 
            // orientationZCheckBox
            // 
            resources.ApplyResources(this.orientationZCheckBox, "orientationZCheckBox");
            this.orientationZCheckBox.Name = "orientationZCheckBox";
            this.orientationZCheckBox.UseVisualStyleBackColor = true;
            this.orientationZCheckBox.CheckedChanged += new System.EventHandler(this.orientationZCheckBox_CheckedChanged);
            // 
            // orientationYCheckBox
            // 
            resources.ApplyResources(this.orientationYCheckBox, "orientationYCheckBox");
            this.orientationYCheckBox.Name = "orientationYCheckBox";
            this.orientationYCheckBox.UseVisualStyleBackColor = true;
            this.orientationYCheckBox.CheckedChanged += new System.EventHandler(this.orientationYCheckBox_CheckedChanged);
            // 
            // orientationXCheckBox
            // 
            resources.ApplyResources(this.orientationXCheckBox, "orientationXCheckBox");
            this.orientationXCheckBox.Name = "orientationXCheckBox";
            this.orientationXCheckBox.UseVisualStyleBackColor = true;
            this.orientationXCheckBox.CheckedChanged += new System.EventHandler(this.orientationXCheckBox_CheckedChanged);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.allScaleCheckBox);
            this.groupBox5.Controls.Add(this.matchScaleZCheckBox);
            this.groupBox5.Controls.Add(this.matchScaleYCheckBox);
            this.groupBox5.Controls.Add(this.matchScaleXCheckBox);
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // allScaleCheckBox
            // 
            resources.ApplyResources(this.allScaleCheckBox, "allScaleCheckBox");
            this.allScaleCheckBox.Name = "allScaleCheckBox";
            this.allScaleCheckBox.UseVisualStyleBackColor = true;
            this.allScaleCheckBox.CheckedChanged += new System.EventHandler(this.allScaleCheckBox_CheckedChanged);
            // 
            // matchScaleZCheckBox
            // 
            resources.ApplyResources(this.matchScaleZCheckBox, "matchScaleZCheckBox");
            this.matchScaleZCheckBox.Name = "matchScaleZCheckBox";
            this.matchScaleZCheckBox.UseVisualStyleBackColor = true;
            this.matchScaleZCheckBox.CheckedChanged += new System.EventHandler(this.matchScaleZCheckBox_CheckedChanged);
            // 
            // matchScaleYCheckBox
            // 
            resources.ApplyResources(this.matchScaleYCheckBox, "matchScaleYCheckBox");
            this.matchScaleYCheckBox.Name = "matchScaleYCheckBox";
            this.matchScaleYCheckBox.UseVisualStyleBackColor = true;
            this.matchScaleYCheckBox.CheckedChanged += new System.EventHandler(this.matchScaleYCheckBox_CheckedChanged);
            // 
            // matchScaleXCheckBox
            // 
            resources.ApplyResources(this.matchScaleXCheckBox, "matchScaleXCheckBox");
            this.matchScaleXCheckBox.Name = "matchScaleXCheckBox";
            this.matchScaleXCheckBox.UseVisualStyleBackColor = true;
            this.matchScaleXCheckBox.CheckedChanged += new System.EventHandler(this.matchScaleXCheckBox_CheckedChanged);
            // 
            // instructionsLabel
            // 
            resources.ApplyResources(this.instructionsLabel, "instructionsLabel");
            this.instructionsLabel.Name = "instructionsLabel";
            // 
            // pickTargetButton
            // 
            resources.ApplyResources(this.pickTargetButton, "pickTargetButton");
            this.pickTargetButton.Name = "pickTargetButton";
            this.pickTargetButton.UseVisualStyleBackColor = true;
            this.pickTargetButton.Click += new System.EventHandler(this.pickTargetButton_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // targetLabel
            // 
            resources.ApplyResources(this.targetLabel, "targetLabel");
            this.targetLabel.Name = "targetLabel";
            // 
            // AlignCommandDialog
            // 
            this.AcceptButton = this.applyButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.targetLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pickTargetButton);
            this.Controls.Add(this.instructionsLabel);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.applyButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AlignCommandDialog";
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// The owner receives Align from Apply, and BeginTargetSelection and EndTargetSelection
        /// from the pick button.
        /// </summary>
        private AlignCommand m_owner;
        /// <summary>
        /// A null value and an empty collection are both treated as having no source object.
        /// </summary>
        private ICollection<Path<DomObject>> m_currentObjects;
        private Path<DomObject> m_target;
        /// <summary>
        /// This is true from a pick click until the next toggle, Reset or close.
        /// </summary>
        private bool m_pickingTarget;
        /// <summary>
        /// One guard is shared by the position, orientation and scale groups. While any of them
        /// holds it, the "all" and per-axis handlers of every group return early, including during
        /// OptionsChanged raised inside the guard.
        /// </summary>
        private ReentryGuard m_guard = new ReentryGuard();
        private IContainer components;
        private Button applyButton;
        private GroupBox groupBox1;
        private CheckBox alignPositionX;
        private CheckBox alignPositionY;
        private CheckBox alignPositionZ;
        private GroupBox groupBox3;
        private RadioButton targetMaximumButton;
        private RadioButton targetPivotButton;
        private RadioButton targetCenterButton;
        private RadioButton targetMinimumButton;
        private GroupBox groupBox2;
        private RadioButton currentMaximumButton;
        private RadioButton currentPivotButton;
        private RadioButton currentCenterButton;
        private RadioButton currentMinimumButton;
        private GroupBox groupBox4;
        private CheckBox orientationXCheckBox;
        private CheckBox orientationYCheckBox;
        private CheckBox orientationZCheckBox;
        private GroupBox groupBox5;
        private CheckBox matchScaleXCheckBox;
        private CheckBox matchScaleYCheckBox;
        private CheckBox matchScaleZCheckBox;
        private Label instructionsLabel;
        private Button pickTargetButton;
        private Label label1;
        private Label targetLabel;
        private CheckBox allPositionCheckBox;
        private CheckBox allOrientCheckBox;
        private CheckBox allScaleCheckBox;
        private RadioButton targetBottomCenterButton;
        private RadioButton currentBottomCenterButton;
        private RadioButton targetSurfacePointButton;
        private RadioButton currentSurfacePointButton;
        private GroupBox groupBox6;
        private GroupBox groupBox7;
        private CheckBox targetUseNormalCheckBox;
        private CheckBox currentUseNormalCheckBox;



    }
}
