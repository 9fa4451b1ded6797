/*
 * Turns a completed AI test-generation execution for a requirement into real test cases under a
 * chosen test unit, in two phases. ReviewAsync validates the candidates, finds duplicates and
 * returns a time-limited, protected SHA-256 fingerprint of everything shown to the user.
 * CommitAsync recomputes that fingerprint and proceeds only if it still matches. Commits are
 * serialized per Project instance with a semaphore and run inside a TestCaseMutationScope. Each
 * created test case stores a reference setting built from the execution id and candidate id, plus
 * a completed flag, so repeated commits reuse earlier rows instead of creating copies.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using RuntimeWebMain.AI.TestCaseGeneration;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Microsoft.Extensions.Logging;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Commit;

public sealed class GarravioRequirementTestGenerationCommitService
{
    /// <summary>
    /// Shared (not per-user) TestCase setting whose value is the string from CreateReference;
    /// FindExisting searches on it to make commits repeatable.
    /// </summary>
    internal const string ReferenceSettingsKey = "SybeNix.AI.RequirementTestGeneration.Reference";
    /// <summary>
    /// Set to false right after creation and to true only after Populate and provenance succeed, so
    /// a half-written test case is finished on the next attempt.
    /// </summary>
    internal const string CompletedSettingsKey = "SybeNix.AI.RequirementTestGeneration.Completed";
    /// <summary>
    /// ConditionalWeakTable compares keys by object identity, so only callers holding the same
    /// Project instance share a semaphore, and the entry lives as long as that instance.
    /// </summary>
    private static readonly ConditionalWeakTable<Project, System.Threading.SemaphoreSlim> ProjectLocks = new ();
    private readonly GarravioRequirementTestGenerationOrchestrator generation;
    private readonly ITimeLimitedDataProtector reviewProtector;
    private readonly ILogger<GarravioRequirementTestGenerationCommitService> reviewLogger;
    public GarravioRequirementTestGenerationCommitService(
        GarravioRequirementTestGenerationOrchestrator orchestrator,
        IDataProtectionProvider dataProtectionProvider,
        ILogger<GarravioRequirementTestGenerationCommitService> logger)
    {
        generation = orchestrator;
        // The purpose string isolates review proofs: payloads protected under any other purpose
        // fail to unprotect here.
        reviewProtector = dataProtectionProvider
            .CreateProtector("SybeNix.AI.RequirementTestGeneration.Review.v1")
            .ToTimeLimitedDataProtector();
        reviewLogger = logger;
    }

    /// <summary>
    /// Order matters: lock, snapshot, validation, fresh data, completed-retry shortcut, outdated
    /// and review-proof checks, input version check, then writes; the scope is completed only when
    /// every candidate succeeded.
    /// </summary>
    public async Task<RequirementTestGenerationCommitResult> CommitAsync(
        Guid executionId,
        RequirementTestGenerationCommitCommand command,
        string outputLanguage,
        Project project,
        User user,
        HttpContext httpContext,
        System.Threading.CancellationToken cancellationToken)
    {
        if (executionId == Guid.Empty)
        {
            throw Invalid();
        }
        // One writer per project at a time, so two commits of the same execution cannot both miss
        // FindExisting and create twin test cases.
        var gate = ProjectLocks.GetValue(project, _ => new System.Threading.SemaphoreSlim(1, 1));
        await gate.WaitAsync(cancellationToken);
        try
        {
            var snapshot = await generation.GetAsync(executionId, command.RequirementId, outputLanguage, project, user, httpContext, cancellationToken);
            if (snapshot.Status != AiExecutionStatus.Completed || snapshot.Generation == null)
            {
                throw new RequirementTestGenerationCommitException(RequirementTestGenerationCommitErrorCode.NotAvailable);
            }
            var candidates = RequirementTestGenerationCommitValidator.Validate(command, snapshot.Generation);
            using var transaction = new TestCaseMutationScope(project);
            // Clears cached data after the scope opens so FindExisting and the permission checks
            // read current rows rather than cached settings.
            project.DataQuerier.CacheManager?.InvalidateData();
            var requirement = ResolveRequirement(project, user, command.RequirementId);
            var target = ResolveTarget(project, user, command.TargetTestUnitId);
            var duplicates = ResolveDuplicates(project, user, candidates);
            // Checked before the outdated test on purpose: repeating a commit that already
            // finished returns its earlier results even if the requirement changed since.
            var retry = ResolveCompletedRetry(project, user, executionId, target, candidates, duplicates);
            if (retry != null)
            {
                return retry;
            }
            if (snapshot.IsOutdated)
            {
                throw new RequirementTestGenerationCommitException(RequirementTestGenerationCommitErrorCode.Outdated);
            }
            // Throws ReviewChanged unless the proof from ReviewAsync still matches the current
            // target, candidates and duplicates.
            RequireCurrentReview(command.ReviewFingerprint, executionId, project, user, requirement, snapshot, target, candidates, duplicates);
            // The requirement input is resolved again and its ObjectVersion compared ordinally
            // with the one the generation was bound to; a null result is also treated as outdated
            // unless the bound version is null too.
            var currentInput = new GarravioRequirementTestGenerationInputResolver(project, user).Resolve(requirement.ID, 5, outputLanguage, cancellationToken: cancellationToken);
            if (!string.Equals(currentInput?.ObjectVersion, snapshot.Binding.ObjectVersion, StringComparison.Ordinal))
            {
                throw new RequirementTestGenerationCommitException(RequirementTestGenerationCommitErrorCode.Outdated);
            }
            // ToArray runs every CommitOne now, inside the lock and scope, before Complete is
            // called; a deferred query would write after the scope had ended.
            var committed = candidates.Select(candidate =>
                    CommitOne(project, user, target, requirement, snapshot, candidate,
                        duplicates.GetValueOrDefault(candidate.CandidateId, Array.Empty<RuntimeWebMain.AI.TestCaseGeneration.RequirementTestGenerationDuplicateMatch>()).Count))
                .ToArray();
            // Only reached when all candidates committed; any exception above skips it.
            transaction.Complete();
            return new RequirementTestGenerationCommitResult(
                committed,
                duplicates.Values.Sum(matches => matches.Count));
        }
        finally
        {
            gate.Release();
        }
    }

    /// <summary>
    /// Returns a result only when every candidate already has a completed test case in the same
    /// target. For example, with 3 candidates of which 2 are completed and 1 is missing, it returns
    /// null and the full commit path runs: CommitOne reuses the 2 and creates the third. Items
    /// returned here always report created as false.
    /// </summary>
    private static RequirementTestGenerationCommitResult? ResolveCompletedRetry(
        Project project,
        User user,
        Guid executionId,
        TestUnit target,
        IReadOnlyList<RequirementTestGenerationValidatedCandidate> candidates,
        IReadOnlyDictionary<string, IReadOnlyList<RuntimeWebMain.AI.TestCaseGeneration.RequirementTestGenerationDuplicateMatch>> duplicates)
    {
        var committed = new List<RequirementTestGenerationCommittedItem>(candidates.Count);
        foreach (var candidate in candidates)
        {
            var existing = FindExisting(project, user, CreateReference(executionId, candidate.CandidateId));
            if (existing == null ||
                existing.TestUnitID != target.ID ||
                !ConvertHelper.ToBoolean(existing.DynamicSettings[CompletedSettingsKey]))
            {
                return null;
            }
            committed.Add(new RequirementTestGenerationCommittedItem(candidate.CandidateId, existing.ID, existing.Title ?? candidate.Title, false));
        }
        return new RequirementTestGenerationCommitResult(
            committed,
            duplicates.Values.Sum(matches => matches.Count));
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so the review clause is a single condition: review
    /// enabled, unreviewed items disallowed and the chapter not reviewed by at least one reviewer.
    /// Any failure surfaces as NotAvailable, without saying which check failed.
    /// </summary>
    private static ReqChapter ResolveRequirement(Project project, User user, int requirementId)
    {
        var requirement = project.RequirementsManager.GetChapterByID(requirementId);
        if (requirement == null ||
            !new ReqChapterTreeController(project, user).CanViewChapter(requirement) ||
            !new ReqChapterUserActionsController(project, user).CanCreateTestCases(requirement) ||
            project.Settings.ReviewSettings.EnableReview &&
            !project.Settings.ReviewSettings.AllowUsageOfUnreviewedItems &&
            requirement.ReviewState != ReviewItemState.ItemReviewedByAtLeastOneReviewer)
        {
            throw new RequirementTestGenerationCommitException(RequirementTestGenerationCommitErrorCode.NotAvailable);
        }
        return requirement;
    }

    /// <summary>
    /// A missing test unit, one the user cannot see, or one they cannot add test cases to all
    /// surface as NotAvailable.
    /// </summary>
    private static TestUnit ResolveTarget(Project project, User user, int targetTestUnitId)
    {
        var target = project.TestUnitManager.GetTestUnitByID(targetTestUnitId);
        if (target == null ||
            !new TestUnitTreeController(project, user).CanViewTestUnit(target) ||
            !new TestUnitUserActionsController(project, user).CanAddTestCase(target))
        {
            throw new RequirementTestGenerationCommitException(RequirementTestGenerationCommitErrorCode.NotAvailable);
        }
        return target;
    }

    /// <summary>
    /// Idempotent per candidate: the row is first created and flushed with the completed flag
    /// false, then filled in, then marked completed. If a failure occurs in between, the next
    /// attempt finds the row and fills it again.
    /// </summary>
    private static RequirementTestGenerationCommittedItem CommitOne(
        Project project,
        User user,
        TestUnit target,
        ReqChapter requirement,
        RequirementTestGenerationExecutionSnapshot snapshot,
        RequirementTestGenerationValidatedCandidate candidate,
        int duplicateCount)
    {
        var executionId = snapshot.ExecutionId;
        var reference = CreateReference(executionId, candidate.CandidateId);
        var existing = FindExisting(project, user, reference);
        var created = existing == null;
        // The reference is tied to the execution and candidate, so a row found under another test
        // unit means the target changed since the earlier commit.
        if (existing != null && existing.TestUnitID != target.ID)
        {
            throw new RequirementTestGenerationCommitException(RequirementTestGenerationCommitErrorCode.ReviewChanged);
        }
        if (existing == null)
        {
            existing = project.TestCaseManager.CreateNewTestCase();
            existing.TestUnit = target;
            existing.Title = candidate.Title;
            existing.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(existing.GetType());
            // The test case is stored before its settings are written and flushed.
            existing.Store();
            var settings = existing.DynamicSettings;
            settings[ReferenceSettingsKey] = reference;
            settings[CompletedSettingsKey] = false;
            settings.Flush();
        }
        var access = existing.DynamicSettings;
        if (!ConvertHelper.ToBoolean(access[CompletedSettingsKey]))
        {
            // Edit rights are checked only for rows left by an earlier attempt; a row created in
            // this call is covered by CanAddTestCase on the target.
            if (!created && !new TestCaseUserActionsController(project, user).CanEditTestCase(existing))
            {
                throw new RequirementTestGenerationCommitException(RequirementTestGenerationCommitErrorCode.NotAvailable);
            }
            Populate(existing, target, requirement, candidate);
            RequirementTestGenerationProvenance.Store(project, existing, user, snapshot, candidate, duplicateCount);
            access[CompletedSettingsKey] = true;
            access.Flush();
        }
        return new RequirementTestGenerationCommittedItem(candidate.CandidateId, existing.ID, existing.Title ?? candidate.Title, created);
    }

    /// <summary>
    /// Overwrites title and description, reuses the primary variant or creates one, and links the
    /// test case to the requirement. Preconditions ["A","B"] become "• A&lt;br /&gt;• B". Steps are
    /// numbered from 1 in both the actions and the expected results, so steps (Open, Opens) and
    /// (Save, Saved) give "1. Open&lt;br /&gt;2. Save" and "1. Opens&lt;br /&gt;2. Saved".
    /// </summary>
    private static void Populate(
        TestCase testCase,
        TestUnit target,
        ReqChapter requirement,
        RequirementTestGenerationValidatedCandidate candidate)
    {
        testCase.TestUnit = target;
        testCase.Title = candidate.Title;
        testCase.Description = ToSafeHtml(candidate.Description);
        testCase.Store();

        var variant = testCase.PrimaryVariant;
        if (DBObjectBase.IsNullOrEmpty(variant))
        {
            variant = testCase.Project.TestCaseManager.CreateNewTestCaseVariant();
            variant.TestCase = testCase;
            variant.IsPrimary = true;
        }
        // ToSafeHtml runs after the join, so the Environment.NewLine separators become <br /> too,
        // as do any line breaks inside a single value.
        variant.PrerequisitesDescriptionRaw = ToSafeHtml(string.Join(
            Environment.NewLine,
            candidate.Preconditions.Select(value => "• " + value)));
        variant.TestStepsDescriptionRaw = ToSafeHtml(string.Join(
            Environment.NewLine,
            candidate.Steps.Select((step, index) => $"{index + 1}. {step.Action}")));
        variant.ExpectedResultsDescriptionRaw = ToSafeHtml(string.Join(
            Environment.NewLine,
            candidate.Steps.Select((step, index) => $"{index + 1}. {step.ExpectedResult}")));
        variant.Store();

        new ChainingManager(testCase.Project).LinkChainElementToOtherChainElement(testCase, requirement);
    }

    /// <summary>
    /// Only non-user, non-computer TestCase settings that join to an existing TestCases row count,
    /// and the lowest ScopeElementID wins when several match. A value that converts to zero or less
    /// means no match.
    /// </summary>
    private static TestCase? FindExisting(Project project, User user, string reference)
    {
        var testCaseId = project.DataQuerier.ExecuteValue(
            """
			  SELECT TOP 1 S.[ScopeElementID]
			  FROM [Settings] AS S
			  INNER JOIN [TestCases] AS T ON T.[ID]=S.[ScopeElementID]
			  WHERE S.[Scope]='TestCase'
			    AND S.[Name]=@Name
			    AND S.[Value]=@Value
			    AND (S.[UserName] IS NULL OR S.[UserName]='')
			    AND (S.[ComputerName] IS NULL OR S.[ComputerName]='')
			  ORDER BY S.[ScopeElementID]
			  """,
            project.DataQuerier.CreateParameterCollection(
                project.DataQuerier.CreateParameter("@Name", ReferenceSettingsKey),
                project.DataQuerier.CreateParameter("@Value", reference)),
            new DataCacheInformation("Settings"));
        var id = ConvertHelper.ToInt32(testCaseId);
        if (id <= 0)
        {
            return null;
        }
        var testCase = project.TestCaseManager.GetTestCaseByID(id);
        // A match the user may not see raises NotAvailable instead of returning null, so a hidden
        // earlier result blocks creating a second one.
        if (testCase == null ||
            !new TestCaseTreeController(project, user).CanViewTestCase(testCase))
        {
            throw new RequirementTestGenerationCommitException(RequirementTestGenerationCommitErrorCode.NotAvailable);
        }
        return testCase;
    }

    /// <summary>
    /// The "N" format writes the Guid as 32 hex digits without hyphens, giving
    /// requirement-test-generation/v1:&lt;32 hex&gt;:&lt;candidateId&gt;.
    /// </summary>
    private static string CreateReference(Guid executionId, string candidateId) =>
        $"{"requirement-test-generation/v1"}:{executionId.ToString("N", CultureInfo.InvariantCulture)}:{candidateId}";

    /// <summary>
    /// Normalizes CRLF and lone CR to LF, HTML-encodes each line separately and joins the lines
    /// with &lt;br /&gt;. For example, "a&lt;b\r\nc" becomes "a&amp;lt;b&lt;br /&gt;c".
    /// </summary>
    private static string ToSafeHtml(string value) =>
        string.Join(
            "<br />",
            value.Replace("\r\n", "\n", StringComparison.Ordinal)
                .Replace('\r', '\n')
                .Split('\n')
                .Select(WebUtility.HtmlEncode));

    private static RequirementTestGenerationCommitException Invalid() =>
        new(RequirementTestGenerationCommitErrorCode.InvalidRequest);

    /// <summary>
    /// Read-only counterpart to CommitAsync: no lock, no mutation scope, no writes. The outdated
    /// check comes before the requirement and target are resolved.
    /// </summary>
    public async Task<RequirementTestGenerationReviewResult> ReviewAsync(
        Guid executionId,
        RequirementTestGenerationCommitCommand command,
        string outputLanguage,
        Project project,
        User user,
        HttpContext httpContext,
        System.Threading.CancellationToken cancellationToken)
    {
        if (executionId == Guid.Empty)
        {
            throw Invalid();
        }
        var snapshot = await generation.GetAsync(executionId, command.RequirementId, outputLanguage, project, user, httpContext, cancellationToken);
        if (snapshot.Status != AiExecutionStatus.Completed || snapshot.Generation == null)
        {
            throw new RequirementTestGenerationCommitException(RequirementTestGenerationCommitErrorCode.NotAvailable);
        }
        if (snapshot.IsOutdated)
        {
            throw new RequirementTestGenerationCommitException(RequirementTestGenerationCommitErrorCode.Outdated);
        }
        var requirement = ResolveRequirement(project, user, command.RequirementId);
        var target = ResolveTarget(project, user, command.TargetTestUnitId);
        // Confirmed is forced to true so validation can run before the user has confirmed;
        // CommitAsync validates the command exactly as it was sent.
        var candidates = RequirementTestGenerationCommitValidator.Validate(
            command with { Confirmed = true },
            snapshot.Generation);
        var duplicates = ResolveDuplicates(project, user, candidates);
        var fingerprint = FingerprintForReview(
            executionId,
            project.UniqueIDAsString,
            user.ID,
            requirement.ID,
            snapshot.Binding.ObjectVersion,
            target.ID,
            target.VisualPath,
            candidates,
            duplicates);
        // The proof expires 10 minutes after issue, and Unprotect in RequireCurrentReview enforces
        // that window.
        return new RequirementTestGenerationReviewResult(
            reviewProtector.Protect(fingerprint, TimeSpan.FromMinutes(10)),
            requirement.TitleIntelligent ?? string.Empty,
            candidates.Select(candidate => new RequirementTestGenerationReviewItem(
                    candidate.CandidateId,
                    candidate.Title,
                    duplicates.GetValueOrDefault(candidate.CandidateId, Array.Empty<RuntimeWebMain.AI.TestCaseGeneration.RequirementTestGenerationDuplicateMatch>())))
                .ToArray());
    }

    /// <summary>
    /// An empty proof, one longer than 2048 characters, a tampered or expired proof, or a
    /// fingerprint that differs from the current state all end in ReviewChanged. Exceptions other
    /// than CryptographicException or FormatException propagate unchanged.
    /// </summary>
    private void RequireCurrentReview(
        string? proof,
        Guid executionId,
        Project project,
        User user,
        ReqChapter requirement,
        RequirementTestGenerationExecutionSnapshot snapshot,
        TestUnit target,
        IReadOnlyList<RequirementTestGenerationValidatedCandidate> candidates,
        IReadOnlyDictionary<string, IReadOnlyList<RuntimeWebMain.AI.TestCaseGeneration.RequirementTestGenerationDuplicateMatch>> duplicates)
    {
        if (!string.IsNullOrWhiteSpace(proof) && proof.Length <= 2048)
        {
            try
            {
                var expected = reviewProtector.Unprotect(proof, out _);
                var current = FingerprintForReview(
                    executionId,
                    project.UniqueIDAsString,
                    user.ID,
                    requirement.ID,
                    snapshot.Binding.ObjectVersion,
                    target.ID,
                    target.VisualPath,
                    candidates,
                    duplicates);
                if (string.Equals(expected, current, StringComparison.Ordinal))
                {
                    return;
                }
            }
            catch (Exception exception) when (exception is CryptographicException or FormatException)
            {
                reviewLogger.LogDebug(exception, "An AI test case review proof was invalid or expired.");
            }
        }
        throw new RequirementTestGenerationCommitException(RequirementTestGenerationCommitErrorCode.ReviewChanged);
    }

    /// <summary>
    /// Serializes the review state as an anonymous object with properties in declaration order.
    /// Duplicate groups are sorted by candidate id (ordinal) and matches by TestCaseId, so
    /// dictionary enumeration order cannot change the hash. Candidates keep their list order, so
    /// reordering them does. Returns 64 uppercase hex characters.
    /// </summary>
    internal static string FingerprintForReview(
        Guid executionId,
        string projectReference,
        int reviewerId,
        int requirementId,
        string objectVersion,
        int targetTestUnitId,
        string targetPath,
        IReadOnlyList<RequirementTestGenerationValidatedCandidate> candidates,
        IReadOnlyDictionary<string, IReadOnlyList<RuntimeWebMain.AI.TestCaseGeneration.RequirementTestGenerationDuplicateMatch>> duplicates)
    {
        var stable = JsonSerializer.SerializeToUtf8Bytes(new
        {
            ExecutionId = executionId,
            ProjectReference = projectReference,
            ReviewerId = reviewerId,
            RequirementId = requirementId,
            ObjectVersion = objectVersion,
            TargetTestUnitId = targetTestUnitId,
            TargetPath = targetPath,
            Candidates = candidates,
            Duplicates = duplicates.OrderBy(pair => pair.Key, StringComparer.Ordinal)
                .Select(pair => new
                {
                    CandidateId = pair.Key,
                    Matches = pair.Value.OrderBy(match => match.TestCaseId)
                })
        });
        return Convert.ToHexString(SHA256.HashData(stable));
    }

    /// <summary>
    /// Candidates are passed to the resolver as pairs of candidate id and title.
    /// </summary>
    private static IReadOnlyDictionary<string, IReadOnlyList<RuntimeWebMain.AI.TestCaseGeneration.RequirementTestGenerationDuplicateMatch>> ResolveDuplicates(
        Project project,
        User user,
        IReadOnlyList<RequirementTestGenerationValidatedCandidate> candidates) =>
        GarravioRequirementTestGenerationDuplicateResolver.Resolve(
            project,
            user,
            candidates.Select(candidate => new KeyValuePair<string, string>(candidate.CandidateId, candidate.Title)));
}
