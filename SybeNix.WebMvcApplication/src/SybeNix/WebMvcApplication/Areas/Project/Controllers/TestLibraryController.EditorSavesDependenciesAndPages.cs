/*
 * Handles the test library editor's save actions, its dependency actions and the library pages,
 * and holds parsing and lookup helpers for imports. Most editor actions go through WithEditorItem,
 * which loads the project, the user and a unit or case the user may view. The lambda then calls a
 * service and turns its result code into JSON, using AttachmentResult, AttributeError,
 * VariantError or DependencyError for failures. The import helpers read destination strings by the
 * prefix constants below and find or create the attribute style, style field or quick style a
 * mapped value goes to.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using RuntimeWebMain.AI.TestDesign;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attachment;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

/// <summary>
/// The editor's save actions, the dependency actions and the helpers that the import pieces share.
/// </summary>
public sealed partial class TestLibraryController : ProjectMvcBaseController
{
    // Import destinations: fixed fields by name, attributes and quick fields by prefix and ID, new
    // attributes by prefix and the field name to create.
    private const string ExcelImportDestinationTitle = "TestCaseName";
    private const string ExcelImportDestinationTestSteps = "TestCaseTestSteps";
    private const string ExcelImportDestinationHierarchy = "Hierarchy";
    private const string ExcelImportDestinationAttributePrefix = "Attribute:";
    private const string ExcelImportDestinationNewAttributePrefix = "NewAttribute:";
    private const string ExcelImportDestinationQuickPrefix = "Quick:";
    /// <summary>
    /// Destinations whose values are rich text; IsBugTrackerImportHtmlDestination treats them as
    /// HTML without any further lookup.
    /// </summary>
    private static readonly string[] ExcelImportHtmlDestinations = ["TestCaseDescription", "TestCasePrerequisites", ExcelImportDestinationTestSteps, "TestCaseExpectedResults"];
    /// <summary>
    /// Plain-text fixed destinations; with the HTML list and the three prefixes they make up
    /// everything IsBugTrackerImportDestinationSupported accepts.
    /// </summary>
    private static readonly string[] ExcelImportPlainDestinations = [ExcelImportDestinationTitle, "TestCaseEstimatedDuration", ExcelImportDestinationHierarchy];

    // Beside an uploaded workbook, a file of this extension holds its original file name.
    private const string ExcelImportTempFileOriginalNameExtension = ".originalname";

    // Bug tracker source fields: "issue:" reads a standard issue member, "field:" a tracker field.
    private const string BugTrackerImportSourceIssuePrefix = "issue:";
    /// <summary>
    /// A source such as "field:Priority" names a tracker field; BugTrackerImportSourceSummary and
    /// BugTrackerImportSourceDescription are the two issue members built from the issue prefix.
    /// </summary>
    private const string BugTrackerImportSourceFieldPrefix = "field:";
    private const string BugTrackerImportSourceSummary = BugTrackerImportSourceIssuePrefix + "Summary";
    private const string BugTrackerImportSourceDescription = BugTrackerImportSourceIssuePrefix + "Description";

    #region Editor saves

    [HttpPost("item/basics")]
    [Produces("application/json")]
    public IActionResult SaveBasics([FromBody] TestLibraryItemSaveBasicsRequest request)
    {
        // A null request still reaches WithEditorItem with a null kind and ID 0, so it is looked
        // up as a test case and answered with the not-found error before the lambda dereferences
        // the request.
        return WithEditorItem(request?.ItemKind, request?.Id ?? 0, (project, user, item) =>
        {
            // A fingerprint older than the stored item refuses the save with the conflict message.
            try
            {
                // Units and cases take different service calls because a case also carries
                // duration and tags, while a unit carries the archive flag.
                if (item is TestUnit unit)
                {
                    // DescriptionHtml != null is passed as a separate flag, so an omitted
                    // description leaves the stored one unchanged instead of clearing it.
                    var unitResult = TestLibraryBasicsService.UpdateTestUnit(project, user, unit, request!.Title, request.DescriptionHtml, request.DescriptionHtml != null, request.ExpectedEditFingerprint, request.IsArchive);
                    // Every code other than Updated, whatever its reason, is answered as
                    // forbidden.
                    return unitResult.Code == TestLibraryBasicsUpdateCode.Updated ? Json(new { IsSuccess = true }) : JsonForbidden();
                }

                // Duration and tags share one "given" flag, so sending either one makes the
                // service take both values from the request.
                var caseResult = TestLibraryBasicsService.UpdateTestCase(project, user, (TestCase)item, request!.Title, request.DescriptionHtml, request.DescriptionHtml != null,
                    request.EstimatedDurationMinutes, request.Tags, request.EstimatedDurationMinutes != null || request.Tags != null, request.ExpectedEditFingerprint);
                return caseResult.Code == TestLibraryBasicsUpdateCode.Updated ? Json(new { IsSuccess = true }) : JsonForbidden();
            }
            catch (System.Data.DBConcurrencyException)
            {
                // Thrown by the basics service when the stored item changed after the given
                // fingerprint; it becomes a localized conflict message, not a failed request.
                return JsonError(WebEditLocalization.Conflict);
            }
        });
    }

    [HttpPost("item/attributes")]
    [Produces("application/json")]
    public IActionResult SaveDynamicAttributes([FromBody] TestLibraryDynamicAttributesSaveRequest request)
    {
        return WithEditorItem(request?.ItemKind, request?.Id ?? 0, (project, user, item) =>
        {
            // The target is resolved again from kind and ID inside the service layer; the item
            // that WithEditorItem loaded serves here only as the visibility check.
            var target = AttributeService.ResolveTarget(project, request!.ItemKind, request.Id);
            // A null value is sent as an empty string, so clearing a field in the editor stores ""
            // instead of skipping the field.
            var values = request.Attributes.Select(x => new TestLibraryPromotedAttributeInput(x.Id, x.Value ?? string.Empty)).ToList();
            var result = AttributeService.UpdatePromoted(project, user, target, values, TestLibraryAttributeAccessMode.Interface);
            // ChangedCount tells the client how many promoted attributes actually differed from
            // their stored values.
            return result.IsSuccess ? Json(new { IsSuccess = true, result.ChangedCount }) : AttributeError(result.Code, result.Message);
        });
    }

    [HttpPost("item/object-attributes")]
    [Produces("application/json")]
    public IActionResult SaveObjectAttributes([FromBody] TestLibraryObjectAttributesSaveRequest request)
    {
        return WithEditorItem(request?.ItemKind, request?.Id ?? 0, (project, user, item) =>
        {
            var target = AttributeService.ResolveTarget(project, request!.ItemKind, request.Id);
            // Viewing the item is not enough; object attributes need their own right, checked
            // before anything is read.
            if (!AttributeService.CanUseObjectAttributes(project, user, target)) return JsonForbidden();
            var existing = target.Item.Attributes.ToDictionary(x => x.ID);
            // All checks run before any change: more entries than the maximum, a positive ID that
            // is not an attribute of this item, or a deletion of a foreign ID rejects the whole
            // request with nothing stored.
            if (request.Attributes.Count > TestLibraryAttributeService.MaximumObjectAttributeCount
                || request.Attributes.Any(x => x.Id > 0 && !existing.ContainsKey(x.Id))
                || request.DeletedAttributeIds.Any(id => !existing.ContainsKey(id)))
            {
                return BadRequest();
            }

            // Only a test case opens a version change; for a unit the scope is null, and the
            // null-conditional Complete below does nothing.
            using var scope = target.TestCase == null ? null : TestLibraryVersionChange.Begin(target.TestCase, user);
            // Distinct keeps a repeated ID from deleting the same attribute twice.
            foreach (var id in request.DeletedAttributeIds.Distinct())
            {
                existing[id].Delete();
            }

            // Entries with a blank name are skipped altogether, so an existing attribute sent with
            // a blank name is neither renamed nor updated.
            foreach (var input in request.Attributes.Where(x => !string.IsNullOrWhiteSpace(x.Name)))
            {
                // An ID of zero or less means a new attribute; the owner fields below tie it to
                // this item whether it is new or not.
                Attribute attribute = input.Id > 0 ? existing[input.Id] : project.AttributeManager.CreateNewAttribute();
                attribute.ObjectID = target.Item.ID;
                attribute.ObjectType = target.Item.Type;
                // An attribute of a style field keeps the field's name.
                if (attribute.AttributeStyleFieldID <= 0) attribute.Name = input.Name.Trim();
                attribute.Value = input.Value ?? string.Empty;
                attribute.UICategoryName = input.CategoryName;
                attribute.Entail = input.Entail;
                attribute.Store();
            }

            // Complete runs only after every delete and store has succeeded; an exception thrown
            // earlier leaves the scope uncompleted when the using disposes it.
            scope?.Complete();
            return Json(new { IsSuccess = true });
        });
    }

    [HttpPost("case/variant-texts")]
    [Produces("application/json")]
    public IActionResult SaveCaseVariantTexts([FromBody] TestLibraryCaseVariantTextsSaveRequest request)
    {
        return WithEditorItem("case", request?.TestCaseId ?? 0, (project, user, item) =>
        {
            // The three HTML texts belong to one variant of the case, chosen by VariantId; Denied
            // becomes forbidden and any other failure its declared code name.
            var result = VariantService.UpdateTexts(project, user, (TestCase)item, request!.VariantId, request.PrerequisitesHtml, request.TestStepsHtml, request.ExpectedResultsHtml);
            return result.Code == TestLibraryVariantCode.Succeeded ? Json(new { IsSuccess = true }) : VariantError(result.Code);
        });
    }

    [HttpPost("case/{testCaseId:int}/variants/{variantId:int}/primary")]
    [Produces("application/json")]
    public IActionResult SetPrimaryVariant([FromRoute] int testCaseId, [FromRoute] int variantId)
    {
        return WithEditorItem("case", testCaseId, (project, user, item) =>
        {
            // Which variant is primary is left to the service; the action only maps Succeeded to
            // success.
            var result = VariantService.SetPrimary(project, user, (TestCase)item, variantId);
            return result.Code == TestLibraryVariantCode.Succeeded ? Json(new { IsSuccess = true }) : VariantError(result.Code);
        });
    }

    [HttpPost("case/variants")]
    [Produces("application/json")]
    public IActionResult SaveCaseVariants([FromBody] TestLibraryVariantListSaveRequest request)
    {
        return WithEditorItem("case", request?.TestCaseId ?? 0, (project, user, item) =>
        {
            // Ordering by OrderPosition passes the list to Replace in editor order, whatever order
            // the JSON array had; Replace receives the whole list, and the counts it returns say
            // what was added, updated and removed.
            var inputs = request!.Variants.OrderBy(x => x.OrderPosition)
                .Select(x => new TestLibraryVariantInput(x.Id, x.IsPrimary, x.ValueIds)).ToList();
            var result = VariantService.Replace(project, user, (TestCase)item, inputs, request.SelectedVariantId);
            return result.Code == TestLibraryVariantCode.Succeeded
                ? Json(new { IsSuccess = true, SelectedVariantId = result.SelectedVariant?.ID ?? 0, result.AddedCount, result.UpdatedCount, result.RemovedCount })
                : VariantError(result.Code);
        });
    }

    /// <summary>
    /// Adds the preset's value combinations that the test case does not have yet as new variants.
    /// </summary>
    [HttpPost("case/variants/preset")]
    [Produces("application/json")]
    public IActionResult ApplyCaseVariantPreset([FromBody] TestLibraryApplyCaseVariantPresetRequest request)
    {
        return WithEditorItem("case", request?.TestCaseId ?? 0, (project, user, item) =>
        {
            var testCase = (TestCase)item;
            // A missing preset is reported with the ValueNotFound code name, since the preset's
            // values cannot be found either.
            var preset = project.TestVariantManager.GetTestVariantPresetByID(request!.PresetId);
            if (preset is null) return JsonError(TestLibraryVariantCode.ValueNotFound.DeclaredName());
            // The existing variants are passed back unchanged as inputs, so Replace keeps them and
            // only the appended combinations are new.
            var variants = testCase.Variants.OrderBy(x => x.OrderPosition).ThenBy(x => x.ID).ToList();
            var inputs = variants.Select(x => new TestLibraryVariantInput(x.ID, x.IsPrimary, x.TestVariantValueIDs)).ToList();
            // A combination is keyed by its sorted value IDs joined by commas: a variant with
            // values {3, 1} gives "1,3", so a preset group {1, 3} counts as already present and
            // only a group such as {2, 5} adds a variant.
            var known = variants.Select(x => string.Join(",", x.TestVariantValueIDs.Order())).ToHashSet(StringComparer.Ordinal);
            foreach (var group in preset.PresetValueGroups)
            {
                var valueIds = group.PresetValues.Select(x => x.TestVariantValue.ID).ToArray();
                // HashSet.Add returns false for a key already seen, which also stops two identical
                // preset groups from adding the same variant twice.
                if (known.Add(string.Join(",", valueIds.Order()))) inputs.Add(new TestLibraryVariantInput(null, false, valueIds));
            }

            // The current primary variant stays selected; with no primary variant, 0 is passed.
            var selected = variants.FirstOrDefault(x => x.IsPrimary)?.ID ?? 0;
            var result = VariantService.Replace(project, user, testCase, inputs, selected);
            // AddedCount is the number of preset combinations that were new to the case.
            return result.Code == TestLibraryVariantCode.Succeeded ? Json(new { IsSuccess = true, result.AddedCount }) : VariantError(result.Code);
        });
    }

    [HttpPost("case/quick-rows")]
    [Produces("application/json")]
    public IActionResult SaveQuickRows([FromBody] TestLibraryQuickRowsSaveRequest request)
    {
        return WithEditorItem("case", request?.TestCaseId ?? 0, (project, user, item) =>
        {
            // Each row keeps its ID and each cell its quick style field ID; a null cell value
            // becomes an empty string.
            var rows = request!.Rows.Select(row => new TestLibraryQuickRowInput(row.Id,
                row.Cells.Select(cell => new TestLibraryQuickCellInput(cell.QuickStyleFieldId, cell.Value ?? string.Empty)).ToList())).ToList();
            // The rows replace those of the given variant of the case; the service answers with
            // the same variant codes, so VariantError maps its failures.
            var result = QuickRowsService.Replace(project, user, (TestCase)item, request.VariantId, rows);
            return result.Code == TestLibraryVariantCode.Succeeded ? Json(new { IsSuccess = true, result.AddedCount, result.UpdatedCount }) : VariantError(result.Code);
        });
    }

    /// <summary>
    /// Stores the defaults a unit hands on to new children; a null value leaves that default as it is.
    /// </summary>
    [HttpPost("unit/defaults")]
    [Produces("application/json")]
    public IActionResult SaveUnitDefaults([FromBody] TestLibraryUnitDefaultsSaveRequest request)
    {
        return WithEditorItem("unit", request?.TestUnitId ?? 0, (project, user, item) =>
        {
            var unit = (TestUnit)item;
            // WithEditorItem only checks that the unit may be viewed; changing defaults needs the
            // update right checked here.
            if (!TestLibraryBasicsService.CanUpdate(project, user, unit)) return JsonForbidden();
            // An ID is looked up as given; whatever the lookup returns is stored as the unit's
            // default preset.
            if (request!.DefaultTestVariantPresetId != null)
                unit.DefaultTestVariantPreset = project.TestVariantManager.GetTestVariantPresetByID(request.DefaultTestVariantPresetId.Value);
            if (request.EntailDefaultTestVariantPreset != null)
                unit.EntailDefaultTestVariantPreset = request.EntailDefaultTestVariantPreset.Value;
            // Store saves the preset fields set just above; the quick style and attribute style
            // defaults below have their own store calls and are saved only when sent.
            unit.Store();
            if (request.DefaultQuickStyleId != null)
            {
                ((IQuickStyleDefaultAware)unit).DefaultQuickStyleForNewTestCases = project.QuickManager.GetQuickStyleByID(request.DefaultQuickStyleId.Value);
                ((IQuickStyleDefaultAware)unit).StoreDefaultQuickStyleForNewTestCases();
            }

            if (request.DefaultAttributeStyleId != null)
            {
                ((IAttributeAware)unit).DefaultAttributeStyleForChildElements = project.AttributeManager.GetAttributeStyleByID(request.DefaultAttributeStyleId.Value);
                ((IAttributeAware)unit).StoreDefaultAttributeStyleForChildElements();
            }

            return Json(new { IsSuccess = true });
        });
    }

    /// <summary>
    /// Removes the quick style defaults of the unit and of all units below it, so all inherit again.
    /// </summary>
    [HttpPost("unit/quick-style-defaults/reset")]
    [Produces("application/json")]
    public IActionResult ResetUnitQuickStyleDefaults([FromBody] TestLibraryUnitQuickStyleDefaultsResetRequest request)
    {
        return WithEditorItem("unit", request?.TestUnitId ?? 0, (project, user, item) =>
        {
            var unit = (TestUnit)item;
            if (!TestLibraryBasicsService.CanUpdate(project, user, unit)) return JsonForbidden();
            // An explicit stack walks the whole subtree without recursion: for unit A with
            // children B and C, where B has child D, A is cleared first, then C, then B, then D.
            var pending = new Stack<IQuickStyleDefaultAware>([unit]);
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                // Clearing and storing happen before the children are pushed, so every unit
                // reached is stored exactly once per visit.
                current.DefaultQuickStyleForNewTestCases = null;
                current.StoreDefaultQuickStyleForNewTestCases();
                foreach (var child in current.Children) pending.Push(child);
            }

            return Json(new { IsSuccess = true });
        });
    }

    [HttpPost("case/{testCaseId:int}/attachments/upload")]
    [Produces("application/json")]
    public IActionResult UploadAttachment([FromRoute] int testCaseId, IFormFile file, [FromForm] string? displayName, [FromForm] string? remarks)
    {
        return WithEditorItem("case", testCaseId, (project, user, item) =>
        {
            // The file check comes after the case lookup, so a request for a missing or hidden
            // case gets that answer even without a file.
            if (file is null) return BadRequest();
            using var stream = new MemoryStream();
            // The whole upload is buffered in memory, because the service takes the content as a
            // byte array.
            file.CopyTo(stream);
            // The case ID from the route is passed on, so the service ties the new attachment to
            // the case that WithEditorItem checked.
            return AttachmentResult(AttachmentMutationService.Upload(project, user, testCaseId, file.FileName, stream.ToArray(), displayName, remarks));
        });
    }

    [HttpPost("case/{testCaseId:int}/attachments/{attachmentId:int}/update")]
    [Produces("application/json")]
    public IActionResult UpdateAttachment([FromRoute] int testCaseId, [FromRoute] int attachmentId, [FromForm] string? displayName, [FromForm] string? remarks)
    {
        return WithEditorItem("case", testCaseId, (project, user, item) =>
            AttachmentResult(AttachmentMutationService.Update(project, user, testCaseId, attachmentId, displayName, remarks)));
    }

    [HttpPost("case/{testCaseId:int}/attachments/{attachmentId:int}/delete")]
    [Produces("application/json")]
    public IActionResult DeleteAttachment([FromRoute] int testCaseId, [FromRoute] int attachmentId)
    {
        return WithEditorItem("case", testCaseId, (project, user, item) =>
            AttachmentResult(AttachmentMutationService.Delete(project, user, testCaseId, attachmentId)));
    }

    /// <summary>
    /// Deletes the attachments one after the other and stops at the first that fails.
    /// </summary>
    [HttpPost("case/{testCaseId:int}/attachments/delete-selected")]
    [Produces("application/json")]
    public IActionResult DeleteSelectedAttachments([FromRoute] int testCaseId, [FromBody] AttachmentIdsRequest request)
    {
        return WithEditorItem("case", testCaseId, (project, user, item) =>
        {
            // A null request or list deletes nothing and answers success; Distinct keeps a
            // repeated ID from failing on its second delete.
            foreach (var attachmentId in (request?.AttachmentIds ?? []).Distinct())
            {
                var result = AttachmentMutationService.Delete(project, user, testCaseId, attachmentId);
                // Attachments deleted before the failing one stay deleted; the response carries
                // only the failure.
                if (!result.IsSuccess) return AttachmentResult(result);
            }

            return Json(new { IsSuccess = true });
        });
    }

    private IActionResult AttachmentResult(TestLibraryAttachmentValidation result)
    {
        // AttachmentId is 0 when the result carries no attachment, as after a delete.
        if (result.IsSuccess) return Json(new { IsSuccess = true, AttachmentId = result.Attachment?.ID ?? 0 });
        // An empty message falls back to the code's declared name, so the client always gets some
        // error text.
        return result.Code == TestLibraryAttachmentCode.Denied ? JsonForbidden() : JsonError(string.IsNullOrEmpty(result.Message) ? result.Code.DeclaredName() : result.Message);
    }

    /// <summary>
    /// Loads project, user and the visible unit or case of an editor request and hands them on.
    /// </summary>
    private IActionResult WithEditorItem(string? itemKind, int id, Func<Project, User, object, IActionResult> action)
    {
        // Project, user and item are checked in this order, each with its own error, and the
        // action runs only when all three are present and the item is visible.
        return DoCallExceptionWrapped(() =>
        {
            Project project = GetCurrentProject();
            if (project is null) return ProjectNotFound();
            User user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user is null) return UserNotFound();
            // Only "unit", in any letter case, selects a unit; every other kind, null included, is
            // treated as a test case.
            if (string.Equals(itemKind, "unit", StringComparison.OrdinalIgnoreCase))
            {
                TestUnit unit = project.TestUnitManager.GetTestUnitByID(id);
                if (unit is null) return JsonError(WebUiRes.UiTheTestUnitWasNotFound_4FA6B0EE);
                // Only the view right is checked here; the services or the action check the rights
                // to change.
                return new TestUnitTreeController(project, user).CanViewTestUnit(unit) ? action(project, user, unit) : JsonForbidden();
            }

            TestCase testCase = project.TestCaseManager.GetTestCaseByID(id);
            if (testCase is null) return JsonError(WebUiRes.UiTheTestCaseWasNotFound_003D5394);
            return new TestCaseTreeController(project, user).CanViewTestCase(testCase) ? action(project, user, testCase) : JsonForbidden();
        });
    }

    private IActionResult AttributeError(TestLibraryAttributeCode code, string message)
    {
        // Unlike VariantError, a failure without a message falls back to the enum's plain ToString
        // name.
        return code == TestLibraryAttributeCode.Denied ? JsonForbidden() : JsonError(string.IsNullOrEmpty(message) ? code.ToString() : message);
    }

    private IActionResult VariantError(TestLibraryVariantCode code)
    {
        // Every code except Denied is sent as its declared name, for the client to interpret.
        return code == TestLibraryVariantCode.Denied ? JsonForbidden() : JsonError(code.DeclaredName());
    }

    #endregion

    #region Dependencies

    /// <summary>
    /// Null ID arrays are allowed and are treated as empty by AddBulkDependencies.
    /// </summary>
    public sealed record TestLibraryDependencyBulkRequest(int TestCaseId, int[]? TestCaseIds, int[]? TestUnitIds);

    [HttpPost("case/dependency/add")]
    [Produces("application/json")]
    public IActionResult AddDependency([FromBody] TestLibraryDependencyActionRequest request)
    {
        // Each closure object is given the controller and the request, and its Execute method is
        // the delegate that DoCallExceptionWrapped runs.
        return DoCallExceptionWrapped(new AddCaseDependencyClosure { controller = this, request = request }.Execute);
    }

    [HttpPost("case/dependency/delete")]
    [Produces("application/json")]
    public IActionResult DeleteDependency([FromBody] TestLibraryDependencyActionRequest request)
    {
        return DoCallExceptionWrapped(new DeleteCaseDependencyClosure { controller = this, request = request }.Execute);
    }

    [HttpPost("case/dependency/move")]
    [Produces("application/json")]
    public IActionResult MoveDependency([FromBody] TestLibraryDependencyActionRequest request)
    {
        return DoCallExceptionWrapped(new ReorderCaseDependencyClosure { controller = this, request = request }.Execute);
    }

    [HttpPost("case/dependency/rule")]
    [Produces("application/json")]
    public IActionResult SetDependencyRule([FromBody] TestLibraryDependencyRuleRequest request)
    {
        return DoCallExceptionWrapped(new SetCaseDependencyRuleClosure { controller = this, request = request }.Execute);
    }

    [HttpPost("case/dependency/add-bulk")]
    [Produces("application/json")]
    public IActionResult AddBulkDependencies([FromBody] TestLibraryDependencyBulkRequest request)
    {
        return DoCallExceptionWrapped(() =>
        {
            Project project = GetCurrentProject();
            if (project is null) return ProjectNotFound();
            User user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user is null) return UserNotFound();
            // Null request parts become 0 and empty arrays, so the service, not this action,
            // decides what an empty request means.
            var result = DependencyService.AddBulk(project, user, request?.TestCaseId ?? 0, request?.TestCaseIds ?? [], request?.TestUnitIds ?? []);
            if (!result.IsSuccess) return DependencyError(result.Code);
            // With, say, 3 added and 2 skipped, the localized format gets 3 and 2; with none added
            // the fixed "no new dependencies" text is sent, still as a success.
            var message = result.AddedCount > 0
                ? string.Format(CultureInfo.CurrentCulture, WebUiRes.UiDependenciesAdded0Skipped1_E49158A5, result.AddedCount, result.SkippedCount)
                : WebUiRes.UiNoNewDependenciesWereAdded_A3FFEC8B;
            // result.Source is the test case the dependencies were added to; its refreshed list
            // goes back with the counts.
            return CreateDependenciesJson(project, user, result.Source, result.AddedCount, result.SkippedCount, message);
        });
    }

    private IActionResult DependencyError(TestCaseDependencyCode code)
    {
        // Both not-found codes share the test case message; an unlisted code falls back to its
        // enum name.
        return code switch
        {
            TestCaseDependencyCode.Denied => JsonForbidden(),
            TestCaseDependencyCode.FeatureDisabled => JsonError(WebUiRes.UiTestCaseDependenciesAreDisabledForThisProject_DCBC1571),
            TestCaseDependencyCode.SourceNotFound or TestCaseDependencyCode.TargetNotFound => JsonError(WebUiRes.UiTheTestCaseWasNotFound_003D5394),
            TestCaseDependencyCode.DependencyNotFound => JsonError(WebUiRes.UiTheDependencyWasNotFound_9F0F6B16),
            TestCaseDependencyCode.MaximumReached => JsonError(WebUiRes.UiTheMaximumNumberOfDependenciesHasBeenReached_76C80A47),
            TestCaseDependencyCode.InvalidRelation => JsonError(WebUiRes.UiThisDependencyWouldCreateACycleOrIs_0C387656),
            TestCaseDependencyCode.NoCandidates => JsonError(WebUiRes.UiNoNewDependenciesWereAdded_A3FFEC8B),
            _ => JsonError(code.ToString()),
        };
    }

    /// <summary>
    /// Answers with the refreshed dependency list of the test case, plus the counts and message of
    /// a bulk add.
    /// </summary>
    private IActionResult CreateDependenciesJson(Project project, User user, TestCase source, int? addedCount, int? skippedCount, string? message)
    {
        // The dependency models come from the same helper that builds the detail page, so the list
        // matches what the page shows.
        var helper = new TestLibraryDetailViewModelHelper(project, user);
        return Json(new
        {
            IsSuccess = true,
            Message = message ?? string.Empty,
            AddedCount = addedCount ?? 0,
            SkippedCount = skippedCount ?? 0,
            Dependencies = helper.CreateDependencyModels(source),
        });
    }

    #endregion

    /// <summary>
    /// A root import creates test units, so it needs an enabled tracker and the import/export,
    /// add-unit and bug-tracker-import rights at the root together.
    /// </summary>
    public static bool CanImportFromBugTrackerAtRoot(Project project, User user)
    {
        // The module is checked first; with no tracker or a disabled one, the method returns false
        // before any right is asked for.
        var bugTrackerModule = project.Context.Host.BugTrackerModule;
        var rootActions = new TestUnitRootUserActionsController(project, user);
        return bugTrackerModule != null && bugTrackerModule.IsEnabled
            && rootActions.CanImportExport() && rootActions.CanAddNewTestUnit() && rootActions.CanImportTestCasesFromBugTracker();
    }

    private static List<BugTrackerItemViewModel> CreateBugTrackerItemModels(Project project, User user, TestCase testCase)
    {
        // Builds the models through the detail page helper, so they match the page's bug tracker
        // list.
        return new TestLibraryDetailViewModelHelper(project, user).CreateBugTrackerItemModels(testCase);
    }

    private IActionResult MapRequirementLinkError(TestLibraryRequirementLinkCode code)
    {
        // Every code not named here, including any added later, is reported as a missing
        // requirement chapter.
        return code switch
        {
            TestLibraryRequirementLinkCode.Denied => JsonForbidden(),
            TestLibraryRequirementLinkCode.RequirementsDisabled => JsonError(WebUiRes.UiRequirementsAreDisabledForThisProject_7F5C21E7),
            TestLibraryRequirementLinkCode.TestCaseNotFound => JsonError(WebUiRes.UiTheTestCaseWasNotFound_003D5394),
            _ => JsonError(WebUiRes.UiTheRequirementChapterWasNotFound_880548CF),
        };
    }

    /// <summary>
    /// The test case an attachment belongs to, or null when it belongs to none the user may see
    /// (or, with <paramref name="editable"/>, edit).
    /// </summary>
    private static TestCase? GetAttachmentTestCaseAccess(Project project, User user, Runtime.Code.BusinessLogic.Attachments.Attachment attachment, bool editable)
    {
        // The attachment's ObjectID is looked up as a test case ID; a null attachment gives no
        // case.
        var testCase = attachment == null ? null : project.TestCaseManager.GetTestCaseByID(attachment.ObjectID);
        // The object type must name the test case table, so an attachment of another object type
        // that happens to share the numeric ID is not taken as this case's.
        if (testCase == null || !string.Equals(attachment!.ObjectType, testCase.TableName, StringComparison.OrdinalIgnoreCase)
            || !new TestCaseTreeController(project, user).CanViewTestCase(testCase))
        {
            return null;
        }

        // With editable false, viewing is enough; with true, the edit right for the case is also
        // required.
        return !editable || AttachmentMutationService.CanEdit(project, user, testCase) ? testCase : null;
    }

    private static TestDesignTechniqueResponse ToTechnique(TestDesignTechnique technique)
    {
        // The key is the enum name in lower case, so a technique named Foo would be sent as "foo",
        // next to its localized label.
        return new TestDesignTechniqueResponse(technique.ToString().ToLowerInvariant(), TestDesignLocalization.Technique(technique));
    }

    /// <summary>
    /// The library page opened on a unit.
    /// </summary>
    [HttpGet("unit/{id:int}")]
    public IActionResult Unit([FromRoute] int id)
    {
        return DoCallExceptionWrapped(() =>
        {
            Project project = GetCurrentProject();
            if (project is null) return ProjectNotFound();
            User user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user is null) return UserNotFound();
            TestUnit unit = project.TestUnitManager.GetTestUnitByID(id);
            // A missing unit gives a plain 404 and a hidden one a 403, since this action serves a
            // page, not JSON.
            if (unit is null) return NotFound();
            if (!new TestUnitTreeController(project, user).CanViewTestUnit(unit)) return HttpForbiddenResult();
            // Units and cases share the "Detail" view and differ only in the model built for it.
            return View("Detail", new TestLibraryDetailViewModelHelper(project, user).CreateUnitModel(unit));
        });
    }

    /// <summary>
    /// The library page: the tree of the units and cases the user may see.
    /// </summary>
    [HttpGet("")]
    public IActionResult Index()
    {
        return DoCallExceptionWrapped(() =>
        {
            Project project = GetCurrentProject();
            if (project is null) return ProjectNotFound();
            User user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user is null) return UserNotFound();
            // The root action controller answers for the top level of the tree, where no unit
            // exists to hold the rights.
            var root = new TestUnitRootUserActionsController(project, user);
            return View(new TestLibraryIndexViewModel
            {
                ProjectUniqueId = project.UniqueID.ToString(),
                ProjectName = project.Name,
                ReferenceBaselinesEnabled = project.Settings.ReferenceBaselinesEnabled,
                ReusableTestStepsEnabled = project.Settings.ReusableTestStepsEnabled,
                LibraryHealthEnabled = project.Settings.LibraryHealthEnabled,
                IsReviewEnabled = project.Settings.ReviewSettings.EnableReview,
                UseTestVariants = project.Settings.UseTestVariants,
                CanAddRootTestUnit = new TestLibraryCreateService().CanCreateTestUnit(project, user),
                CanPasteRootTestUnit = root.CanPaste(),
                CanMultiSelectInMainTree = user.ProjectSettings.CanMultiSelectInMainTree,
                CanDragDropInMainTree = user.ProjectSettings.CanDragDropInMainTree,
                UseIntelligentDoubleClickOnNodes = user.ProjectSettings.UseIntelligentDoubleClickOnNodes,
                CanExportRootTestLibrary = root.CanImportExport(),
            });
        });
    }

    /// <summary>
    /// The library page opened on a case (and one of its variants).
    /// </summary>
    [HttpGet("case/{id:int}")]
    public async Task<IActionResult> Case([FromRoute] int id, CancellationToken cancellationToken, [FromQuery] int variantId = 0)
    {
        // AI availability is awaited before the wrapped part, which runs synchronously and cannot
        // await.
        var aiJobs = await AiJobsAvailableAsync(cancellationToken);
        return DoCallExceptionWrapped(() =>
        {
            Project project = GetCurrentProject();
            if (project is null) return ProjectNotFound();
            User user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user is null) return UserNotFound();
            TestCase testCase = project.TestCaseManager.GetTestCaseByID(id);
            if (testCase is null) return TestCaseNotFound(id);
            if (!new TestCaseTreeController(project, user).CanViewTestCase(testCase)) return HttpForbiddenResult();
            // A variantId of 0, the default when the query leaves it out, is passed on as it is;
            // the helper picks the variant to show.
            var model = new TestLibraryDetailViewModelHelper(project, user).CreateCaseModel(testCase, variantId);
            model.CanUseAiReviewer = aiJobs.Review;
            // Quick test cases get no AI test design even when the job is available.
            model.CanUseAiTestDesign = aiJobs.Design && !testCase.IsQuick;
            // Committing a design also needs the right to edit the basics and variants enabled in
            // the project.
            model.CanCommitAiTestDesign = model.CanUseAiTestDesign && model.CanEditBasics && project.Settings.UseTestVariants;
            return View("Detail", model);
        });
    }

    /// <summary>
    /// A new unit (at the top or in a unit) or case (in a unit), then its page.
    /// </summary>
    [HttpPost("create")]
    [ValidateAntiForgeryToken]
    public IActionResult Create([FromForm] TestLibraryCreateRequest request)
    {
        return DoCallExceptionWrapped(() =>
        {
            Project project = GetCurrentProject();
            if (project is null) return ProjectNotFound();
            User user = project.UserManager.GetUserByID(GetCurrentUserId());
            if (user is null) return UserNotFound();
            // A blank title is refused before any lookup.
            if (string.IsNullOrWhiteSpace(request.Title)) return BadRequest();
            // A parent ID of 0 or less means the top level; a positive ID that does not resolve is
            // a 404 rather than a silent move to the top.
            TestUnit parent = request.ParentUnitId > 0 ? project.TestUnitManager.GetTestUnitByID(request.ParentUnitId) : null;
            if (request.ParentUnitId > 0 && parent is null) return NotFound();
            var create = new TestLibraryCreateService();
            // A unit can be created at the top (null parent) or inside a unit.
            if (request.ItemKind == TestLibraryCreateRequest.UnitKind)
            {
                TestUnit unit = create.CreateTestUnit(project, user, parent, request.Title.Trim()).Item;
                // A null item from the create service is answered as forbidden.
                return unit is null ? HttpForbiddenResult() : RedirectToAction(nameof(Unit), new { id = unit.ID });
            }
            // A case always needs a parent unit, so any kind other than the unit kind fails here
            // without one.
            if (parent is null) return BadRequest();
            // Only the quick case kind makes a quick case; any other kind besides the unit kind
            // creates a normal case.
            TestCase testCase = create.CreateTestCase(project, user, parent, request.Title.Trim(), request.ItemKind == TestLibraryCreateRequest.QuickCaseKind).Item;
            return testCase is null ? HttpForbiddenResult() : RedirectToAction(nameof(Case), new { id = testCase.ID });
        });
    }

    #region Import helpers

    private static bool TryGetExcelImportNewAttributeName(string? destination, out string fieldName)
    {
        fieldName = string.Empty;
        // Leading white space and the prefix's letter case are ignored: " newattribute: Priority "
        // gives the field name "Priority".
        if (destination == null || !destination.TrimStart().StartsWith(ExcelImportDestinationNewAttributePrefix, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        fieldName = destination.TrimStart()[ExcelImportDestinationNewAttributePrefix.Length..].Trim();
        // A prefix with nothing after it, such as "NewAttribute:   ", gives an empty name and
        // returns false.
        return fieldName.Length > 0;
    }

    private static bool TryGetExcelImportQuickStyleFieldId(string? destination, out int fieldId)
    {
        fieldId = 0;
        // The prefix must start the string with no leading space; NumberStyles.Integer lets the
        // number itself carry white space and a sign, so "Quick: 12" gives 12 and "Quick:-3" gives
        // -3.
        return destination != null
            && destination.StartsWith(ExcelImportDestinationQuickPrefix, StringComparison.OrdinalIgnoreCase)
            && int.TryParse(destination[ExcelImportDestinationQuickPrefix.Length..], NumberStyles.Integer, CultureInfo.InvariantCulture, out fieldId);
    }

    /// <summary>
    /// A new field is created as single-line text unless a known editable type is requested.
    /// </summary>
    private static AttributeStyleFieldType NormalizeExcelImportNewAttributeFieldType(string? fieldType)
    {
        // Parsing ignores letter case, so "checkbox" gives CheckBox; null, unknown names and types
        // that CanEditDynamicAttribute rejects all fall back to single-line text.
        return Enum.TryParse(fieldType?.Trim(), true, out AttributeStyleFieldType result) && CanEditDynamicAttribute(result)
            ? result
            : AttributeStyleFieldType.TextBoxSingleLine;
    }

    private static bool CanEditDynamicAttribute(AttributeStyleFieldType fieldType)
    {
        // These are the field types a value can be written into; any other type is treated as not
        // editable.
        return fieldType is AttributeStyleFieldType.TextBoxSingleLine
            or AttributeStyleFieldType.TextBoxMultiLine
            or AttributeStyleFieldType.NumericIntegerUpDown
            or AttributeStyleFieldType.DatePicker
            or AttributeStyleFieldType.CheckBox
            or AttributeStyleFieldType.DropDownList
            or AttributeStyleFieldType.MultiSelectDropDownList
            or AttributeStyleFieldType.EditableHyperLink
            or AttributeStyleFieldType.SimpleHtmlWysiwygEditor;
    }

    private static bool IsBugTrackerImportDestinationSupported(string? destination)
    {
        // Fixed names match in any letter case; an "Attribute:" destination is accepted by its
        // prefix alone, without its ID being parsed or looked up.
        return !string.IsNullOrWhiteSpace(destination)
            && (ExcelImportHtmlDestinations.Contains(destination, StringComparer.OrdinalIgnoreCase)
                || ExcelImportPlainDestinations.Contains(destination, StringComparer.OrdinalIgnoreCase)
                || TryGetExcelImportNewAttributeName(destination, out _)
                || TryGetExcelImportQuickStyleFieldId(destination, out _)
                || destination.StartsWith(ExcelImportDestinationAttributePrefix, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// The rich texts of a test case are HTML, as is a quick or attribute field shown as HTML.
    /// </summary>
    private static bool IsBugTrackerImportHtmlDestination(Project? project, TestUnit targetUnit, string? destination)
    {
        // Empty or blank destinations are never HTML.
        if (string.IsNullOrWhiteSpace(destination)) return false;
        if (ExcelImportHtmlDestinations.Contains(destination, StringComparer.OrdinalIgnoreCase)) return true;
        // Only an attribute destination with a parseable field ID is looked up; quick and
        // new-attribute destinations fall through to false.
        if (destination.StartsWith(ExcelImportDestinationAttributePrefix, StringComparison.OrdinalIgnoreCase)
            && int.TryParse(destination[ExcelImportDestinationAttributePrefix.Length..], NumberStyles.Integer, CultureInfo.InvariantCulture, out var fieldId))
        {
            // A null project or an unknown field ID makes the comparison false, so the value is
            // treated as plain text.
            return project?.AttributeManager.GetAttributeStyleFieldByID(fieldId)?.FieldType == AttributeStyleFieldType.SimpleHtmlWysiwygEditor;
        }

        return false;
    }

    private static string FormatExcelImportSourceValue(string? rawValue, ExcelImportMapping mapping)
    {
        // A null cell gives an empty string, whatever the mapping asks for.
        if (rawValue == null) return string.Empty;
        var result = mapping.WantTrim ? rawValue.Trim() : rawValue;
        // Encoding comes before URL detection and line-break conversion, so the markup those two
        // steps add is not escaped again; "a<b" becomes "a&lt;b" first.
        if (mapping.WantHtmlEncode) result = WebUtility.HtmlEncode(result);
        if (mapping.WantDetectUrls) result = SybeNixStringHelper.DetectAndFormatUrlsInString(result);
        if (mapping.WantConvertLineBreaksToHtml) result = HtmlHelper.FormatMultiLine(result);
        return result;
    }

    /// <summary>
    /// New import fields go into the attribute style that new test cases below the unit get; a
    /// project without one gets a style named after the import.
    /// </summary>
    private static AttributeStyle GetOrCreateExcelImportTestCaseAttributeStyle(Project project, TestUnit targetUnit)
    {
        // The unit's default for child elements wins; the project's default for test cases applies
        // only when the unit has none.
        var style = ((IAttributeAware)targetUnit).DefaultAttributeStyleForChildElements
            ?? project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.TestCases);
        if (style != null) return style;

        // A style already named after the import is reused, so repeated imports into a project
        // without a default share one style.
        style = project.AttributeManager.GetAttributeStyleByName(WebUiRes.UiImport_96F0BCC3) ?? project.AttributeManager.CreateNewAttributeStyle();
        // An ID of 0 or less marks a style that was just created and never stored; only such a
        // style is named and stored.
        if (style.ID <= 0)
        {
            style.Name = WebUiRes.UiImport_96F0BCC3;
            style.Store();
        }

        return style;
    }

    private static AttributeStyleField GetOrCreateExcelImportDynamicAttributeField(AttributeStyle attributeStyle, string fieldName, AttributeStyleFieldType fieldType, bool isPromoted)
    {
        // A field of the same name in any letter case is reused as it is, even if its type or
        // promotion differs from what was asked for.
        var field = attributeStyle.Fields.FirstOrDefault(x => string.Equals(x.Name, fieldName, StringComparison.OrdinalIgnoreCase));
        if (field != null) return field;

        field = attributeStyle.Project.AttributeManager.CreateNewAttributeStyleField();
        field.AttributeStyle = attributeStyle;
        field.Name = fieldName;
        field.FieldType = fieldType;
        // The new field goes after the last one: positions 1, 2 and 5 give 6, and a style without
        // fields gives 1.
        field.OrderPosition = attributeStyle.Fields.Select(x => x.OrderPosition).DefaultIfEmpty(0).Max() + 1;
        field.FieldInfo.IsPromoted = isPromoted;
        field.Store();
        return field;
    }

    /// <summary>
    /// The quick style new quick test cases below the unit get; the project's one when no unit sets one.
    /// </summary>
    private static QuickStyle GetExcelImportQuickStyle(Project project, TestUnit targetUnit)
    {
        // A null target unit is tolerated and falls through to the project's setting.
        return targetUnit?.EffectiveDefaultQuickStyleForNewTestCases ?? project.Settings.SettingsQuickStyles.QuickStyleForNewTestCases;
    }

    #endregion
}
