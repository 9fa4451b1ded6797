/*
 * Links issues that already exist in the bug tracker to a local object. Import walks the issues in
 * order. For each one, doProcessIssue creates and stores a local bug tracker item, chains it to
 * the owning object and posts a note back to the bug tracker. The project given to the constructor
 * supplies the item manager, the property grid provider and the link generator for the note, while
 * chaining uses the owner's own project.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using BugTrackerApi.Common.Params;

namespace SybeNix.Main.BugTracker.LinkingToExistingBugTrackerItems
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    public class BugTrackerImportLinkController
    {
        /// <summary>
        /// Project that new items are created in; set once by the constructor.
        /// </summary>
        private Project project;

        public BugTrackerImportLinkController(Project project)
        {
            this.project = project;
        }

        public BugTrackerImportLinkResult Import(BugTrackerImportLinkInformation importInformation, Cancelable cancelable)
        {

            BugTrackerImportLinkResult result = new BugTrackerImportLinkResult();

            foreach (BugTrackerApi.Common.Objects.DorbevanIssue issue in importInformation.Issues)
            {
                // Cancellation is checked before each issue, so a cancel lands between issues and
                // items already created stay in place.
                CancelHelper.CheckThrowCancel(cancelable);
                doProcessIssue(issue, importInformation.BugTrackerAware, importInformation.DorbevanProjectID);
                // The count goes up only after an issue is fully processed; an empty issue list
                // returns a result with a count of 0.
                result.LinkedIssuesCount++;
            }

            return result;
        }

        private void doProcessIssue(BugTrackerApi.Common.Objects.DorbevanIssue issue, Runtime.Code.BusinessLogic.BugTracker.IBugTrackerAware bugTrackerAware, int dorbevanProjectID)
        {
            BugTrackerItem bugTrackerItem =
                new Runtime.Code.BusinessLogic.BugTracker.BugTrackerItemManager(this.project).CreateNewBugTrackerItem();

            // The converted ID is also sent as BugID in the note below, so both sides refer to the
            // same issue number.
            bugTrackerItem.IssueID = ConvertHelper.ToInt32(issue.IssueID);
            bugTrackerItem.AlternativeIssueID = issue.AlternativeIssueID;
            
            bugTrackerItem.OwnerObject = bugTrackerAware;
            
            bugTrackerItem.State = issue.State;
            bugTrackerItem.Store();
            
            new Runtime.Code.BusinessLogic.Chaining.ChainingManager(bugTrackerAware.Project).LinkChainElementToOtherChainElement(bugTrackerItem, bugTrackerAware);

            // The cast throws if the module returns a provider of any other type.
            ProjectPropertyGridProvider pg = (ProjectPropertyGridProvider)MainHost.Current.BugTrackerModule.GetPropertyGridProvider(project);

            pg.BugTrackerApi.AddNote(
                new NoteAddInformation()
                {
                    ProjectID = dorbevanProjectID,
                    BugID = bugTrackerItem.IssueID,
                    Note = BugTrackerModuleBase.MakeNote(bugTrackerAware, this.project.Context.Host.LinkToDBObjectGenerator)
                });
        }
    }
}
