/*
 * Dependency operations; Removal is an alias of Delete.
 */
using System.Linq.Expressions;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public enum TestCaseDependencyOperation
{
	Create,
	Delete,
	Removal = Delete
}
