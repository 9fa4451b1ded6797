/*
 * Edits one review-trigger email record that the caller passes to Initialize before showing the
 * form. On Load, the form restores its saved window state, centers itself on its parent, calls
 * InitiallyFillLists, copies the record into the controls and refreshes the UI. Each subject or
 * content edit re-runs UpdateUI. Clicking OK writes the controls back into the same record object,
 * and closing saves the window state.
 */
using System;
using DevExpress.Utils;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using ExtendedControlsLibrary;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Review;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Main.Helper.Base;

namespace SybeNix.Main.Project.Settings
{
    public partial class ReviewEMailTextEditForm : ExtendedFormBase
    {
        /// <summary>
        /// Set by Initialize and read by both fill methods, so it must be set before Load runs.
        /// </summary>
        private ReviewTriggerEMailInfo _emailInfo;

        public ReviewEMailTextEditForm()
        {
            InitializeComponent();

            // The state combos are bound to ReviewItemState only at run time, so the designer can
            // still open the form.
            if (!DesignModeHelper.IsDesignMode)
            {
                fromStateControl.Initialize(typeof (ReviewItemState), null);
                toStateControl.Initialize(typeof (ReviewItemState), null);
            }
        }

        public void Initialize(ReviewTriggerEMailInfo emailInfo)
        {
            _emailInfo = emailInfo;
        }

        /// <summary>
        /// Controls werden mit Inhalt des Eintrags gefüllt.
        /// </summary>
        protected override void FillItemToControls()
        {
            base.FillItemToControls();

            fromStateControl.SelectedValue = _emailInfo.FromState;
            toStateControl.SelectedValue = _emailInfo.ToState;
            subjectControl.Text = _emailInfo.Subject;
            contentControl.Text = _emailInfo.Content;
        }

        /// <summary>
        /// Item wird mit Inhalt der Controls gefüllt.
        /// </summary>
        protected override void FillControlsToItem()
        {
            base.FillControlsToItem();
            
            // The unboxing casts need both combos to hold a ReviewItemState value when OK is
            // clicked.
            _emailInfo.FromState = (ReviewItemState) fromStateControl.SelectedValue;
            _emailInfo.ToState = (ReviewItemState) toStateControl.SelectedValue;
            // Text is stored trimmed, so "  Hi " is saved as "Hi", matching the blank check in
            // UpdateUI.
            _emailInfo.Subject = subjectControl.Text.Trim();
            _emailInfo.Content = contentControl.Text.Trim();
        }

        /// <summary>
        /// Aktualisieren der UI-Darstellung.
        /// </summary>
        public override void UpdateUI()
        {
            base.UpdateUI();
            // Example: subject "Report" with content "   " trims to length 0, so OK stays
            // disabled.
            OKButton.Enabled = subjectControl.Text.Trim().Length > 0 && contentControl.Text.Trim().Length > 0;
        }

        /// <summary>
        /// OK gedrückt.
        /// </summary>
        private void OKButton_Click(object sender, System.EventArgs e)
        {
            // Cancel does not call this, so the record changes only when OK is clicked.
            FillControlsToItem();
        }


        /// <summary>
        /// Öffnen-Event.
        /// </summary>
        private void EMailTextEditForm_Load(object sender, System.EventArgs e)
        {
            if (DesignModeHelper.IsDesignMode)
                return;

            WinFormsPersistanceHelper.RestoreState(this);
            // Centering runs after the restore, so the form opens centered on its parent.
            CenterToParent();

            this.InitiallyFillLists();
            // Controls are filled before UpdateUI, so OK's enabled state reflects the loaded
            // subject and content.
            FillItemToControls();
            UpdateUI();
        }

        /// <summary>
        /// Schließen-Event.
        /// </summary>
        private void EMailTextEditForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            WinFormsPersistanceHelper.SaveState(this);
        }

        /// <summary>
        /// Vordergrund.
        /// </summary>
        private void EMailTextEditForm_Shown(object sender, EventArgs e)
        {
            subjectControl.Focus();
        }

        /// <summary>
        /// Contentänderung.
        /// </summary>
        private void ContentControl_EditValueChanged(object sender, EventArgs e)
        {
            // Each content edit re-checks whether OK may be enabled.
            UpdateUI();
        }

        /// <summary>
        /// Subjektänderung.
        /// </summary>
        private void SubjectControl_EditValueChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }
    }
}
