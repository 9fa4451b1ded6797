/*
 * Groups a database item, its reviewable interface and a kind string into one immutable value.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;

/// <summary>
/// Being a record struct, equality compares Item, Reviewable and Kind member by member.
/// </summary>
public readonly record struct ReviewWorkflowResolvedTarget(
    DBObjectBase Item,
    IReviewable Reviewable,
    string Kind);
