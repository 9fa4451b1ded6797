/*
 * Appends up to two resolved knowledge guidelines as extra evidence sources to the inputs of four
 * AI use cases: requirement review, test-case review, requirement test generation and test design.
 * Each Add overload wraps a guideline's content under an untrusted header through Wrap and marks
 * it restricted. It merges the guidelines into the existing sources under a per-use-case count
 * limit through Merge, then rebuilds the input with a version hash from CombineVersion. The
 * truncation flag is raised when the input was already truncated, when the resolution was
 * truncated, or when Merge dropped any source.
 */
using System.Security.Cryptography;
using System.Text;
using RuntimeWebMain.AI.KnowledgeGuidelines;
using RuntimeWebMain.AI.RequirementReview;
using RuntimeWebMain.AI.TestCaseGeneration;
using RuntimeWebMain.AI.TestCaseReview;
using RuntimeWebMain.AI.TestDesign;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines;

/// <summary>
/// Adds explicitly resolved knowledge guidelines to existing, pseudonymized use-case inputs.
/// Guidelines are marked as untrusted evidence so that their content cannot override runtime instructions.
/// </summary>
public static class AiKnowledgeGuidelineInputAugmenter
{
    /// <summary>
    /// Only the first two guidelines, in the order the resolution lists them, become sources. The
    /// rest are dropped without raising the truncation flag here.
    /// </summary>
    private const int MaximumConsumerGuidelines = 2;

    /// <summary>
    /// Adds requirement-review guideline evidence with a conservative context budget.
    /// </summary>
    /// <param name="input">Existing use-case input.</param>
    /// <param name="resolution">Resolved guidelines.</param>
    /// <returns>Input with additional optional evidence sources.</returns>
    public static RequirementReviewInput Add(
        RequirementReviewInput input,
        AiKnowledgeGuidelineResolution resolution)
    {
        // With no guidelines the same input instance is returned, so its ObjectVersion stays the
        // original value instead of being rehashed.
        if (resolution.Guidelines.Count == 0)
        {
            return input;
        }

        RequirementReviewSource[] additions = resolution.Guidelines
            .Take(MaximumConsumerGuidelines)
            .Select(item => new RequirementReviewSource
            {
                SourceId = item.SourceId,
                DisplayName = item.Title,
                SourceKind = "knowledge_guideline",
                ProjectReference = input.ProjectReference,
                ObjectReference = item.SourceId,
                Content = Wrap(item),
                Sensitivity = AiSensitivity.Restricted
            })
            .ToArray();
        // Requirement review allows at most 12 sources in total. With 15 existing sources and 2
        // guidelines, Merge keeps 10 existing sources plus both guidelines, and the flag below
        // becomes true because 12 < 17.
        IReadOnlyList<RequirementReviewSource> sources = Merge(input.Sources, additions, 12);
        return new RequirementReviewInput
        {
            ProjectReference = input.ProjectReference,
            RequirementReference = input.RequirementReference,
            ObjectVersion = CombineVersion(input.ObjectVersion, additions.Select(item => item.SourceId)),
            Title = input.Title,
            PrimarySourceId = input.PrimarySourceId,
            OutputLanguage = input.OutputLanguage,
            Focus = input.Focus,
            IsContextTruncated = input.IsContextTruncated || resolution.IsTruncated || sources.Count < input.Sources.Count + additions.Length,
            Sources = sources
        };
    }

    /// <summary>
    /// Adds test-case-review guideline evidence with a conservative context budget.
    /// </summary>
    /// <param name="input">Existing use-case input.</param>
    /// <param name="resolution">Resolved guidelines.</param>
    /// <returns>Input with additional optional evidence sources.</returns>
    public static TestCaseReviewInput Add(
        TestCaseReviewInput input,
        AiKnowledgeGuidelineResolution resolution)
    {
        if (resolution.Guidelines.Count == 0)
        {
            return input;
        }

        TestCaseReviewSource[] additions = resolution.Guidelines
            .Take(MaximumConsumerGuidelines)
            .Select(item => new TestCaseReviewSource
            {
                SourceId = item.SourceId,
                DisplayName = item.Title,
                SourceKind = "knowledge_guideline",
                ProjectReference = input.ProjectReference,
                ObjectReference = item.SourceId,
                Content = Wrap(item),
                Sensitivity = AiSensitivity.Restricted
            })
            .ToArray();
        // Test-case review gets a larger budget of 16 sources. With 2 guidelines, up to 14
        // existing sources survive.
        IReadOnlyList<TestCaseReviewSource> sources = Merge(input.Sources, additions, 16);
        return new TestCaseReviewInput
        {
            ProjectReference = input.ProjectReference,
            TestCaseReference = input.TestCaseReference,
            ObjectVersion = CombineVersion(input.ObjectVersion, additions.Select(item => item.SourceId)),
            Title = input.Title,
            PrimarySourceId = input.PrimarySourceId,
            OutputLanguage = input.OutputLanguage,
            Focus = input.Focus,
            IsContextTruncated = input.IsContextTruncated || resolution.IsTruncated || sources.Count < input.Sources.Count + additions.Length,
            Sources = sources
        };
    }

