/*
 * Holds the outcome of a requirement-structure operation: a code, the affected item and whether
 * anything changed. Factories cover success and failure, and an init-only trash entry id can be
 * set alongside.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements
{
    public sealed record RequirementStructureResult<T>(RequirementStructureCode Code, T Item, bool WasChanged)
        where T : DBObjectBase
    {
        /// <summary>The outcome by its callers' name for WasChanged; no value counts as unchanged.</summary>
        internal RequirementStructureResult(RequirementStructureCode code, T item, bool? Changed)
            : this(code, item, Changed == true)
        {
        }

        /// <summary>
        /// A success counts as changed by default, so a caller that changed nothing must pass
        /// false.
        /// </summary>
        public static RequirementStructureResult<T> Success(T item, bool wasChanged = true) =>
            new(RequirementStructureCode.Succeeded, item, wasChanged);

        /// <summary>
        /// A failure carries no item and reports no change; only the code says why.
        /// </summary>
        public static RequirementStructureResult<T> Failure(RequirementStructureCode code) =>
            new(code, null, false);

        public Guid? TrashEntryId { get; init; }
    }
}
