using System;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Filtering
{
    public partial class FilterManager : DBObjectsManagerBase
    {
        private TreeFilterInformation _noFilter;

        public FilterManager(Project project)
            : base(project)
        {
        }

        /// <summary>
        /// Keeps every test run of a plan or environment; a user without a stored tree filter
        /// works with this one.
        /// </summary>
        public TreeFilterInformation NoFilter => _noFilter ??= new TreeFilterInformation
        {
            Project = Project,
            ObjectID = nameof(NoFilter),
            FilterQuerier = (testPlanOrTestEnvironment, filter) => TreeFilterInformation.GetAllTestRuns(testPlanOrTestEnvironment)
        };

        /// <summary>
        /// The tree filters a user can switch to. The project defines none, so the list is empty
        /// and the tree shows every run through NoFilter.
        /// </summary>
        public TreeFilterInformationCollection AllTreeFilter => new TreeFilterInformationCollection();

        /// <summary>
        /// Null when no filter of AllTreeFilter has the id; ids compare without regard to case.
        /// </summary>
        public TreeFilterInformation GetFilterByObjectID(string objectID)
        {
            return AllTreeFilter.FirstOrDefault(filter => string.Equals(filter.ObjectID, objectID, StringComparison.OrdinalIgnoreCase));
        }
    }
}
