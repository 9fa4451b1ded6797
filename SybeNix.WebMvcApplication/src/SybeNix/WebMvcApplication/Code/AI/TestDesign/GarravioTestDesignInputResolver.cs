/*
 * Builds the test-design input for one test case by reusing the test-case review input and, when
 * the project has one, adding the test variant catalog as an extra source. Review sources are
 * copied field by field into design sources, with one slot kept back for the catalog. The object
 * version is derived from the review version and the final source list, so the catalog's content
 * is part of it.
 */
#nullable enable

using RuntimeWebMain.AI.TestCaseReview;
using RuntimeWebMain.AI.TestDesign;
using System.Linq;
using System.Threading;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

namespace SybeNix.WebMvcApplication.Code.AI.TestDesign;

public sealed class GarravioTestDesignInputResolver
{
    /// <summary>
    /// Used for two limits: the number of catalog groups, and the total number of sources in the
    /// design input.
    /// </summary>
    internal const int MaximumVariantGroups = 12;
    internal const int MaximumValuesPerGroup = 24;
    private readonly Project project;
    private readonly User user;

    public GarravioTestDesignInputResolver(Project project, User user)
    {
        this.project = project;
        this.user = user;
    }

    /// <summary>
    /// Returns null whenever the review resolver does, with no design-specific checks of its own;
    /// callers treat null as "not available".
    /// </summary>
    public TestDesignInput? Resolve(
        int testCaseId,
        string? outputLanguage,
        string? focus,
        CancellationToken cancellationToken)
    {
        TestCaseReviewInput? review = new GarravioTestCaseReviewInputResolver(project, user).Resolve(
            testCaseId,
            outputLanguage,
            focus,
            cancellationToken);
        if (review == null)
        {
            return null;
        }

        GarravioTestDesignVariantCatalog? variantCatalog = GarravioTestDesignVariantCatalogResolver.Resolve(
            project,
            MaximumVariantGroups,
            MaximumValuesPerGroup,
            cancellationToken);
        // With a catalog, 11 review sources plus the catalog make 12 sources; without one, up to
        // 12 review sources are kept.
        int maximumReviewSources = MaximumVariantGroups - (variantCatalog != null ? 1 : 0);
        var sources = review.Sources
            .Take(maximumReviewSources)
            .Select(source => new TestDesignSource
            {
                SourceId = source.SourceId,
                DisplayName = source.DisplayName,
                SourceKind = source.SourceKind,
                ProjectReference = source.ProjectReference,
                ObjectReference = source.ObjectReference,
                Content = source.Content,
                IsTruncated = source.IsTruncated,
                Sensitivity = source.Sensitivity
            })
            .ToList();
        // The catalog is appended after the review sources, so it is always the last source.
        if (variantCatalog != null)
        {
            sources.Add(variantCatalog.Source);
        }

        return new TestDesignInput
        {
            ProjectReference = review.ProjectReference,
            TestCaseReference = review.TestCaseReference,
            ObjectVersion = TestDesignObjectVersion.Create(
                review.ObjectVersion,
                sources),
            Title = review.Title,
            PrimarySourceId = review.PrimarySourceId,
            OutputLanguage = review.OutputLanguage,
            Focus = review.Focus,
            IsContextTruncated = review.IsContextTruncated
                || review.Sources.Count > maximumReviewSources
                || (variantCatalog?.IsTruncated ?? false),
            Sources = sources
        };
    }
}
