/*
 * Records, once per test case, who accepted an AI-generated test case, when generation finished,
 * when it was accepted, whether the reviewer edited the generated text, and how many possible
 * duplicates were flagged. The record is stored as JSON in the test case's dynamic settings under
 * a single key. Store compares the committed candidate with the generated one after normalizing
 * line endings, then writes and flushes the record. Read checks the reader's access, then parses
 * and validates the stored record. It exposes the requirement ID and title only when the reader
 * may view that requirement chapter.
 */
using System.Text.Json;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Commit;

public sealed record RequirementTestGenerationReview(
    int ReviewerId, string ReviewerName, DateTime GeneratedUtc, DateTime AcceptedUtc,
    bool Modified, int PossibleDuplicateCount, int? RequirementId, string? RequirementTitle);

public static class RequirementTestGenerationProvenance
{
    internal const string SettingsKey = "SybeNix.AI.RequirementTestGeneration.Review";

    internal static void Store(Project project, TestCase testCase, User reviewer,
        RequirementTestGenerationExecutionSnapshot snapshot,
        RequirementTestGenerationValidatedCandidate candidate, int duplicateCount)
    {
        var settings = testCase.DynamicSettings;
        // A non-empty value means a record already exists, so the first acceptance wins and later
        // calls leave it unchanged.
        if (!string.IsNullOrEmpty(Convert.ToString(settings[SettingsKey])))
            return;
        // Single throws if the snapshot holds no candidate with this ID, or more than one.
        var generated = snapshot.Generation.Candidates.Single(item =>
            item.CandidateId == candidate.CandidateId);
        // Example: a generated title "Login\r\n" normalizes to "Login", so a committed "Login"
        // does not count as modified.
        var modified = candidate.Title != VisibleText(generated.Title)
            || candidate.Description != VisibleText(generated.Description)
            || !candidate.Preconditions.SequenceEqual(
                generated.Preconditions.Select(VisibleText))
            || !candidate.Steps.SequenceEqual(generated.Steps.Select(step =>
                new RequirementTestGenerationCommitStepCommand(
                    VisibleText(step.Action), VisibleText(step.ExpectedResult))));
        var reviewerName = reviewer.NameIntelli ?? string.Empty;
        // Cuts the name to 240 chars, or to 239 when char 239 is a high surrogate, so a surrogate
        // pair is not split.
        if (reviewerName.Length > 240) reviewerName = reviewerName[..(char.IsHighSurrogate(reviewerName[239]) ? 239 : 240)];
        // The generated time falls back to the creation time when there is no completion time.
        // SpecifyKind relabels the kind as UTC without converting the value.
        var record = new ReviewRecord(project.UniqueID, testCase.ID,
            snapshot.Binding.RequirementId, reviewer.ID, reviewerName,
            DateTime.SpecifyKind(snapshot.CompletedUtc ?? snapshot.CreatedUtc, DateTimeKind.Utc), DateTime.UtcNow,
            modified, duplicateCount);
        settings[SettingsKey] = JsonSerializer.Serialize(record);
        settings.Flush();
    }

    public static RequirementTestGenerationReview? Read(Project project, User reader, TestCase testCase)
    {
        // Every failed access check returns null rather than throwing.
        if (!ReferenceEquals(reader.Project, project) || reader.ID <= 0 || !reader.IsActive
            || testCase is null || !ReferenceEquals(testCase.Project, project) || testCase.ID <= 0
            || !new TestCaseTreeController(project, reader).CanViewTestCase(testCase)) return null;
        var raw = Convert.ToString(testCase.DynamicSettings[SettingsKey]);
        if (string.IsNullOrEmpty(raw)) return null;
        ReviewRecord? record;
        try { record = JsonSerializer.Deserialize<ReviewRecord>(raw); }
        catch (JsonException e) { LogCentral.Current.LogWarn($"Invalid test generation review on test case {testCase.ID}.", e); return null; }
        // Rejects records that name another project or test case, or that lack IDs or timestamps.
        if (record is null || record.ProjectId != project.UniqueID || record.TestCaseId != testCase.ID
            || record.RequirementId <= 0 || record.ReviewerId <= 0
            || record.GeneratedUtc == default || record.AcceptedUtc == default) return null;
        // When requirements are disabled, or the chapter is missing or not viewable, the review is
        // still returned but with null requirement fields.
        var requirement = project.Settings.RequirementsEnabled
            ? project.RequirementsManager.GetChapterByID(record.RequirementId) : null;
        var readable = requirement != null && new ReqChapterTreeController(project, reader)
            .CanViewChapter(requirement);
        return new RequirementTestGenerationReview(record.ReviewerId, record.ReviewerName,
            record.GeneratedUtc, record.AcceptedUtc, record.Modified, record.PossibleDuplicateCount,
            readable ? requirement!.ID : null, readable ? requirement!.Title : null);
    }

    /// <summary>
    /// This is the persisted JSON shape. Renaming a property changes its key, so existing records
    /// would deserialize with defaults and fail the checks in Read.
    /// </summary>
    private sealed record ReviewRecord(Guid ProjectId, int TestCaseId, int RequirementId,
        int ReviewerId, string ReviewerName, DateTime GeneratedUtc, DateTime AcceptedUtc,
        bool Modified, int PossibleDuplicateCount);

    /// <summary>
    /// Maps CRLF and lone CR to LF and trims the ends, so line-ending or outer-whitespace
    /// differences alone do not mark a candidate as modified.
    /// </summary>
    internal static string VisibleText(string value)
        => value.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n').Trim();
}
