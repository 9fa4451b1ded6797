namespace SybeNix.WebMain.UI.Bugtracker
{
    using System;
    using System.Collections;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using DevExpress.Web;

    using Ralvenor.VoyagerLibrary.Core.Common;

    using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
    using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
    using SybeNix.WebMain.Code.AppHost;
    using SybeNix.WebMain.Code.Base;

    /// <summary>
    /// Zeigt alle verfuegbaren Bugs.
    /// </summary>
    public class MultiBugTrackerItemControl : SybeNixUserControlBase
    {
        /// <summary>
        /// PlannedTestCaseResultItem Property
        /// z.B. Wird von der ErgebnisPage gesetzt.
        /// </summary>
        private PlannedTestCaseResultItem _plannedTestCaseResultItem;

        /// <summary>
        /// Panel mit dem Inhalt.
        /// </summary>
        protected ASPxPanel MultiBugContent;

        /// <summary>
        /// Inhalt des Panels.
        /// </summary>
        protected PanelContent PanelContent1;

        /// <summary>
        /// Button zum Hinzufügen eines Bugs.
        /// </summary>
        protected ASPxButton AddBugButton;

        /// <summary>
        /// Panel, wenn keine Einträge vorhanden sind.
        /// </summary>
        protected ASPxPanel NoItemPanel;

        /// <summary>
        /// Lokalisierter Text.
        /// </summary>
        protected Localize Localize1;

        /// <summary>
        /// Grid mit den Bugs.
        /// </summary>
        protected ASPxGridView BugsGridControl;

        /// <summary>
        /// Datenquelle der Bugs.
        /// </summary>
        protected ObjectDataSource BugsDataSource;

        /// <summary>
        /// Anzeige der Anzahl Bugs.
        /// </summary>
        protected ASPxLabel BugCountLabel;

        /// <summary>
        /// PlannedTestCaseResultItem Property
        /// z.B. Wird von der ErgebnisPage gesetzt.
        /// </summary>
        public PlannedTestCaseResultItem PlannedTestCaseResultItem
        {
            get
            {
                if (this._plannedTestCaseResultItem == null)
                {
                    this.invokeNeedPlannedTestCaseResultItem();
                }

                return this._plannedTestCaseResultItem;
            }

            set
            {
                this._plannedTestCaseResultItem = value;
            }
        }

        /// <summary>
        /// ReadOnly Property
        /// z.B. TRUE wenn wir am erneut Testen sind.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return !this.AddBugButton.Visible;
            }

            set
            {
                // Optionen bearbeiten setzen
                this.BugsGridControl.Columns["UpdateBugTicket"].Visible = this.AddBugButton.Visible = !value;
            }
        }

        /// <summary>
        /// Method Page_Load
        /// Standard ASP.NET Methode
        /// </summary>
        /// <param name="sender">Wer hat aufgerufen?</param>
        /// <param name="e">Welche Event Argumente</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                ScriptManager.RegisterClientScriptInclude(this, this.GetType(), "MultiBugTrackerItemControl", this.ResolveClientUrl("MultiBugTrackerItemControl.ascx.js.axd"));
            }
        }

        #region Datensource

        /// <summary>
        /// Method BugTrackerDataSource_Selecting
        /// Wird beim Laden der BugTracker aufgerufen. 
        /// Wir groesen InputParameters von Objecten.
        /// </summary>
        /// <param name="sender">Wer hat aufgerufen?</param>
        /// <param name="e">Welche Aufrufparameter.</param>
        protected void BugTrackerDataSource_Selecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
            if (this.IsPostBack)
            {
                IDictionary inputParameters = e.InputParameters;

                // TestCase Item
                inputParameters["ptcri"] = this.PlannedTestCaseResultItem;
            }
            else
            {
                e.Cancel = true;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// PlannedTestCaseResultItem
        /// Wird z.B. die Attribute von der ErgebnisPage gesetzt.
        /// </summary>
        public event EventHandler NeedPlannedTestCaseResultItem;

        #endregion

        #region Eigene Methods

        /// <summary>
        /// PlannedTestCaseResultItem
        /// Wird z.B. die Attribute von der ErgebnisPage gesetzt.
        /// </summary>
        /// <remarks>Lässt die Events feuern :-)</remarks>
        private void invokeNeedPlannedTestCaseResultItem()
        {
            EventHandler handler = this.NeedPlannedTestCaseResultItem;

            if (handler != null)
            {
                // Aufrufen
                handler(this, null);
            }
        }

        #endregion
    }
}
