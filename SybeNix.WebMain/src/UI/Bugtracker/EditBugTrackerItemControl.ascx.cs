/*
 * Shows a popup of bug-tracker field editors built from the current project's settings, and
 * answers client callbacks that either prefill those fields or save them as a new or updated
 * bug-tracker item. Page_Init binds the repeater of field rows, and the callback handler then
 * walks those rows through CoreLoad ("load") or CoreStore ("store"). The planned test case result
 * the bug belongs to is fetched lazily by raising NeedPlannedTestCaseResultItem, so the host must
 * answer that event or set the property before a callback arrives.
 */
using System;
using DevExpress.Web;
using System.Linq;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMain.Code.RepeaterItems.BugTracker;
using ValCol = SybeNix.Runtime.Code.BusinessLogic.Attachments.AttachmentCollection;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.WebMain.Code;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.AppHost;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;


namespace SybeNix.WebMain.UI.Bugtracker
{
    public partial class EditBugTrackerItemControl : SybeNixUserControlBase
    {
        /// <summary>
        /// Gives the host page access to the popup's client-side CloseUp script, so it can run its
        /// own JavaScript when the dialog closes.
        /// </summary>
        public string DialogClosed
        {
            get { return EditBugTrackerItemDialog.ClientSideEvents.CloseUp; }
            set { EditBugTrackerItemDialog.ClientSideEvents.CloseUp = value; }
        }

        private PlannedTestCaseResultItem _plannedTestCaseResultItem;
        /// <summary>
        /// When no item is set, the getter raises NeedPlannedTestCaseResultItem and returns
        /// whatever a subscriber assigned, or null if none did; the callback handler dereferences
        /// the result directly.
        /// </summary>
        public PlannedTestCaseResultItem PlannedTestCaseResultItem
        {
            get
            {
                if (_plannedTestCaseResultItem == null)
                {
                    InvokeNeedPlannedTestCaseResultItem();
                }
                return _plannedTestCaseResultItem;
            }
            set
            {
                _plannedTestCaseResultItem = value;
            }
        }
        public event EventHandler NeedPlannedTestCaseResultItem;

        /// <summary>
        /// Binding the field rows at Init gives the later callback handling the InfoValue controls
        /// it searches.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            CheckCreateFields();
        }


        private void CheckCreateFields()
        {
            if (WebFormsHost.Current.CurrentProject != null)
            {
                // Binding happens only while the repeater is empty, so repeated calls do not
                // rebuild or duplicate the rows.
                if (BugtrackerInfoList.Items.Count <= 0)
                {
                    var provider = (ProjectPropertyGridProvider) WebFormsHost.Current.BugTrackerModule.GetPropertyGridProvider(WebFormsHost.Current.CurrentProject);
                    // Produces one repeater row per field info the project's provider reports.
                    BugtrackerInfoList.DataSource = provider.BugEnteringFieldInfos.Select(info => new BugEnteringFieldInfoRepeaterItem() { Item = info }).ToList();
                    BugtrackerInfoList.DataBind();
                }
            }
            else
            {
                LogCentral.Current.LogError("EditBugTrackerItemControl.aspx.cs - checkCreateFields() - Host.Current.CurrentProject is null");
            }

        }

