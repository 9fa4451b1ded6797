/*
 * Builds the input for requirement test generation by running the requirement-review input
 * resolver with the same project and user, then copying the review input's fields and sources into
 * a RequirementTestGenerationInput and adding the requested candidate count. A null from the
 * review resolver is passed straight back, so callers must handle null as the case where no input
 * can be built. The project and user are held for the resolver's lifetime, and a fresh review
 * resolver is created on every Resolve call.
 */
using RuntimeWebMain.AI.RequirementReview;
using RuntimeWebMain.AI.TestCaseGeneration;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.RequirementReview;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration
{
    public sealed class GarravioRequirementTestGenerationInputResolver
    {
        private readonly Project _project;
        private readonly User _user;

        public GarravioRequirementTestGenerationInputResolver(Project project, User user)
        {
            _project = project;
            _user = user;
        }

        public RequirementTestGenerationInput? Resolve(int requirementId, int requestedCandidateCount, string outputLanguage, string? focus, CancellationToken cancellationToken)
        {
            GarravioRequirementReviewInputResolver reviewResolver = new(_project, _user);
            RequirementReviewInput? reviewInput = reviewResolver.Resolve(requirementId, outputLanguage, focus, cancellationToken);
            if (reviewInput == null)
                return null;
            // requestedCandidateCount is the only value taken from the caller rather than from the
            // review input, and it is not range-checked here; OutputLanguage and Focus come from
            // the review input, not from the parameters, so whatever the review resolver did with
            // them is what is used.
            return new RequirementTestGenerationInput
            {
                ProjectReference = reviewInput.ProjectReference,
                RequirementReference = reviewInput.RequirementReference,
                ObjectVersion = reviewInput.ObjectVersion,
                Title = reviewInput.Title,
                PrimarySourceId = reviewInput.PrimarySourceId,
                RequestedCandidateCount = requestedCandidateCount,
                OutputLanguage = reviewInput.OutputLanguage,
                Focus = reviewInput.Focus,
                IsContextTruncated = reviewInput.IsContextTruncated,
                Sources = reviewInput.Sources.Select(source => new RequirementTestGenerationSource
                {
                    SourceId = source.SourceId,
                    DisplayName = source.DisplayName,
                    SourceKind = source.SourceKind,
                    ProjectReference = source.ProjectReference,
                    ObjectReference = source.ObjectReference,
                    Content = source.Content,
                    IsTruncated = source.IsTruncated,
                    Sensitivity = source.Sensitivity
                }).ToArray()
            };
        }
    }
}
