/*
 * Connects a planned test case result to the current host's bug tracker module. One method lists
 * the result's existing bug tracker items as repeater items. The other files a new ticket. It
 * first extracts a default summary, description and attachments from the result. Unless the
 * project asks for a form, it replaces the caller's values with those defaults and the result's
 * advanced settings, then adds the item.
 */
using System.Collections.Generic;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.RepeaterItems.Base;
using SybeNix.WebMain.Code.RepeaterItems.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.WebMain.Code.BusinessLogic
{
    public static class MultiBugTrackerController
    {
        public static MultiBugTrackerRepeaterItem[] SelectBugTrackerItems(PlannedTestCaseResultItem ptcri)
        {
            if (ptcri == null)
            {
                // Null input gives null here, while SelectAttachments in AttachmentsController
                // gives an empty collection.
                return null;
            }

            BugTrackerItemCollection bugTrackerItems = WebFormsHost.Current.BugTrackerModule.BugTrackerItemManager.GetBugTrackerItemsForObject(ptcri);
            MultiBugTrackerRepeaterItem[] p2 = MultiBugTrackerRepeaterItem.GetItems(bugTrackerItems);
            return p2;
        }

        public static void CreateNewBugTicket(
            PlannedTestCaseResultItem plannedTestCaseResultItem,
            string summary,
            string description,
            Dictionary<string, string> adv)
        {
            if (plannedTestCaseResultItem == null)
            {
                return; 
            }

            // This is a direct cast, so it throws InvalidCastException if the module returns
            // another provider type.
            var plannedTestCaseResultItemPropertyGridProvider = (PlannedTestCaseResultItemPropertyGridProvider)WebFormsHost.Current.BugTrackerModule.GetPropertyGridProvider(plannedTestCaseResultItem);
            
            string summaryPtcri;
            string descriptionPtcri;
            Runtime.Code.BusinessLogic.Attachments.AttachmentCollection atachsPtci;
            // Attachments always come from this extraction; the caller has no way to supply them.
            WebFormsHost.Current.BugTrackerModule.ExtractInformation(
                plannedTestCaseResultItem,
                out summaryPtcri,
                out descriptionPtcri,
                out atachsPtci);

            var projectPropertyGridProvider = (ProjectPropertyGridProvider) WebFormsHost.Current.BugTrackerModule.GetPropertyGridProvider(plannedTestCaseResultItem.Project);

            var advanced = plannedTestCaseResultItemPropertyGridProvider.LookupBugTrackerAdvancedSettings();
            // When the project's form setting is off, the caller's summary, description and adv
            // are discarded in favour of the extracted values.
            if (!projectPropertyGridProvider.BugTrackerUseFormToEnterBug)
            {
                summary = summaryPtcri;
                description = descriptionPtcri;
                adv = advanced;
            }

            WebFormsHost.Current.BugTrackerModule.DoAddBugTrackerItem
                (plannedTestCaseResultItem,
                summary,
                description,
                atachsPtci,
                adv);

        }
    }
}
