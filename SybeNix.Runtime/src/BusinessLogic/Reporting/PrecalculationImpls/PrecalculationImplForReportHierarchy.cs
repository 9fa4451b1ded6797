/*
 * Handles test cases, test case variants and requirement folders, documents and chapters, for
 * which only the hierarchy path is precalculated. Recalculate ignores every other area and runs
 * the base routine only when all bits of HierarchyPath are set in Areas.
 */
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting.PrecalculationImpls
{
	internal sealed class PrecalculationImplForReportHierarchy : PrecalculationImplBase
	{
		public PrecalculationImplForReportHierarchy(
			Project project,
			User user,
			Hierarchy.IHierarchy hierarchy,
			PreCalculationAreas areas,
			PrecalculationController controller)
			: base(project, user, hierarchy, areas, controller)
		{
		}

		public override void Recalculate(Cancelable cancelable)
		{
			if ((Areas & PreCalculationAreas.HierarchyPath) == PreCalculationAreas.HierarchyPath)
			{
				DoRecalcHierachyPath(Hierarchy, cancelable);
			}
		}
	}
}
