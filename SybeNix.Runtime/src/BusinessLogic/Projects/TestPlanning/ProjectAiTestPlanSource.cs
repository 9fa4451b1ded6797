/*
 * Positional record for a source with a kind, reference, title and UTC observation time.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.TestPlanning;

public sealed record ProjectAiTestPlanSource(
    ProjectAiTestPlanSourceKind Kind,
    string Reference,
    string Title,
    DateTime ObservedUtc);
