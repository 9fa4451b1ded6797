/*
 * Immutable record holding a saved lens with its owner, project, visibility, title, query plan and
 * display mode, plus a version ID and timestamps.
 */
using System;
using RuntimeWebMain.AI.ProjectKnowledge;

namespace RuntimeWebMain.AI.QualityLenses;

public sealed record QualityLensDefinition(Guid LensId, string ContractVersion, string ProjectReference,
    string OwnerUserReference, QualityLensVisibility Visibility, string Title, ProjectKnowledgeQueryPlan Plan,
        QualityLensDisplayMode DisplayMode, Guid VersionId, DateTime CreatedUtc, DateTime ModifiedUtc);
