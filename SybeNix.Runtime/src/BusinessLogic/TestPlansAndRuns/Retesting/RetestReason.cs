/*
 * Thirteen retest reasons numbered by declaration order, from 0 (TestContentChanged) to 12
 * (SourceUnavailable), so inserting a member shifts every later value.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting
{
	public enum RetestReason
	{
		TestContentChanged,
		RequirementsChanged,
		VariantChanged,
		PrerequisiteChanged,
		NotInReference,
		NotExecuted,
		MissingEvidence,
		Failed,
		NeedsRecheck,
		DependentOnChangedTest,
		RequiredPrerequisite,
		TemplateOutdated,
		SourceUnavailable,
	}
}
