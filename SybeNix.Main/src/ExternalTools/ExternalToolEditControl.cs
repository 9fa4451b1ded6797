/*
 * Edits the external tool call attached to one test case: its startup code, whether the script can
 * be cancelled, whether cancelling kills the external program, and an optional canned tool used as
 * a template. InitializeForTestCase or the control becoming visible runs checkInitialize, which
 * loads the call, fills the canned combo box and copies the call into the editors, in that order.
 * Store then raises NeedStoreTestCase, copies the editors back into the call and saves it. The
 * _ignoreCannedChange flag keeps programmatic combo changes from overwriting the editors, and the
 * virtual load/save methods let a subclass supply other data sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZetaShortPaths;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using FenviTec.Runtime.Editor;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Main;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.RuntimeBase.Code.Collections;
using MessageBox = System.Windows.Forms.MessageBox;

namespace SybeNix.Main.ExternalTools
{
    public partial class ExternalToolEditControl : ExtendedUserControlBase
    {
        private TestCase _testCase;

        /// <summary>
        /// Loaded by checkInitialize; FillItemToControls and FillControlsToItem read it without a
        /// null check, so they rely on checkInitialize having run first.
        /// </summary>
        private ExternalToolCall _externalToolCall;

        /// <summary>
        /// Set to true by FillItemToControls and combined with the startup code check in
        /// IsOKButtonValid.
        /// </summary>
        private bool _nameIsValid;

        /// <summary>
        /// Re-entrancy guard for UpdateUI, which also calls the owning form's UpdateUI.
        /// </summary>
        private bool _inside;

        /// <summary>
        /// Makes loading happen once; InitializeForTestCase clears it so a new test case is loaded
        /// again.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Once set, refillComboBox returns at once and keeps the existing list.
        /// </summary>
        private bool _isFilled;

        /// <summary>
        /// True while code fills or selects combo items, so cannedControl_SelectedValueChanged does
        /// not replace the editor contents with canned values.
        /// </summary>
        private bool _ignoreCannedChange;

        /// <summary>
        /// Administrator or higher; otherwise OnLoad removes the combo's edit button.
        /// </summary>
        protected virtual bool CanEditCannedTools()
        {
            return MainHost.Current.CurrentUser.HasRoleOrGreater(UserRole.Administrator);
        }

        protected virtual IEnumerable<CannedExternalToolCall> GetCannedTools(TestCase testCase)
        {
            var manager = new ExternalToolCallManager(testCase.Project);
            return manager.GetAllCannedExternalToolCalls();
        }

        /// <summary>
        /// Returns the call stored for this test case, or a new one from the same manager when
        /// there is none.
        /// </summary>
        protected virtual ExternalToolCall LoadExternalToolCall(TestCase testCase)
        {
            var manager = new ExternalToolCallManager(testCase.Project);
            var externalToolCall = manager.GetExternalToolCallByTestCase(testCase);
            return externalToolCall ?? manager.CreateNewExternalToolCall();
        }

        protected virtual void SaveExternalToolCall(ExternalToolCall externalToolCall)
        {
            externalToolCall.Store();
        }

        /// <summary>
        /// Raised at the start of Store, before the editor values are copied into the call.
        /// </summary>
        public event EventHandler NeedStoreTestCase;
        private void onNeedStoreTestCase(EventArgs args)
        {
            if (NeedStoreTestCase != null)
                NeedStoreTestCase(this, args);
        }

        /// <summary>
        /// The kill-on-cancel box is enabled only while the cancellable box is checked, and the
        /// edit button only for a real canned entry, since index 0 is the None entry.
        /// </summary>
        public override void UpdateUI()
        {
            if (_inside)
            {
                return;
            }

            _inside = true;
            base.UpdateUI();
            ((ExtendedFormBase) FindForm())?.UpdateUI();

            killExternalOnCancelCheckEdit.Enabled = cancellableCheckEdit.Checked;

            if (cannedControl.Properties.Buttons.Count > 1)
            {
                cannedControl.Properties.Buttons[1].Enabled = (cannedControl.SelectedIndex > 0);
            }
            _inside = false;
        }

        public void NotifyFormShown()
        {
            if (cannedControl.Visible)
                cannedControl.Focus();
            else
                startCodeControl.Focus();
        }

        /// <summary>
        /// Code consisting only of whitespace trims to length 0, so the result is false.
        /// </summary>
        public bool IsOKButtonValid => _nameIsValid && startCodeControl.Text.Trim().Length > 0;

        public ExternalToolEditControl()
        {
            InitializeComponent();
            // Rebuilds the designer table layout with three columns and new row placements.
            ApplyOriginalLayout();
            if (!DesignModeHelper.IsDesignMode)
            {
                startCodeControl.Initialize(true, "cpp");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!DesignModeHelper.IsDesignMode)
            {
                // The count check skips removal when the edit button is already gone.
                if (!CanEditCannedTools() && cannedControl.Properties.Buttons.Count > 1)
                {
                    cannedControl.Properties.Buttons.RemoveAt(1);
                }
            }
        }

        public void InitializeForTestCase(TestCase testCase)
        {
            _testCase = testCase;
            if (_initialized)
            {
                _initialized = false;
            }
            checkInitialize();
        }

        /// <summary>
        /// Store must follow initialization, because FillControlsToItem writes into
        /// _externalToolCall and uses _testCase.ID.
        /// </summary>
        public void Store()
        {
            onNeedStoreTestCase(EventArgs.Empty);
            FillControlsToItem();
            if (_externalToolCall != null)
            {
                SaveExternalToolCall(_externalToolCall);
            }
        }

        private void ExternalToolEditControl_VisibleChanged(object sender, EventArgs e)
        {
            // Loading is deferred until the control is shown and a test case has been set.
            if (Visible)
            {
                checkInitialize();
            }
        }

        private void cannedControl_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_ignoreCannedChange)
                return;

            var canned = (MyTuple<string, CannedExternalToolCall>) cannedControl.SelectedItem;
            // The None entry carries a null canned call, which clears all three editors.
            if (canned?.Item2 == null)
            {
                startCodeControl.Text = string.Empty;
                cancellableCheckEdit.Checked = false;
                killExternalOnCancelCheckEdit.Checked = false;
                return;
            }

            startCodeControl.Text = canned.Item2.StartupCode;
            cancellableCheckEdit.Checked = canned.Item2.ScriptIsCancellable;
            killExternalOnCancelCheckEdit.Checked = canned.Item2.KillExternalProgramOnCancel;
        }

        private void startCodeControl_ContentTextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void cancellableCheckEdit_CheckedChanged(object sender, EventArgs e)
        {
            if (!cancellableCheckEdit.Checked)
            {
                killExternalOnCancelCheckEdit.Checked = false;
            }
            UpdateUI();
        }

        private void pictureEdit1_EditValueChanged(object sender, EventArgs e)
        {
            MainHost.Current.ExecuteOnlineCommand("ExternalToolCodingGuidelines");
        }

        private void cannedControl_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Button index 1 is the edit button; the dialog works on a clone, so the stored canned
            // call changes only when the dialog returns OK.
            if (e.Button.Index == 1)
            {
                var canned = (MyTuple<string, CannedExternalToolCall>) cannedControl.SelectedItem;
                if (canned?.Item2 != null)
                {
                    var externalToolCall = canned.Item2.Clone() as CannedExternalToolCall;

                    using (var frm = new CannedExternalToolEditForm())
                    {
                        frm.Initialize(externalToolCall);
                        if (frm.ShowDialog(this) == DialogResult.OK)
                        {
                            canned.Item2.CopyFrom(externalToolCall, AttributeMaterialization.Model);
                            canned.Item2.Store();
                            // Re-applies the selection so the editors show the just-saved canned
                            // values, replacing any edits in them.
                            cannedControl_SelectedValueChanged(null, null);
                            UpdateUI();
                        }
                    }
                }
            }
        }

        private void refillComboBox()
        {
            if (DesignMode)
                return;
            if (_isFilled)
                return;

            // The guard stops Clear and Add from triggering the selection handler.
            _ignoreCannedChange = true;
            cannedControl.Properties.Items.Clear();
            cannedControl.Properties.Items.Add(new MyTuple<string, CannedExternalToolCall>(Resources.None, null));

            var allCannedExternalToolCalls = GetCannedTools(_testCase).ToList();
            _isFilled = true;

            bool showCannedSelector = allCannedExternalToolCalls.Any();
            // With no canned tools the label, combo and their two table rows are hidden, and only
            // None stays in the list.
            SetCannedSelectorVisible(showCannedSelector);

            if (!allCannedExternalToolCalls.Any())
            {
                _ignoreCannedChange = false;
                return;
            }

            var allCannedExternalToolCallsFilled = allCannedExternalToolCalls
                .Select(text => new MyTuple<string, CannedExternalToolCall>(text.Name, text))
                .ToList();

            // Entries are sorted by name ignoring case; None was added before the loop and stays
            // first.
            allCannedExternalToolCallsFilled.Sort((a, b) => a.Item1.CompareNoCase(b.Item1));

            foreach (var text in allCannedExternalToolCallsFilled)
                cannedControl.Properties.Items.Add(text);

            int count = cannedControl.Properties.Items.Count;
            // The drop-down shows at most 20 rows: 5 canned tools plus None give 6 rows, 30 plus
            // None give 20.
            cannedControl.Properties.DropDownRows = (count < 20) ? count : 20;
            _ignoreCannedChange = false;
        }

        public override void InitiallyFillLists()
        {
            base.InitiallyFillLists();
            refillComboBox();
        }

        public override void FillItemToControls()
        {
            base.FillItemToControls();

            // Editors are set from the stored call without letting the canned selection overwrite
            // them.
            _ignoreCannedChange = true;
            startCodeControl.Text = _externalToolCall.StartupCode;
            cancellableCheckEdit.Checked = _externalToolCall.ScriptIsCancellable;
            killExternalOnCancelCheckEdit.Checked = _externalToolCall.KillExternalProgramOnCancel;
            // Starts at None, then selects the entry whose ID matches the call's canned ID; with
            // no match the selection stays on None.
            cannedControl.SelectedIndex = (cannedControl.Properties.Items.Count > 0) ? 0 : -1;
            foreach (var text in cannedControl.Properties.Items.Cast<MyTuple<string, CannedExternalToolCall>>())
            {
                if (text.Item2 != null && text.Item2.ID == _externalToolCall.CannedExternalToolCallID)
                {
                    cannedControl.SelectedItem = text;
                    break;
                }
            }
            _nameIsValid = true;
            _ignoreCannedChange = false;
        }

        public override void FillControlsToItem()
        {
            base.FillControlsToItem();

            var canned = (MyTuple<string, CannedExternalToolCall>) cannedControl.SelectedItem;
            _externalToolCall.TestCaseID = _testCase.ID;
            // The None entry stores canned ID 0.
            _externalToolCall.CannedExternalToolCallID = canned?.Item2?.ID ?? 0;
            _externalToolCall.StartupCode = startCodeControl.Text.Trim();
            _externalToolCall.ScriptIsCancellable = cancellableCheckEdit.Checked;
            _externalToolCall.KillExternalProgramOnCancel = killExternalOnCancelCheckEdit.Checked;

            var cca = canned?.Item2;
            if (cca != null)
            {
                var startupOriginal = (cca.StartupCode ?? string.Empty).Trim();
                var finishedOriginal = (cca.FinishedCode ?? string.Empty).Trim();
                var cancellableOriginal = cca.ScriptIsCancellable;
                var killExternalOnCancelOriginal = cca.KillExternalProgramOnCancel;

                var startupCurrent = (_externalToolCall.StartupCode ?? string.Empty).Trim();
                var finishedCurrent = (_externalToolCall.FinishedCode ?? string.Empty).Trim();
                var cancellableCurrent = _externalToolCall.ScriptIsCancellable;
                var killExternalOnCancelCurrent = _externalToolCall.KillExternalProgramOnCancel;

                // Edited is true when any of the four values differs from the canned template
                // after trimming, e.g. an extra trailing blank line alone does not count.
                _externalToolCall.Edited =
                    startupOriginal != startupCurrent
                    || finishedOriginal != finishedCurrent
                    || cancellableOriginal != cancellableCurrent
                    || killExternalOnCancelOriginal != killExternalOnCancelCurrent;
            }
            else
            {
                // A call without a canned template always counts as edited.
                _externalToolCall.Edited = true;
            }
        }

        private void checkInitialize()
        {
            if (_initialized)
            {
                return;
            }

            // Without a test case nothing is loaded and _initialized stays false, so a later
            // visibility change can retry.
            if (_testCase == null)
            {
                return;
            }

            _initialized = true;
            _externalToolCall = LoadExternalToolCall(_testCase);
            // The combo must be filled before FillItemToControls, which looks up the canned entry
            // by ID among its items.
            InitiallyFillLists();
            FillItemToControls();
        }
    }
}
