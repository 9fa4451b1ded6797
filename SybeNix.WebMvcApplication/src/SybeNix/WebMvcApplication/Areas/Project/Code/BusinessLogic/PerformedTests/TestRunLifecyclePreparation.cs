/*
 * Immutable records carry the data for a test run lifecycle step: metadata and clone inputs,
 * counts of affected items, and a bundle joining them with the test run, a code and an operation.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// WebState is optional and is null when left out.
/// </summary>
public sealed record TestRunMetadataRequest(
	int TestRunId,
	string Title,
	string Environment,
	DateTime? DateStarted,
	DateTime? DateFinished,
	DateTime? ValidFrom,
	DateTime? ValidTo,
	TestRunState? WebState = null);

public sealed record TestRunCloneRequest(
	int TestRunId,
	string Title,
	string Environment,
	TestRunCloneMode CloneMode);

/// <summary>
/// Planned counts are held apart from separate effective clone counts.
/// </summary>
public sealed record TestRunLifecycleImpact(
	int PlannedUnitCount,
	int PlannedCaseCount,
	int VariantCount,
	int ResultCount,
	int EffectiveCloneUnitCount,
	int EffectiveCloneCaseCount,
	int EffectiveCloneVariantCount);

public sealed record TestRunLifecyclePreparation(
	TestRunLifecycleCode Code,
	TestRunLifecycleOperation Operation,
	TestRun TestRun,
	TestRunMetadataRequest MetadataRequest,
	TestRunCloneRequest CloneRequest,
	TestRunLifecycleImpact Impact);
