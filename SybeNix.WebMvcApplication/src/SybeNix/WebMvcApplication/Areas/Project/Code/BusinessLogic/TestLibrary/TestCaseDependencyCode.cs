/*
 * Result codes for test case dependencies; there are no aliases, so each name has its own value.
 */
using System.Linq.Expressions;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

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
