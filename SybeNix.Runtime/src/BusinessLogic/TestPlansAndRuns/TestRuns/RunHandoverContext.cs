/*
 * Record grouping a run's id, title, revision, recipients and handover history, with both lists
 * exposed as read-only.
 */
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

public sealed record RunHandoverContext(
    int RunId,
    string Title,
    int Revision,
    IReadOnlyList<RunHandoverRecipient> Recipients,
    IReadOnlyList<RunHandoverEntry> History);
