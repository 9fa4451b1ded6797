using System;
using System.Linq;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    /// <summary>
    /// Defines the normalized dependency-insertion directions used by the test-case web API.
    /// </summary>
    public static class TestCaseDependencyDirections
    {
        /// <summary>
        /// The dependency should be inserted at the beginning of the target case' dependency list.
        /// </summary>
        public const string First = "first";

        /// <summary>
        /// The dependency should be inserted at the end of the target case' dependency list.
        /// </summary>
        public const string Last = "last";

        /// <summary>
        /// The dependency should be inserted immediately before the source case.
        /// </summary>
        public const string Up = "up";

        /// <summary>
        /// The dependency should be inserted immediately after the source case.
        /// </summary>
        public const string Down = "down";

        /// <summary>
        /// All supported direction values.
        /// </summary>
        public static readonly string[] All = { First, Last, Up, Down };

        /// <summary>
        /// Tries to normalize and validate a direction value.
        /// </summary>
        /// <param name="value">The raw direction value.</param>
        /// <param name="direction">The normalized direction value when successful.</param>
        /// <returns><c>true</c> when the value is supported; otherwise <c>false</c>.</returns>
        public static bool TryNormalize(string value, out string direction)
        {
            // Null input becomes an empty string, so it fails validation instead of throwing.
            // Trimming and lower-casing happen before the check, so " Up " normalizes to "up" and
            // is accepted. The out value is set even on failure and then holds the cleaned text,
            // not a valid direction.
            direction = (value ?? string.Empty).Trim().ToLowerInvariant();
            // The comparison is ordinal because the value is already lower-cased with the
            // invariant culture, and the constants are all lower-case. Any new constant must also
            // be lower-case and be added to All, or it can never match.
            return All.Contains(direction, StringComparer.Ordinal);
        }
    }

    /// <summary>
    /// Represents one dependency-access command result.
    /// </summary>
    /// <param name="Code">The resulting status code.</param>
    /// <param name="Source">The resolved source case when the lookup succeeded; otherwise <c>null</c>.</param>
    public sealed record TestCaseDependencyAccess(
        TestCaseDependencyCode Code,
        Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase Source)
    {
        /// <summary>
        /// Gets a value indicating whether the lookup succeeded.
        /// </summary>
        public bool IsSuccess => Code == TestCaseDependencyCode.Succeeded;

        /// <summary>
        /// Creates a successful dependency-access result.
        /// </summary>
        /// <param name="source">The resolved source case.</param>
        /// <returns>A successful result.</returns>
        public static TestCaseDependencyAccess Succeeded(Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase source)
        {
            // IsSuccess depends only on Code, so a success built here reports success even if
            // source is null.
            return new TestCaseDependencyAccess(TestCaseDependencyCode.Succeeded, source);
        }

        /// <summary>
        /// Creates a failed dependency-access result.
        /// </summary>
        /// <param name="code">The resulting failure code.</param>
        /// <returns>A failed result.</returns>
        public static TestCaseDependencyAccess Failed(TestCaseDependencyCode code)
        {
            // A failed access never carries a source, so callers must check IsSuccess or Code
            // before using Source.
            return new TestCaseDependencyAccess(code, null);
        }
    }

    /// <summary>
    /// Represents the result of resolving or mutating one dependency relation.
    /// </summary>
    /// <param name="Code">The resulting status code.</param>
    /// <param name="Source">The owning source case when resolved.</param>
    /// <param name="Target">The referenced target case when resolved.</param>
    /// <param name="Dependency">The referenced target case' dependency record when resolved.</param>
    /// <param name="IsChanged">A value indicating whether the operation changed the persisted state.</param>
    public sealed record TestCaseDependencyResult(
        TestCaseDependencyCode Code,
        Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase Source,
        Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase Target,
        Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseDependency Dependency,
        bool IsChanged)
    {
        /// <summary>
        /// Gets a value indicating whether the operation succeeded.
        /// </summary>
        public bool IsSuccess => Code == TestCaseDependencyCode.Succeeded;

        /// <summary>
        /// Creates a successful dependency result.
        /// </summary>
        /// <param name="source">The owning source case.</param>
        /// <param name="target">The referenced target case.</param>
        /// <param name="dependency">The referenced target case' dependency record.</param>
        /// <param name="changed">A value indicating whether persistence changed anything.</param>
        /// <returns>A successful result.</returns>
        public static TestCaseDependencyResult Succeeded(
            Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase source,
            Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase target,
            Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseDependency dependency,
            bool changed)
        {
            // The changed flag is passed through as given. A success with changed set to false
            // means the relation resolved but nothing was persisted, for example when the
            // dependency already existed.
            return new TestCaseDependencyResult(TestCaseDependencyCode.Succeeded, source, target, dependency, changed);
        }

        /// <summary>
        /// Creates a failed dependency result.
        /// </summary>
        /// <param name="code">The resulting failure code.</param>
        /// <returns>A failed result.</returns>
        public static TestCaseDependencyResult Failed(TestCaseDependencyCode code)
        {
            // Every reference field is null and IsChanged is false on failure. Callers must check
            // IsSuccess before dereferencing Source, Target or Dependency.
            return new TestCaseDependencyResult(code, null, null, null, false);
        }
    }

    /// <summary>
    /// Represents the result of dependency reordering.
    /// </summary>
    /// <param name="Code">The resulting status code.</param>
    /// <param name="Source">The owning source case when resolved.</param>
    /// <param name="Target">The referenced target case when resolved.</param>
    /// <param name="Dependency">The referenced target case' dependency record when resolved.</param>
    /// <param name="BeforeIndex">The dependency index before the operation.</param>
    /// <param name="AfterIndex">The dependency index after the operation.</param>
    /// <param name="IsChanged">A value indicating whether the dependency list changed.</param>
    public sealed record TestCaseDependencyReorderResult(
        TestCaseDependencyCode Code,
        Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase Source,
        Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase Target,
        Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseDependency Dependency,
        int BeforeIndex,
        int AfterIndex,
        bool IsChanged)
    {
        /// <summary>
        /// Gets a value indicating whether the operation succeeded.
        /// </summary>
        public bool IsSuccess => Code == TestCaseDependencyCode.Succeeded;

        /// <summary>
        /// Creates a successful reorder result.
        /// </summary>
        /// <param name="resolved">The resolved source-target dependency relation.</param>
        /// <param name="beforeIndex">The index before the operation.</param>
        /// <param name="afterIndex">The index after the operation.</param>
        /// <param name="changed">A value indicating whether persistence changed the list.</param>
        /// <returns>A successful result.</returns>
        public static TestCaseDependencyReorderResult Succeeded(
            TestCaseDependencyResult resolved,
            int beforeIndex,
            int afterIndex,
            bool changed)
        {
            // Source, Target and Dependency are copied from the resolved result, so this should be
            // called only with a successful resolution. A failed one would give a successful
            // reorder with null references.
            return new TestCaseDependencyReorderResult(
                TestCaseDependencyCode.Succeeded,
                resolved.Source,
                resolved.Target,
                resolved.Dependency,
                beforeIndex,
                afterIndex,
                changed);
        }

        /// <summary>
        /// Creates a failed reorder result.
        /// </summary>
        /// <param name="code">The resulting failure code.</param>
        /// <returns>A failed result.</returns>
        public static TestCaseDependencyReorderResult Failed(TestCaseDependencyCode code)
        {
            // Both indexes are -1 on failure, a value no real list position can take. Callers
            // reading BeforeIndex or AfterIndex without checking IsSuccess get -1 rather than a
            // valid position.
            return new TestCaseDependencyReorderResult(code, null, null, null, -1, -1, false);
        }
    }

    /// <summary>
    /// Represents the bulk replacement result for the legacy dependency array.
    /// </summary>
    /// <param name="Code">The resulting status code.</param>
    /// <param name="Source">The owning source case when resolved.</param>
    /// <param name="AddedCount">The number of newly created dependency rows.</param>
    /// <param name="SkippedCount">The number of legacy rows that did not resolve to a canonical same-unit case.</param>
    public sealed record TestCaseDependencyBulkResult(
        TestCaseDependencyCode Code,
        Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase Source,
        int AddedCount,
        int SkippedCount)
    {
        /// <summary>
        /// Gets a value indicating whether the operation succeeded.
        /// </summary>
        public bool IsSuccess => Code == TestCaseDependencyCode.Succeeded;

        /// <summary>
        /// Creates a successful bulk result.
        /// </summary>
        /// <param name="source">The owning source case.</param>
        /// <param name="addedCount">The number of newly created rows.</param>
        /// <param name="skippedCount">The number of skipped legacy rows.</param>
        /// <returns>A successful result.</returns>
        public static TestCaseDependencyBulkResult Succeeded(
            Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase source,
            int addedCount,
            int skippedCount)
        {
            // The counts are taken as given and not checked here. Rows that did not resolve to a
            // canonical same-unit case add to skippedCount instead of failing the whole operation.
            return new TestCaseDependencyBulkResult(TestCaseDependencyCode.Succeeded, source, addedCount, skippedCount);
        }

        /// <summary>
        /// Creates a failed bulk result.
        /// </summary>
        /// <param name="code">The resulting failure code.</param>
        /// <returns>A failed result.</returns>
        public static TestCaseDependencyBulkResult Failed(TestCaseDependencyCode code)
        {
            // On failure both counts are zero, so a zero count alone does not tell a failure from
            // a successful replacement that added nothing. Check Code to tell them apart.
            return new TestCaseDependencyBulkResult(code, null, 0, 0);
        }
    }
}