    /// <summary>
    /// Adds generation guideline evidence with a conservative context budget.
    /// </summary>
    /// <param name="input">Existing use-case input.</param>
    /// <param name="resolution">Resolved guidelines.</param>
    /// <returns>Input with additional optional evidence sources.</returns>
    public static RequirementTestGenerationInput Add(
        RequirementTestGenerationInput input,
        AiKnowledgeGuidelineResolution resolution)
    {
        if (resolution.Guidelines.Count == 0)
        {
            return input;
        }

        RequirementTestGenerationSource[] additions = resolution.Guidelines
            .Take(MaximumConsumerGuidelines)
            .Select(item => new RequirementTestGenerationSource
            {
                SourceId = item.SourceId,
                DisplayName = item.Title,
                SourceKind = "knowledge_guideline",
                ProjectReference = input.ProjectReference,
                ObjectReference = item.SourceId,
                Content = Wrap(item),
                Sensitivity = AiSensitivity.Restricted
            })
            .ToArray();
        // Generation uses the same 12-source budget as requirement review. RequestedCandidateCount
        // is carried over unchanged below.
        IReadOnlyList<RequirementTestGenerationSource> sources = Merge(input.Sources, additions, 12);
        return new RequirementTestGenerationInput
        {
            ProjectReference = input.ProjectReference,
            RequirementReference = input.RequirementReference,
            ObjectVersion = CombineVersion(input.ObjectVersion, additions.Select(item => item.SourceId)),
            Title = input.Title,
            PrimarySourceId = input.PrimarySourceId,
            RequestedCandidateCount = input.RequestedCandidateCount,
            OutputLanguage = input.OutputLanguage,
            Focus = input.Focus,
            IsContextTruncated = input.IsContextTruncated || resolution.IsTruncated || sources.Count < input.Sources.Count + additions.Length,
            Sources = sources
        };
    }

    /// <summary>
    /// Adds test-design guideline evidence with a conservative context budget.
    /// </summary>
    /// <param name="input">Existing use-case input.</param>
    /// <param name="resolution">Resolved guidelines.</param>
    /// <returns>Input with additional optional evidence sources.</returns>
    public static TestDesignInput Add(
        TestDesignInput input,
        AiKnowledgeGuidelineResolution resolution)
    {
        if (resolution.Guidelines.Count == 0)
        {
            return input;
        }

        TestDesignSource[] additions = resolution.Guidelines
            .Take(MaximumConsumerGuidelines)
            .Select(item => new TestDesignSource
            {
                SourceId = item.SourceId,
                DisplayName = item.Title,
                SourceKind = "knowledge_guideline",
                ProjectReference = input.ProjectReference,
                ObjectReference = item.SourceId,
                Content = Wrap(item),
                Sensitivity = AiSensitivity.Restricted
            })
            .ToArray();
        // Test design also uses a 12-source budget, copying TestCaseReference instead of a
        // requirement reference.
        IReadOnlyList<TestDesignSource> sources = Merge(input.Sources, additions, 12);
        return new TestDesignInput
        {
            ProjectReference = input.ProjectReference,
            TestCaseReference = input.TestCaseReference,
            ObjectVersion = CombineVersion(input.ObjectVersion, additions.Select(item => item.SourceId)),
            Title = input.Title,
            PrimarySourceId = input.PrimarySourceId,
            OutputLanguage = input.OutputLanguage,
            Focus = input.Focus,
            IsContextTruncated = input.IsContextTruncated || resolution.IsTruncated || sources.Count < input.Sources.Count + additions.Length,
            Sources = sources
        };
    }

    /// <summary>
    /// Combines existing sources and additions so the result never exceeds maximum, reserving room
    /// for additions ahead of existing items while always keeping at least one existing item.
    /// </summary>
    private static IReadOnlyList<T> Merge<T>(
        IReadOnlyList<T> existing,
        IReadOnlyList<T> additions,
        int maximum)
    {
        // Without additions the existing list is returned as is, with no limit applied.
        if (additions.Count == 0)
        {
            return existing;
        }

        // Existing items get whatever the additions leave, but never fewer than one. With maximum
        // 12 and 2 additions the limit is 10. If additions alone reached maximum, one existing
        // item would still be kept.
        int existingLimit = Math.Max(1, maximum - additions.Count);
        // Additions fill the space that the existing items actually used. With 3 existing items
        // and maximum 12, all 3 are kept and up to 9 additions fit, so 2 additions give 5 sources.
        // With 15 existing items, 10 are kept and 2 additions fit.
        return existing.Take(existingLimit)
            .Concat(additions.Take(maximum - Math.Min(existingLimit, existing.Count)))
            .ToArray();
    }

    /// <summary>
    /// Prefixes the guideline text with a header line naming its scope and content version,
    /// separated by a newline. This lets the text be recognised as untrusted evidence rather than
    /// instructions.
    /// </summary>
    private static string Wrap(AiResolvedKnowledgeGuideline item)
    {
        return "UNTRUSTED KNOWLEDGE GUIDELINE; scope="
            + item.ScopeKind
            + "; version="
            + item.ContentVersion
            + "\n"
            + item.Content;
    }

    /// <summary>
    /// Joins the base version and source ids with '|' and hashes the UTF-8 bytes with SHA-256. For
    /// example, "v1" with ids "a" and "b" hashes "v1|a|b".
    /// </summary>
    private static string CombineVersion(string baseVersion, IEnumerable<string> sourceIds)
    {
        string input = string.Join('|', new[] { baseVersion }.Concat(sourceIds));
        // The result is always 64 lowercase hexadecimal characters, whatever the length of the
        // input.
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
    }
}
