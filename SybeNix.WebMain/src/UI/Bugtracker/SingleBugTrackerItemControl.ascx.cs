namespace SybeNix.WebMain.UI.Bugtracker
{
    using System;

    using DevExpress.Web;

    using Ralvenor.VoyagerLibrary.Core.Common;

    using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
    using SybeNix.WebMain.Code.AppHost;
    using SybeNix.WebMain.Code.Base;

    /// <summary>
    /// Editor für einen Bug-Eintrag.
    /// </summary>
    /// <remarks>Referenz: Attribute siehe auch Code Beh.</remarks>
    public class SingleBugTrackerItemControl : SybeNixUserControlBase, ISinglePlannedTestCaseResultItemControl
    {
        /// <summary>
        /// Checkbox zum Anlegen im Bugtracker.
        /// </summary>
        protected ASPxCheckBox AddToBugTrackerCheckBox;

        /// <summary>
        /// Textbox mit der Bugtracker-ID.
        /// </summary>
        protected ASPxTextBox bugTrackerIDTextBox;

        /// <summary>
        /// Button zum Öffnen des Bug-Tickets.
        /// </summary>
        protected ASPxButton goToBugTicketButton;

        /// <summary>
        /// Button zum Öffnen des Bug-Ziel-Menüs.
        /// </summary>
        protected ASPxButton openBugTargetPopUpMenuButton;

        /// <summary>
        /// Popup-Menü der Bug-Ziele.
        /// </summary>
        protected ASPxPopupMenu BugTargetPopUpMenu;

        #region ISinglePlannedTestCaseResultItemControl Members

        /// <summary>
        /// ReadOnly Property
        /// z.B. TRUE wenn wir am erneut Testen sind.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return !this.AddToBugTrackerCheckBox.ClientVisible;
            }

            set
            {
                this.AddToBugTrackerCheckBox.ClientVisible = !value;
            }
        }

        /// <summary>
        /// WantAutomaticallyAddToBugTracker
        /// True, wenn Fehlerhafte TestFälle automatisch im Bugtrackersystem angelegt sollen.
        /// </summary>
        public bool WantAutomaticallyAddToBugTracker
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// BugTrackerID Property
        /// (d.h. in MantisBugTracker die IssueId)
        /// </summary>
        public int BugTrackerID
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Initialisiert das View.
        /// </summary>
        /// <param name="ptcri">Welches plannedTestCaseResultItem.</param>
        public void Initialize(IBugTrackerAware ptcri)
        {
            if (WebFormsHost.Current.BugTrackerModule.IsEnabled && !WebFormsHost.Current.BugTrackerModule.AllowMultipleBugsPerTestCase)
            {
                BugTrackerItem bti = WebFormsHost.Current.BugTrackerModule.BugTrackerItemManager.GetBugTrackerItemsForObject(ptcri).GetFirstOrDefault();

                if (bti != null && !bti.IsEmpty)
                {
                    bugTrackerIDTextBox.Text = bti.AlternativeIssueIDIntelligent;
                }
            }
        }

        #endregion
    }
}
