/*
 * Holds nested helper classes for TestLibraryController. CachedLambdas maps AI review and test
 * design domain objects into response records, and adds small predicates and selectors used when
 * filtering or projecting lists. Each closure class carries a controller reference, ids and a
 * request in public fields, which must be assigned before Execute runs. Every Execute first
 * resolves the current project and then the current user from that project's UserManager,
 * returning a not-found result as soon as either is null. It then passes the request values to a
 * service and turns the outcome into a JSON result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using RuntimeWebMain.AI.TestCaseReview;
using RuntimeWebMain.AI.TestDesign;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attachment;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Code.AI.TestCaseReview.Persistence;
using SybeNix.WebMvcApplication.Code.AI.TestDesign.Persistence;
using SybeNix.WebMvcApplication.Localization;
#nullable enable
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;


public sealed partial class TestLibraryController : ProjectMvcBaseController
{
    private sealed partial class CachedLambdas
    {
        /// <summary>
        /// Severity appears twice: once as a localized caption and once as the enum name lowercased
        /// with the invariant culture, so the machine-readable form does not change with the UI
        /// culture.
        /// </summary>
        internal TestCaseAiReviewFindingResponse ToFindingResponse(TestCaseReviewFinding finding)
        {
            return new TestCaseAiReviewFindingResponse(
                finding.FindingId,
                TestCaseReviewLocalization.Category(finding.Category),
                TestCaseReviewLocalization.Severity(finding.Severity),
                finding.Severity.ToString().ToLowerInvariant(),
                finding.Location,
                finding.Fact,
                finding.Interpretation,
                finding.Recommendation,
                finding.SuggestedChange,
                finding.Confidence,
                finding.SourceIds);
        }

        internal TestCaseAiReviewSourceResponse ToReviewSourceResponse(TestCaseReviewRunSourceBinding source)
        {
            return new TestCaseAiReviewSourceResponse(source.SourceId, source.DisplayName, source.SourceKind, source.ObjectReference, source.IsTruncated);
        }

        /// <summary>
        /// Unlike the other localization calls here, the decision is localized from its enum name
        /// as a string rather than from the enum value.
        /// </summary>
        internal TestCaseAiReviewFeedbackResponse ToFeedbackResponse(TestCaseReviewFeedbackEntry feedback)
        {
            return new TestCaseAiReviewFeedbackResponse(
                feedback.FeedbackId,
                feedback.FindingId,
                feedback.Decision.ToString().ToLowerInvariant(),
                TestCaseReviewLocalization.Decision(feedback.Decision.ToString()),
                feedback.Comment,
                feedback.CreatedUtc);
        }

        /// <summary>
        /// The variable's constraints are copied field by field into a nested constraints response,
        /// and the data type is sent both as a lowercased enum name and as a localized caption.
        /// </summary>
        internal TestDesignVariableResponse ToVariableResponse(TestDesignVariable variable)
        {
            return new TestDesignVariableResponse(
                variable.VariableId,
                variable.Name,
                variable.Description,
                variable.DataType.ToString().ToLowerInvariant(),
                TestDesignLocalization.DataTypeCaption(variable.DataType),
                new TestDesignConstraintsResponse(
                    variable.Constraints.Minimum,
                    variable.Constraints.Maximum,
                    variable.Constraints.MinimumInclusive,
                    variable.Constraints.MaximumInclusive,
                    variable.Constraints.MinimumLength,
                    variable.Constraints.MaximumLength,
                    variable.Constraints.AllowedValues),
                variable.SourceIds);
        }

        /// <summary>
        /// Kind follows the same pattern: a lowercased invariant enum name for code, plus a
        /// localized label for display.
        /// </summary>
        internal TestDesignClassResponse ToClassResponse(TestDesignEquivalenceClass item)
        {
            return new TestDesignClassResponse(
                item.ClassId,
                item.VariableId,
                item.Kind.ToString().ToLowerInvariant(),
                TestDesignLocalization.ClassKind(item.Kind),
                item.Label,
                item.Rationale,
                item.RepresentativeValues,
                item.SourceIds);
        }

        /// <summary>
        /// Techniques and values are materialized with ToArray, so the response holds finished
        /// arrays. Each technique goes through ToTechnique, and each value becomes a response
        /// carrying its variable id, class id and value.
        /// </summary>
        internal TestDesignDataSetResponse ToDataSetResponse(TestDesignDataSet item)
        {
            return new TestDesignDataSetResponse(
                item.DataSetId,
                item.ExpectedValidity.ToString().ToLowerInvariant(),
                TestDesignLocalization.Validity(item.ExpectedValidity),
                item.Techniques.Select(ToTechnique).ToArray(),
                item.Rationale,
                item.Values.Select(value => new TestDesignDataSetValueResponse(value.VariableId, value.ClassId, value.Value)).ToArray(),
                item.SourceIds);
        }

        /// <summary>
        /// The warning code is passed through unchanged and also localized, so the client gets both
        /// the stable code and readable text.
        /// </summary>
        internal TestDesignWarningResponse ToWarningResponse(TestDesignValidationWarning item)
        {
            return new TestDesignWarningResponse(item.Code, TestDesignLocalization.Warning(item.Code), item.VariableId, item.DataSetId);
        }

        internal TestDesignSourceResponse ToDesignSourceResponse(TestDesignRunSourceBinding source)
        {
            return new TestDesignSourceResponse(source.SourceId, source.DisplayName, source.SourceKind, source.ObjectReference, source.IsTruncated);
        }

        /// <summary>
        /// Only strictly positive ids count as valid; 0 and any negative id return false.
        /// </summary>
        internal bool IsValidAttachmentId(int attachmentId)
        {
            return attachmentId > 0;
        }

        internal bool IsMissingAttachment(Attachment attachment)
        {
            return attachment is null;
        }

        /// <summary>
        /// An item is kept when either Value or Name has non-whitespace text. It is dropped only
        /// when both are null, empty or whitespace.
        /// </summary>
        internal bool HasListItemValue(DorbevanListItem x)
        {
            return !string.IsNullOrWhiteSpace(x.Value) || !string.IsNullOrWhiteSpace(x.Name);
        }

        /// <summary>
        /// Builds the view model with fallbacks in both directions. Example: Value "  " with Name
        /// "A" gives value "A" and name "A". Value "7" with Name null gives value "7" and name "7".
        /// A whitespace Name is kept as it is, because ?? tests only for null.
        /// </summary>
        internal TestLibraryBugTrackerConfigurationListValueViewModel ToConfigurationListValue(DorbevanListItem x)
        {
            var value = string.IsNullOrWhiteSpace(x.Value) ? x.Name ?? string.Empty : x.Value;
            var name = x.Name ?? value;
            // The combined name/value string is used for both Value and Text, so whatever later
            // reads Text gets the same combined form.
            var combined = BugTrackerHelper.CombineAdvancedSettingValue(name, value);
            return new TestLibraryBugTrackerConfigurationListValueViewModel { Name = name, Value = combined, Text = combined };
        }

        internal string GetListValueText(TestLibraryBugTrackerConfigurationListValueViewModel x)
        {
            return x.Text;
        }

        /// <summary>
        /// Same test as the inline filter in LinkCaseBugTrackerIssuesClosure: an issue counts if
        /// any of Key, IssueId or AlternativeIssueId is non-blank.
        /// </summary>
        internal bool HasIssueReference(TestLibraryBugTrackerIssueViewModel x)
        {
            return !string.IsNullOrWhiteSpace(x.Key) || !string.IsNullOrWhiteSpace(x.IssueId) || !string.IsNullOrWhiteSpace(x.AlternativeIssueId);
        }

        /// <summary>
        /// Editability depends only on the field's FieldType; nothing else about the field is
        /// checked.
        /// </summary>
        internal bool IsEditableField(AttributeStyleField field)
        {
            return CanEditDynamicAttribute(field.FieldType);
        }

        internal IEnumerable<TestCaseVariant> GetVariants(TestCase item)
        {
            return item.Variants;
        }

        internal int GetVariantId(TestCaseVariant variant)
        {
            return variant.ID;
        }

        internal int GetPlannedTestCaseId(PlannedTestCase item)
        {
            return item.ID;
        }

        internal bool IsPositive(int x)
        {
            return x > 0;
        }

        /// <summary>
        /// Ignores its argument and always returns the default value of CancelMode.
        /// </summary>
        internal CancelMode NoCancel(object? a)
        {
            return default;
        }
    }

    /// <summary>
    /// Captures the controller, the target test case id and the optional link request for
    /// LinkCaseBugTrackerIssues.
    /// </summary>
    private sealed class LinkCaseBugTrackerIssuesClosure
    {
        public TestLibraryController controller = null!;

        public int testCaseId;

        public TestLibraryBugTrackerIssueLinkRequest? request;

        /// <summary>
        /// The checks run in a fixed order: project, user, test case, view permission, edit
        /// permission, non-empty issue list, enabled bug tracker, multiple-bug rule. The first
        /// failure decides the result.
        /// </summary>
        internal IActionResult Execute()
        {
            var project = controller.GetCurrentProject();
            if (project is null)
            {
                return controller.ProjectNotFound(null);
            }

            var user = project.UserManager.GetUserByID(controller.GetCurrentUserId());
            if (user is null)
            {
                return controller.UserNotFound(null);
            }

            var testCase = project.TestCaseManager.GetTestCaseByID(testCaseId);
            // A missing test case produces a JSON error rather than one of the not-found results
            // used for a missing project or user.
            if (testCase is null)
            {
                return controller.JsonError(WebUiRes.UiTheTestCaseWasNotFound_003D5394);
            }

            // Both the view check and the edit check return the same JsonForbidden result, so the
            // caller cannot tell which permission was missing.
            if (!new TestCaseTreeController(project, user).CanViewTestCase(testCase))
            {
                return controller.JsonForbidden();
            }

            if (!CanEditBasics(project, user, testCase))
            {
                return controller.JsonForbidden();
            }

            // A null request or a null Issues list becomes an empty list. Entries with no key,
            // issue id or alternative id are discarded before counting.
            var issues = request?.Issues
                ?.Where(x => !string.IsNullOrWhiteSpace(x.Key) || !string.IsNullOrWhiteSpace(x.IssueId) || !string.IsNullOrWhiteSpace(x.AlternativeIssueId))
                .ToList() ?? new List<TestLibraryBugTrackerIssueViewModel>();

            // An empty list after filtering is reported inside a normal JSON payload through
            // CreateBugTrackerItemCreateError, not as an HTTP error status.
            if (issues.Count <= 0)
            {
                return controller.Json(CreateBugTrackerItemCreateError(WebUiRes.UiSelectAtLeastOneBugTrackerIssue_37DAC734));
            }

            // UserClosure wraps the resolved user so BugTrackerModule can receive GetUser as a
            // delegate that returns it.
            var userClosure = new UserClosure { user = user };
            var module = new BugTrackerModule(project, userClosure.GetUser);
            if (!module.IsEnabled)
            {
                return controller.Json(CreateBugTrackerItemCreateError(WebUiRes.UiTheBugTrackerIsNotEnabled_157BEF5F));
            }

            // Only the number of issues in this request is checked: with multiple bugs disallowed,
            // two or more are rejected, while a single issue passes this check.
            if (!module.AllowMultipleBugsPerTestCase && issues.Count > 1)
            {
                return controller.Json(CreateBugTrackerItemCreateError(WebUiRes.UiThisTestCaseAlreadyHasALinkedBug_29E6F5AF));
            }

            // The try block covers the linking loop and the building of the success response. Any
            // exception is logged and its message is returned as a JSON error.
            try
            {
                var linkService = new DefectLinkService();
                var linkedCount = 0;
                var duplicateCount = 0;

                // The loop returns on the first failed link. This method does not undo issues
                // already processed earlier in the same loop.
                foreach (var issue in issues)
                {
                    var reference = DefectLinkWebSupport.IssueReference(issue.Key, issue.IssueId, issue.AlternativeIssueId);
                    // The string "test-case" tells the link service which kind of object the
                    // testCaseId refers to.
                    var linkResult = linkService.Link(project, user, "test-case", testCaseId, reference);
                    if (!linkResult.IsSuccess)
                    {
                        return controller.Json(CreateBugTrackerItemCreateError(
                            DefectLinkWebSupport.FailureMessage(
                                linkResult.Code,
                                reference,
                                WebUiRes.UiTheTestCaseWasNotFound_003D5394,
                                WebUiRes.UiTheBugTrackerItemWasNotFoundFor_09D28299)));
                    }

                    // A successful link that reports no change is counted as a duplicate. Example:
                    // three issues, one already linked, gives linkedCount 2 and duplicateCount 1,
                    // which selects the duplicate message.
                    if (linkResult.Changed)
                    {
                        linkedCount++;
                    }
                    else
                    {
                        duplicateCount++;
                    }
                }

                var message = duplicateCount > 0
                    ? string.Format(CultureInfo.CurrentCulture, WebUiRes.UiText0BugTrackerIssueSLinked1Duplicate_BAAAE314, linkedCount, duplicateCount)
                    : string.Format(CultureInfo.CurrentCulture, WebUiRes.UiText0BugTrackerIssueSLinked_CF3AB28B, linkedCount);

                // The success response includes freshly built bug tracker item models for the test
                // case, so the client can refresh its list without another request.
                return controller.Json(new TestLibraryBugTrackerItemCreateResponse
                {
                    IsSuccess = true,
                    Message = message,
                    BugTrackerItems = CreateBugTrackerItemModels(project, user, testCase)
                });
            }
            catch (Exception ex)
            {
                LogCentral.Current.Error(ex, "Error during TestLibraryController.LinkCaseBugTrackerIssues.");
                // Uses the message of the exception chosen by GetEffectiveException, and falls
                // back to the caught exception's own message when that returns null.
                return controller.Json(CreateBugTrackerItemCreateError(ExceptionHelper.GetEffectiveException(ex)?.Message ?? ex.Message));
            }
        }
    }

    /// <summary>
    /// Holds a user so the GetUser method can be passed as a parameterless delegate.
    /// </summary>
    private sealed class UserClosure
    {
        public User user = null!;

        internal User GetUser()
        {
            return this.user;
        }
    }

    /// <summary>
    /// Captures the controller and dependency request for adding a dependency between two test
    /// cases.
    /// </summary>
    private sealed class AddCaseDependencyClosure
    {
        public TestLibraryController controller = null!;

        public TestLibraryDependencyActionRequest request = null!;

        internal IActionResult Execute()
        {
            var project = controller.GetCurrentProject();
            if (project is null)
            {
                return controller.ProjectNotFound(null);
            }

            var user = project.UserManager.GetUserByID(controller.GetCurrentUserId());
            if (user is null)
            {
                return controller.UserNotFound(null);
            }

            // When the request is null, both ids become 0. Rejecting them is left to
            // DependencyService, whose result code is mapped by DependencyError.
            var result = DependencyService.Create(project, user, request?.TestCaseId ?? 0, request?.DependsOnTestCaseId ?? 0);
            if (!result.IsSuccess)
            {
                return controller.DependencyError(result.Code);
            }

            // On success the dependency list is rendered for the test case returned as
            // result.Source, with the three optional arguments left null.
            return controller.CreateDependenciesJson(project, user, result.Source, null, null, null);
        }
    }

    /// <summary>
    /// Captures the controller and dependency request for removing one dependency from a test case.
    /// </summary>
    private sealed class DeleteCaseDependencyClosure
    {
        public TestLibraryController controller = null!;

        public TestLibraryDependencyActionRequest request = null!;

        internal IActionResult Execute()
        {
            var project = controller.GetCurrentProject();
            if (project is null)
            {
                return controller.ProjectNotFound(null);
            }

            var user = project.UserManager.GetUserByID(controller.GetCurrentUserId());
            if (user is null)
            {
                return controller.UserNotFound(null);
            }

            // A null request sends 0 for both the test case id and the dependency id, and the
            // service's result code decides the response.
            var result = DependencyService.Delete(project, user, request?.TestCaseId ?? 0, request?.DependencyId ?? 0);
            if (!result.IsSuccess)
            {
                return controller.DependencyError(result.Code);
            }

            return controller.CreateDependenciesJson(project, user, result.Source, null, null, null);
        }
    }

    /// <summary>
    /// Captures the controller and dependency request for moving a dependency within a test case's
    /// list.
    /// </summary>
    private sealed class ReorderCaseDependencyClosure
    {
        public TestLibraryController controller = null!;

        public TestLibraryDependencyActionRequest request = null!;

        internal IActionResult Execute()
        {
            var project = controller.GetCurrentProject();
            if (project is null)
            {
                return controller.ProjectNotFound(null);
            }

            var user = project.UserManager.GetUserByID(controller.GetCurrentUserId());
            if (user is null)
            {
                return controller.UserNotFound(null);
            }

            // Direction is passed through as given, including null when the request or its
            // Direction is missing. How it is interpreted is up to DependencyService.Reorder.
            var result = DependencyService.Reorder(project, user, request?.TestCaseId ?? 0, request?.DependencyId ?? 0, request?.Direction);
            if (!result.IsSuccess)
            {
                return controller.DependencyError(result.Code);
            }

            return controller.CreateDependenciesJson(project, user, result.Source, null, null, null);
        }
    }

    /// <summary>
    /// Captures the controller and rule request for setting the rule on one dependency.
    /// </summary>
    private sealed class SetCaseDependencyRuleClosure
    {
        public TestLibraryController controller = null!;

        public TestLibraryDependencyRuleRequest request = null!;

        internal IActionResult Execute()
        {
            var project = controller.GetCurrentProject();
            if (project is null)
            {
                return controller.ProjectNotFound(null);
            }

            var user = project.UserManager.GetUserByID(controller.GetCurrentUserId());
            if (user is null)
            {
                return controller.UserNotFound(null);
            }

            // Rule falls back to -1 whenever request?.Rule yields null, so a missing value reaches
            // the service as -1 rather than 0.
            var result = DependencyService.SetRule(project, user, request?.TestCaseId ?? 0, request?.DependencyId ?? 0, request?.Rule ?? -1);
            if (!result.IsSuccess)
            {
                return controller.DependencyError(result.Code);
            }

            return controller.CreateDependenciesJson(project, user, result.Source, null, null, null);
        }
    }

    /// <summary>
    /// Collects test units created during an Excel import into a shared result object.
    /// </summary>
    private sealed class ExcelImportClosure
    {
        public ExcelImportResult? result;

        internal void AddCreatedTestUnit(TestUnit unit)
        {
            // The null-conditional call means nothing is recorded when result has not been
            // assigned.
            result?.CreatedTestUnits.Add(unit);
        }
    }

    private sealed partial class SetTestLibraryAttachmentsClosure
    {
        /// <summary>
        /// Must be assigned before use; null! only suppresses the nullable warning.
        /// </summary>
        public TestLibraryController controller = null!;

        /// <summary>
        /// Id of the item whose attachments are being set.
        /// </summary>
        public int id;

        /// <summary>
        /// Carries the attachment ids to apply. Declared non-null but assigned from outside, so it
        /// depends on the caller setting it.
        /// </summary>
        public AttachmentIdsRequest request = null!;
    }
}
