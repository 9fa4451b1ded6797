using SybeNix.Runtime.Code.Json;
using SybeNix.Runtime.Code.Managers.Module;
using SybeNix.Runtime.Code.Managers.Project;
using SybeNix.Runtime.Code.Managers.Repositories;
using SybeNix.Runtime.Code.Managers.Security;
using System.Linq.Expressions;
using SybeNixDbModel.Model;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// MaximumReached caps the number of dependencies a test case can have.
/// </summary>
public enum TestCaseDependencyCode
{
	Succeeded,
	FeatureDisabled,
	SourceNotFound,
	TargetNotFound,
	DependencyNotFound,
	TestUnitNotFound,
	Denied,
	MaximumReached,
	InvalidRelation,
	NoCandidates,
	InvalidDirection,
	InvalidRule
}