        private void InvokeNeedPlannedTestCaseResultItem()
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler; the event is raised with null EventArgs.
            var handler = NeedPlannedTestCaseResultItem;
            if (handler != null) handler(this, null);
        }

        /// <summary>
        /// Only the Summary and Description rows are touched. Summary is filled for new items and
        /// hidden otherwise, matching the update path, which sends no summary.
        /// </summary>
        void CoreLoad(string summary, string description, bool isNew)
        {
            foreach (var item in BugtrackerInfoList.Items.Cast<RepeaterItem>())
            {
                var cnt = Page.FindControlExtended(item, "InfoValue") as BugTrackerDynamicItemControl;
                if (cnt != null)
                {
                    if (cnt.FieldType == SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties.FieldType.Summary)
                    {
                        if
                            (isNew) cnt.Value = summary;
                        else cnt.Visible = false;
                    }
                    if (cnt.FieldType == SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties.FieldType.Description) cnt.Value = description;
                }
            }
        }

        /// <summary>
        /// Starts from the provider's stored advanced settings, or an empty dictionary when there
        /// are none.
        /// </summary>
        void CoreStore(PlannedTestCaseResultItem plannedTestCaseResultItem, string summary, string description, ValCol attachments, bool isNew, bool directly, int issueId)
        {
            var provider = (PlannedTestCaseResultItemPropertyGridProvider) WebFormsHost.Current.BugTrackerModule.GetPropertyGridProvider(plannedTestCaseResultItem);
            var advancedData = provider.LookupBugTrackerAdvancedSettings();
            if (advancedData == null) advancedData = new Dictionary<string, string>();

            // When not storing directly, the form wins. Summary and Description rows replace the
            // passed values, and every other row is written under its SymbolicName, overriding a
            // stored default. For example, stored {"Priority":"Low"} plus a Priority row holding
            // "High" sends "High".
            if (!directly)
            {
                foreach (var item in BugtrackerInfoList.Items.Cast<RepeaterItem>())
                {
                    var cnt = Page.FindControlExtended(item, "InfoValue") as BugTrackerDynamicItemControl;
                    if (cnt != null)
                    {
                        if (cnt.FieldType == SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties.FieldType.Summary) summary = cnt.Value;
                        else if (cnt.FieldType == SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties.FieldType.Description) description = cnt.Value;
                        else advancedData[cnt.SymbolicName] = cnt.Value;
                    }
                }
            }

            // A new item is added with its summary; otherwise the item with issueId is updated
            // with only description, attachments and advanced data.
            if (isNew) WebFormsHost.Current.BugTrackerModule.DoAddBugTrackerItem(plannedTestCaseResultItem, summary, description, attachments, advancedData);
            else WebFormsHost.Current.BugTrackerModule.DoUpdateBugTrackerItem(plannedTestCaseResultItem, issueId, description, attachments, advancedData);
        }

        /// <summary>
        /// Expects a JSON parameter with "command" and a "data" object holding Description, IsNew,
        /// Directly and IssueId. Commands other than "load" and "store" do nothing.
        /// </summary>
        protected void OnDynamicContentPopUpCallbackPanelCallback(object sender, CallbackEventArgsBase e)
        {
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            dynamic data = serializer.DeserializeObject(e.Parameter);
            if (data["command"] == "load")
            {
                var description = ConvertHelper.ToString(data["data"]["Description"]);

                // Remove all tags like <img src="imageassesserror.aspx?imageid=884820" />
                // -> when an attachment is newly added it is not any more persisted so we cannot have the image -> remove these image tags
                description = SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(description));


                // Passes true as the fallback, so the new-item path is the default.
                var isnew = ConvertHelper.ToBoolean(data["data"]["IsNew"], true);

                // The summary is prefilled from the planned test case's TitleIntelligent.
                CoreLoad(PlannedTestCaseResultItem.PlannedTestCase.TitleIntelligent, description, isnew);
            }
            if (data["command"] == "store")
            {
                var description = ConvertHelper.ToString(data["data"]["Description"]);

                // Remove all tags like <img src="imageassesserror.aspx?imageid=884820" />
                // -> when an attachment is newly added it is not any more persisted so we cannot have the image -> remove these image tags
                description = SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(description));

                var isnew = ConvertHelper.ToBoolean(data["data"]["IsNew"], true);
                var directly = ConvertHelper.ToBoolean(data["data"]["Directly"], true);
                // The fallback is 0; the issue id matters only for updates.
                var issueId = ConvertHelper.ToInt32(data["data"]["IssueId"], 0);

                // Passes a fresh, empty attachment collection, so this path sends no attachments.
                CoreStore(PlannedTestCaseResultItem, PlannedTestCaseResultItem.PlannedTestCase.TitleIntelligent, description, new ValCol(), isnew, directly, issueId);
            }
        }
    }
}
