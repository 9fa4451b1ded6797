/*
 * Collects the attachments that can be seen under one planning tree node and serves them to
 * endpoints that edit, delete and ZIP-download them. The node can be a test folder, plan,
 * template, run, planned unit, planned case or variant. CreateAttachmentSources resolves the node
 * and checks that the user can view it. It then fans out through AddPlannedUnitAttachments,
 * AddPlannedCaseAttachments, AddPlannedVariantResultAttachments and AddTestRunResultAttachments,
 * and each of these checks visibility again before adding to one shared list. Every item in that
 * list carries a source label and a delete flag. CreateAttachmentModels turns the list into view
 * models, keeping one per attachment ID. The edit and delete endpoints delegate to
 * PlanningAttachments and then answer with CreateAttachmentsResponse for the same node, while the
 * download endpoint zips only requested IDs that are present in the rebuilt source list.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
  using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Threading.Tasks;
  using SybeNix.Runtime.Code.BusinessLogic.Attachments;
  using SybeNix.Runtime.Code.BusinessLogic.Base;
  using SybeNix.Runtime.Code.BusinessLogic.Projects;
  using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
  using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
  using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
  using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
  using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
  using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
  using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
  using SybeNix.Runtime.Code.Helper;
  using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic;
  using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
  using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
  using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
  using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
  using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attachment;
  using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
  using SybeNix.WebMvcApplication.Localization;
  using Microsoft.AspNetCore.Mvc;
  using Microsoft.AspNetCore.StaticFiles;

  public sealed partial class PerformedTestsController : ProjectMvcBaseController
  {
    /// <summary>
    /// Builds the in-memory attachment sources for one planning tree node.
    /// </summary>
    private AttachmentSourcesResult CreateAttachmentSources(
      Project project,
      User user,
      string itemKind,
      int id)
    {
      // Every branch that succeeds sets the title and fills this list. The default branch returns
      // before either is used, so the empty title is never returned.
      List<AttachmentSource> attachments = new();
      string title = string.Empty;

      // A C# string switch matches ordinally and case-sensitively, so "Plan" falls to the default
      // error. Each case follows the same order: load by id, return JsonError when the node is
      // missing, return JsonForbidden when it cannot be viewed, then collect attachments.
      switch (itemKind)
      {
        case "container":
          TestContainer testContainer = project.TestContainerManager.GetTestContainerByID(id);
          if (DBObjectBase.IsNullOrEmpty(testContainer))
          {
            return new AttachmentSourcesResult(
              JsonError(WebUiRes.UiTheTestFolderWasNotFound_CA783D04));
          }

          if (!CanViewTestContainer(project, user, testContainer))
          {
            return new AttachmentSourcesResult(JsonForbidden());
          }

          title = testContainer.TitleIntelligent;
          // A folder contributes only its own attachments, not those of nested elements, and they
          // are deletable when the user can edit the folder.
          AddAttachments(
            attachments,
            testContainer.Attachments,
            WebUiRes.UiTestFolder_50E50B6A,
            new TestContainerUserActionsController(project, user).CanEditTestContainer(testContainer));
          break;
        case "plan":
          TestPlan plan = project.TestPlanManager.GetTestPlanByID(id);
          if (DBObjectBase.IsNullOrEmpty(plan))
          {
            return new AttachmentSourcesResult(
              JsonError(WebUiRes.UiTheTestPlanWasNotFound_FDE3D852));
          }

          if (!CanViewTestPlan(project, user, plan))
          {
            return new AttachmentSourcesResult(JsonForbidden());
          }

          title = plan.TitleIntelligent;
          AddAttachments(
            attachments,
            plan.Attachments,
            WebUiRes.UiTestPlan_2AC5E22B,
            new TestPlanUserActionsController(project, user).CanEditTestPlan(plan));
          break;
        case "template":
          // This uses the same plan lookup as "plan" but a template-specific visibility check. It
          // then walks the template's root planned units, so the plan's own Attachments collection
          // is not included.
          TestPlan templatePlan = project.TestPlanManager.GetTestPlanByID(id);
          if (DBObjectBase.IsNullOrEmpty(templatePlan))
          {
            return new AttachmentSourcesResult(
              JsonError(WebUiRes.UiTheTestPlanWasNotFound_FDE3D852));
          }

          if (!CanViewTestTemplate(project, user, templatePlan))
          {
            return new AttachmentSourcesResult(JsonForbidden());
          }

          // The aggregated preview belongs to one template, but it must include
          // attachments of the complete template subtree.
          title = templatePlan.TitleIntelligent + " - " + WebUiRes.UiTemplate_76D71DFF;
          // Each root is filtered by visibility again during recursion, and every attachment
          // collected here is read-only, because AddPlannedCaseAttachments is called without a
          // delete flag on this path.
          foreach (PlannedTestUnit templateRootPlannedUnit in templatePlan.TemplateRootPlannedTestUnits)
          {
            AddPlannedUnitAttachments(project, user, attachments, templateRootPlannedUnit);
          }
          break;
        case "run":
          TestRun run = project.TestRunManager.GetTestRunByID(id);
          if (DBObjectBase.IsNullOrEmpty(run))
          {
            return new AttachmentSourcesResult(
              JsonError(WebUiRes.UiTheTestRunWasNotFound_EBEACF31));
          }

          if (!CanViewTestRun(project, user, run))
          {
            return new AttachmentSourcesResult(JsonForbidden());
          }

          title = run.TitleIntelligent;
          // The run's own attachments are gated only by view rights and are deletable per
          // CanEditTestRun. Result attachments are added afterwards under a separate export
          // permission and are never deletable.
          AddAttachments(
            attachments,
            run.Attachments,
            WebUiRes.UiTestRun_C5EEBE89,
            new TestRunUserActionsController(project, user).CanEditTestRun());
          AddTestRunResultAttachments(project, user, attachments, run);
          break;
        case "planned-unit":
          PlannedTestUnit plannedUnit = project.TestRunManager.GetPlannedTestUnitByID(id);
          if (DBObjectBase.IsNullOrEmpty(plannedUnit))
          {
            return new AttachmentSourcesResult(
              JsonError(WebUiRes.UiThePlannedTestUnitWasNotFound_A81698BD));
          }

          if (!CanViewPlannedTestUnit(project, user, plannedUnit))
          {
            return new AttachmentSourcesResult(JsonForbidden());
          }

          title = plannedUnit.TitleIntelligent;
          // A planned unit has no direct attachments in this list; only its planned cases and
          // descendant units contribute.
          AddPlannedUnitAttachments(project, user, attachments, plannedUnit);
          break;
        case "planned-case":
          PlannedTestCase plannedCase = project.TestRunManager.GetPlannedTestCaseByID(id);
          if (DBObjectBase.IsNullOrEmpty(plannedCase))
          {
            return new AttachmentSourcesResult(
              JsonError(WebUiRes.UiThePlannedTestCaseWasNotFound_DB428A1E));
          }

          if (!CanViewPlannedTestCase(project, user, plannedCase))
          {
            return new AttachmentSourcesResult(JsonForbidden());
          }

          title = plannedCase.TitleIntelligent;
          // Only the case's direct attachments can become deletable; its variant result
          // attachments are always added read-only.
          AddPlannedCaseAttachments(
            project,
            user,
            attachments,
            plannedCase,
            new PlannedTestCaseUserActionsController(project, user)
              .CanEditPlannedTestCase(plannedCase));
          break;
        case "planned-variant":
          PlannedTestCaseVariant variant = project.TestRunManager.GetPlannedTestCaseVariantByID(id);
          if (DBObjectBase.IsNullOrEmpty(variant))
          {
            return new AttachmentSourcesResult(
              JsonError(WebUiRes.UiTheVariantWasNotFound_9594AA6B));
          }

          // Variant visibility is judged through its parent planned case, so a variant without a
          // parent is reported as a missing planned case.
          PlannedTestCase variantPlannedCase = variant.PlannedTestCase;
          if (DBObjectBase.IsNullOrEmpty(variantPlannedCase))
          {
            return new AttachmentSourcesResult(
              JsonError(WebUiRes.UiThePlannedTestCaseWasNotFound_DB428A1E));
          }

          if (!CanViewPlannedTestCase(project, user, variantPlannedCase))
          {
            return new AttachmentSourcesResult(JsonForbidden());
          }

          // The fallback applies only when TitleIntelligent is null; an empty string is kept as
          // the title.
          title = variant.TitleIntelligent ?? variant.Title;
          // The parent case's attachments appear next to the variant's results, labelled as test
          // case and read-only.
          AddAttachments(
            attachments,
            variantPlannedCase.Attachments,
            WebUiRes.UiTestCase_926CE325);
          AddPlannedVariantResultAttachments(project, user, attachments, variant);
          break;
        default:
          return new AttachmentSourcesResult(
            JsonError(WebUiRes.UiTheItemTypeIsInvalid_0F09AD48));
      }

      // A result built this way has a null Result, which is what DownloadSelectedAttachments tests
      // to tell success from an error.
      return new AttachmentSourcesResult(title, attachments);
    }

    private static bool CanViewTestTemplate(
      Project project,
      User user,
      TestPlan plan)
    {
      // The TestUser role grants view access on its own; the tree check runs only for other users
      // because of the short-circuit.
      return UserManager.UserHasRole(user, UserRole.TestUser)
             || new TestPlanTreeController(project, user).CanViewTestTemplate(plan);
    }

    /// <summary>
    /// Recursively collects all visible attachments below one planned unit.
    /// </summary>
    private void AddPlannedUnitAttachments(
      Project project,
      User user,
      List<AttachmentSource> target,
      PlannedTestUnit plannedUnit)
    {
      // A unit the user cannot see prunes its whole subtree, including descendants that would be
      // visible by themselves. Cases are added before child units, so the list runs depth-first,
      // and that order becomes the ZIP entry order.
      if (!CanViewPlannedTestUnit(project, user, plannedUnit))
      {
        return;
      }

      foreach (PlannedTestCase plannedCase in plannedUnit.GetChildPlannedTestCases(false))
      {
        AddPlannedCaseAttachments(project, user, target, plannedCase);
      }

      foreach (PlannedTestUnit childPlannedUnit in plannedUnit.GetChildPlannedTestUnits(false))
      {
        AddPlannedUnitAttachments(project, user, target, childPlannedUnit);
      }
    }

    /// <summary>
    /// Collects all attachments belonging to one planned test case and, once
    /// the test is run, to all physical test-run results produced by it.
    /// </summary>
    private void AddPlannedCaseAttachments(
      Project project,
      User user,
      List<AttachmentSource> target,
      PlannedTestCase plannedCase,
      bool canDeleteDirectAttachments = false)
    {
      // The delete flag applies only to the case's direct attachments and is false on every
      // recursive path.
      if (!CanViewPlannedTestCase(project, user, plannedCase))
      {
        return;
      }

      AddAttachments(target, plannedCase.Attachments, WebUiRes.UiTestCase_926CE325, canDeleteDirectAttachments);

      foreach (PlannedTestCaseVariant variant in plannedCase.Variants)
      {
        AddPlannedVariantResultAttachments(project, user, target, variant);
      }
    }

    /// <summary>
    /// Adds one variant's result attachments only when its parent case is visible, belongs to a
    /// test run, and the user may export that run's attachments. The label is the variant title, or
    /// the generic test-result label when the title is blank.
    /// </summary>
    private void AddPlannedVariantResultAttachments(
      Project project,
      User user,
      List<AttachmentSource> target,
      PlannedTestCaseVariant variant)
    {
      // The parent is checked again here so that the "planned-variant" branch gets the same gating
      // as the recursive path.
      PlannedTestCase plannedCase = variant.PlannedTestCase;
      if (DBObjectBase.IsNullOrEmpty(plannedCase))
      {
        return;
      }

      if (!CanViewPlannedTestCase(project, user, plannedCase))
      {
        return;
      }

      TestRun testRun = plannedCase.TestRun;
      // A planned case without a run has produced no results, so it contributes nothing.
      if (DBObjectBase.IsNullOrEmpty(testRun))
      {
        return;
      }

      if (!new TestRunUserActionsController(project, user).CanExportAttachments(testRun))
      {
        return;
      }

      // A missing ResultItem yields null, which AddAttachments treats as an empty collection.
      AddAttachments(
        target,
        variant.ResultItem?.Attachments,
        string.IsNullOrWhiteSpace(variant.Title) ? WebUiRes.UiTestResult_E320AD4F : variant.Title);
    }

    /// <summary>
    /// Adds all visible attachments belonging to the physical test results of
    /// one test run.
    /// </summary>
    private void AddTestRunResultAttachments(
      Project project,
      User user,
      List<AttachmentSource> target,
      TestRun testRun)
    {
      // Only result attachments depend on export rights; when they are denied, the run's own
      // attachments added earlier remain.
      if (!new TestRunUserActionsController(project, user).CanExportAttachments(testRun))
      {
        return;
      }

      foreach (TestRunAttachmentExportItem item in TestRunAttachmentExportHelper
        .CollectResultAttachments(
          testRun,
          includeEmptyResults: true,
          resultConfigurationFolderName: null))
      {
        // Unlike AddAttachments, no file-existence or dynamic-link filter is applied. Each export
        // item is added as returned, labelled by its relative folder name or by the generic
        // test-result label when that name is blank.
        target.Add(new AttachmentSource(
          item.Attachment,
          string.IsNullOrWhiteSpace(item.RelativeFolderName)
            ? WebUiRes.UiTestResult_E320AD4F
            : item.RelativeFolderName,
          false));
      }
    }

    private static void AddAttachments(
      List<AttachmentSource> target,
      IEnumerable<Attachment> attachments,
      string source,
      bool canDelete = false)
    {
      // A null collection adds nothing, which lets callers pass a null-propagated collection
      // straight through.
      if (attachments == null)
      {
        return;
      }

      foreach (Attachment attachment in attachments)
      {
        // Attachments whose file is missing and which are not dynamically linked are dropped
        // silently.
        if (attachment.FileExists || attachment.IsDynamicallyLinked)
        {
          target.Add(new AttachmentSource(attachment, source, canDelete));
        }
      }
    }

    private List<PerformedTestsAttachmentViewModel> CreateAttachmentModels(
      IEnumerable<AttachmentSource> attachments)
    {
      // The same attachment can arrive through several paths, and only the first occurrence is
      // kept. For example, if ID 7 arrives first as read-only and later as deletable, the view
      // shows it read-only with the first source label. IDs of zero or below are skipped entirely.
      HashSet<int> addedIds = new();
      List<PerformedTestsAttachmentViewModel> models = new();

      foreach (AttachmentSource source in attachments)
      {
        Attachment attachment = source.Attachment;
        if (attachment.ID <= 0 || !addedIds.Add(attachment.ID))
        {
          continue;
        }

        string displayName = GetAttachmentDisplayName(attachment);
        // Only an existing, non-linked file gets the "document" preview kind. Dynamic links and
        // missing files get null, which also sets CanPreview false, although both URLs are still
        // built.
        string previewKind = attachment.IsDynamicallyLinked || !attachment.FileExists
          ? null
          : "document";

        // CanEdit is taken from the same delete flag, so editing is offered exactly where deleting
        // is.
        models.Add(new PerformedTestsAttachmentViewModel
        {
          ID = attachment.ID,
          FileName = displayName,
          OriginalFileName = attachment.FileName ?? string.Empty,
          Remarks = attachment.Remarks ?? string.Empty,
          FileSize = attachment.FileSize,
          FileSizeIntelli = attachment.PrintableFileSize,
          FileChangeDate = attachment.FormattedFileChangeDate,
          FileChangeDateSortValue = attachment.FileChangeDate.Ticks,
          Source = source.Source,
          IsDynamicallyLinked = attachment.IsDynamicallyLinked,
          CanEdit = source.CanDelete,
          CanDelete = source.CanDelete,
          PreviewKind = previewKind,
          CanPreview = previewKind != null,
          PreviewUrl = this.Url.Content($"~/project/attachment-preview/document/{attachment.ID}"),
          DownloadUrl = this.Url.Content($"~/project/attachment-preview/download/{attachment.ID}")
        });
      }

      // Strings sort with the default culture-sensitive comparer, first by source label and then
      // by display name.
      return models.OrderBy(x => x.Source).ThenBy(x => x.FileName).ToList();
    }

    private static string GetAttachmentDisplayName(Attachment attachment)
    {
      // A whitespace-only readable name counts as absent, and then the stored file name or an
      // empty string is used.
      if (!string.IsNullOrWhiteSpace(attachment.UserReadableName))
      {
        return attachment.UserReadableName;
      }

      return attachment.FileName ?? string.Empty;
    }

    /// <summary>
    /// Updates the display name and remarks of one selected planning attachment.
    /// </summary>
    /// <param name="itemKind">The attachment owner type.</param>
    /// <param name="id">The id of the planning element that owns the preview.</param>
    /// <param name="attachmentId">The selected attachment id.</param>
    /// <param name="request">The new metadata.</param>
    /// <returns>The refreshed compact attachment view.</returns>
    [HttpPost("attachments/{itemKind}/{id:int}/{attachmentId:int}/update")]
    [Produces("application/json")]
    public IActionResult UpdateAttachment(
      [FromRoute] string itemKind,
      [FromRoute] int id,
      [FromRoute] int attachmentId,
      [FromBody] AttachmentMetadataUpdateRequest request)
    {
      return this.DoCallExceptionWrapped(() =>
      {
        Project project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        // This is a coarse gate on the test plan root, checked before the request is validated.
        RootNodeTreeController treeController = new RootNodeTreeController(project, user);
        if (!treeController.CanViewTestPlanRoot())
        {
          return JsonForbidden();
        }

        // Only the display name is required; Remarks is passed on even when null.
        if (request == null || string.IsNullOrWhiteSpace(request.UserReadableName))
        {
          return JsonError(WebUiRes.UiTheAttachmentDisplayNameIsRequired_Manual);
        }

        PlanningAttachmentMutationResult result = PlanningAttachments.Update(
          project,
          user,
          itemKind,
          id,
          attachmentId,
          request.UserReadableName,
          request.Remarks);

        if (!result.IsSuccess)
        {
          // Failure codes are mapped by PlanningAttachmentError, with the display-name message
          // supplied as the fallback text.
          return PlanningAttachmentError(
            result.Code,
            itemKind,
            result.Message,
            WebUiRes.UiTheAttachmentDisplayNameIsRequired_Manual);
        }

        // On success the response is rebuilt for the owning node, not for the single attachment.
        return CreateAttachmentsResponse(project, user, itemKind, id);
      });
    }

    /// <summary>
    /// Deletes only explicitly selected direct attachments from one planning element.
    /// </summary>
    /// <param name="itemKind">The attachment owner type.</param>
    /// <param name="id">The planning element id.</param>
    /// <param name="request">The selected attachment ids.</param>
    /// <returns>JSON result with the refreshed attachment overview.</returns>
    [HttpPost("attachments/{itemKind}/{id:int}/delete-selected")]
    [Produces("application/json")]
    public IActionResult DeleteSelectedAttachments(
      [FromRoute] string itemKind,
      [FromRoute] int id,
      [FromBody] AttachmentIdsRequest request)
    {
      return this.DoCallExceptionWrapped(() =>
      {
        Project project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        RootNodeTreeController treeController = new RootNodeTreeController(project, user);
        if (!treeController.CanViewTestPlanRoot())
        {
          return JsonForbidden();
        }

        // A null request or list becomes empty, non-positive IDs are dropped and duplicates
        // removed. For example, [3, 3, 0, -1, 5] becomes [3, 5].
        List<int> attachmentIds = (request?.AttachmentIds ?? Array.Empty<int>())
          .Where(attachmentId => attachmentId > 0)
          .Distinct()
          .ToList();

        // A request that is empty after filtering is answered with the not-found message instead
        // of reaching DeleteMany.
        if (attachmentIds.Count <= 0)
        {
          return JsonError(WebUiRes.UiTheAttachmentWasNotFound_22585B02);
        }

        PlanningAttachmentMutationResult result = PlanningAttachments.DeleteMany(
          project,
          user,
          itemKind,
          id,
          attachmentIds);

        if (!result.IsSuccess)
        {
          return PlanningAttachmentError(
            result.Code,
            itemKind,
            result.Message,
            WebUiRes.UiTheAttachmentWasNotFound_22585B02);
        }

        return CreateAttachmentsResponse(project, user, itemKind, id);
      });
    }

    /// <summary>
    /// Exports only the selected attachments of the previewed planning element as ZIP.
    /// </summary>
    /// <param name="itemKind">The preview item kind.</param>
    /// <param name="id">The planning element id.</param>
    /// <param name="attachmentIds">The selected attachment ids.</param>
    /// <returns>A ZIP file of selected attachments or an error result.</returns>
    [HttpGet("attachments/{itemKind}/{id:int}/download-selected")]
    public async Task<IActionResult> DownloadSelectedAttachments(
      [FromRoute] string itemKind,
      [FromRoute] int id,
      [FromQuery] int[] attachmentIds)
    {
      return await this.DoCallExceptionWrapped(async () =>
      {
        Project project = this.GetCurrentProject();
        if (project == null)
        {
          return ProjectNotFound();
        }

        User user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        if (user == null)
        {
          return UserNotFound();
        }

        RootNodeTreeController treeController = new RootNodeTreeController(project, user);
        if (!treeController.CanViewTestPlanRoot())
        {
          // This file endpoint answers with a non-JSON forbidden result, unlike the JSON endpoints
          // above.
          return HttpForbiddenResult();
        }

        // A missing query array gives null and a list of only non-positive IDs gives an empty set;
        // both end in BadRequest.
        HashSet<int> selectedAttachmentIds = attachmentIds == null
          ? null
          : new HashSet<int>(attachmentIds.Where(attachmentId => attachmentId > 0));

        if (selectedAttachmentIds == null || selectedAttachmentIds.Count <= 0)
        {
          return this.BadRequest(WebResources.NoData);
        }

        // The sources are rebuilt with the same visibility and branch rules as the preview, and
        // errors from that step, such as not found or forbidden, are returned unchanged.
        AttachmentSourcesResult sources = CreateAttachmentSources(project, user, itemKind, id);
        if (sources.Result != null)
        {
          return sources.Result;
        }

        // Requested IDs that are not among this node's visible sources are ignored without error.
        List<AttachmentSource> selectedSources = sources.Attachments
          .Where(source => selectedAttachmentIds.Contains(source.Attachment.ID))
          .ToList();

        if (selectedSources.Count <= 0)
        {
          return this.BadRequest(WebResources.NoData);
        }

        var zipStream = await CreatePerformedTestsAttachmentZipStream(selectedSources);
        // When every selected file is missing on disk (entries are only written for existing
        // files), the archive is empty, so it is reported as no data instead of sending an empty ZIP.
        if (!selectedSources.Any(source => source.Attachment.FilePath?.Exists == true))
        {
          return this.BadRequest(WebResources.NoData);
        }

        // The name is the node title, a separator, and the localized attachments label lower-cased
        // in the current UI culture, passed through MakeValidFileName.
        var downloadName = SybeNixStringHelper.MakeValidFileName(
          $"{sources.Title} - {WebUiRes.UiAttachments_2C7A4201.ToLower(System.Globalization.CultureInfo.CurrentUICulture)}.zip",
          null);

        // FileStreamResult disposes the memory stream after writing it to the response.
        return this.File(zipStream, "application/zip", downloadName);
      });
    }

    private static async Task<MemoryStream> CreatePerformedTestsAttachmentZipStream(
      IEnumerable<AttachmentSource> attachments)
    {
      // The whole archive is built in memory before it is sent.
      var zipStream = new MemoryStream();
      // Entry names are compared case-insensitively so that two entries cannot differ only in
      // letter case.
      HashSet<string> usedEntryNames = new(StringComparer.OrdinalIgnoreCase);

      // leaveOpen keeps the MemoryStream usable after the archive is disposed, because disposal
      // writes the central directory into it.
      using (var zipArchive = new System.IO.Compression.ZipArchive(
               zipStream,
               System.IO.Compression.ZipArchiveMode.Create,
               leaveOpen: true))
      {
        foreach (AttachmentSource source in attachments)
        {
          var attachmentFile = source.Attachment.FilePath;
          // Missing files are skipped, so the archive can have fewer entries than the selection.
          if (attachmentFile == null || !attachmentFile.Exists)
          {
            continue;
          }

          // The name is made unique against usedEntryNames, which collects names across all
          // entries of this archive.
          var entryPath = CreateUniquePerformedTestsAttachmentZipEntryPath(source, usedEntryNames);
          var entry = zipArchive.CreateEntry(entryPath, System.IO.Compression.CompressionLevel.Fastest);
          // In Create mode only one entry may be open at a time, so the entry stream must be
          // disposed at the end of each iteration before the next CreateEntry.
          await using Stream entryStream = entry.Open();
          await using var attachmentStream = attachmentFile.OpenRead();
          await attachmentStream.CopyToAsync(entryStream);
        }
      }

      // The position is reset only after the archive has been disposed and flushed, so the caller
      // reads a complete ZIP from the start.
      zipStream.Position = 0;
      return zipStream;
    }
  }
}
