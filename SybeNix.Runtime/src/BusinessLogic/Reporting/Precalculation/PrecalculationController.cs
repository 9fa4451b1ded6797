/*
 * Entry point for recomputing stored report values for one hierarchy item and the requested areas,
 * using the project and user given at construction.
 */
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting.PrecalculationImpls;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation
{
	public sealed class PrecalculationController
	{
		private readonly Project _project;
		private readonly User _user;

		public PrecalculationController(Project project, User user)
		{
			_project = project;
			_user = user;
		}

		public void Recalculate(IHierarchy item, PreCalculationAreas areas, Cancelable cancelable)
		{
			// The factory picks the implementation from the item and areas. The controller passes
			// itself along, and Recalculate runs at once.
			var impl = PrecalculationImplFactory.CreateInstance(_project, _user, item, areas, this);
			impl.Recalculate(cancelable);
		}
	}
}
