/*
 * Serves the detail page of a requirement folder, document or chapter, and the actions behind its
 * header. Nearly every action runs through ItemAction. ItemAction resolves the project and user,
 * checks that requirements are switched on and loads the item with view or edit rights. It then
 * hands the item to the action, which dispatches on ReqFolder, ReqDocument or ReqChapter to the
 * matching typed service overload. Saving works with an edit fingerprint: the page sends the
 * fingerprint it was read with, and a successful save returns the new one for the next save.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
   using System;
   using System.Collections.Generic;
   using System.Data;
   using System.Linq;
   using Microsoft.AspNetCore.Mvc;
   using SybeNix.Runtime.Code.BusinessLogic;
   using SybeNix.Runtime.Code.BusinessLogic.Base;
   using SybeNix.Runtime.Code.BusinessLogic.Chaining;
   using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
   using SybeNix.Runtime.Code.BusinessLogic.Reviews;
   using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
   using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
   using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering;
   using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
   using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
   using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Requirements;
   using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;
   using SybeNix.WebMvcApplication.Code.Http;
   using SybeNix.WebMvcApplication.Localization;
   using SybeNix.WebMvcApplication.Code.Reporting;
   using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
   using User = SybeNix.Runtime.Code.BusinessLogic.UserManagement.User;

   /// <summary>
   /// The detail page of a requirement folder, document or chapter and the actions of its header: saving the basics,
   /// deleting, moving, pasting, and the Word, report and template exports.
   /// </summary>
   public sealed partial class RequirementsController
   {
      /// <summary>
      /// Folder and document pages never offer the AI reviewer.
      /// </summary>
      [HttpGet("folder/{id:int}")]
      public IActionResult Folder(int id) => DetailPage(RequirementTreeItemViewModel.FolderKind, id, false);

      [HttpGet("document/{id:int}")]
      public IActionResult Document(int id) => DetailPage(RequirementTreeItemViewModel.DocumentKind, id, false);

      /// <summary>The page of a viewable item: view Detail, whose partials show its model.</summary>
      private IActionResult DetailPage(string itemKind, int id, bool canUseAiReviewer) => DoCallExceptionWrapped(() =>
      {
         var project = this.GetCurrentProject();
         if (project == null) return ProjectNotFound();
         var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
         if (user == null) return UserNotFound();
         if (!project.Settings.RequirementsEnabled || GetRequirementAttachmentAware(project, user, itemKind, id, false) is not DBObjectBase item) return NotFound();
         var helper = new RequirementDetailViewModelHelper(project, user);
         // Any item that is not a folder or a document is treated as a chapter.
         var model = item switch
         {
            ReqFolder folder => helper.CreateFolderModel(folder),
            ReqDocument document => helper.CreateDocumentModel(document),
            _ => helper.CreateChapterModel((ReqChapter)item),
         };
         model.CanUseAiReviewer = canUseAiReviewer;
         // The attributes fingerprint lets a later attribute edit detect changes made since this
         // page was read.
         model.AttributesEditFingerprint = GetRequirementAttributeFingerprint(project, (Runtime.Code.BusinessLogic.Attributes.IAttributeAware)item);
         ViewData["Title"] = model.Title;
         // Only a chapter page gets its covering test cases.
         if (item is ReqChapter chapter) ViewData["CoveringTestCases"] = CoveringTestCases(chapter);
         // Ticket requirement import is offered only on a document page, and only when the import
         // source has a name.
         ViewData["TicketRequirementImportAvailable"] = item is ReqDocument && new TicketRequirementImportSource(project, user).Name != null;
         return View("Detail", model);
      });

      /// <summary>Title and description of a folder, document or chapter, checked against the fingerprint the page was read with.</summary>
      public sealed record RequirementBasicsSaveRequest(int Id, string ItemKind, string Title, string DescriptionHtml, string ExpectedEditFingerprint);

      /// <summary>
      /// The only action here that loads the item with edit rights (requireWrite true).
      /// </summary>
      [HttpPost("save")]
      [ValidateAntiForgeryToken]
      public IActionResult SaveBasics([FromBody] RequirementBasicsSaveRequest request) => ItemAction(request?.ItemKind, request?.Id ?? 0, true, (project, user, item) =>
      {
         // A fingerprint older than the stored item, or an item another user holds, refuses the save.
         try
         {
            // A null fingerprint means the save did not go through. The message is then the text
            // of the result code, and on success it is empty.
            var (code, fingerprint) = SaveBasics(project, user, item, request!);
            return Json(new { IsSuccess = fingerprint != null, Message = fingerprint != null ? string.Empty : CodeText(code), BasicsEditFingerprint = fingerprint });
         }
         catch (Exception exception) when (exception is DBConcurrencyException or Runtime.Code.BusinessLogic.Locking.LockException)
         {
            return Json(new { IsSuccess = false, Message = WebEditLocalization.Conflict });
         }
      });

      /// <summary>
      /// Picks the typed Update overload by the item's kind, with anything else treated as a
      /// chapter, and folds each typed result into code and fingerprint.
      /// </summary>
      private static (RequirementStructureCode, string?) SaveBasics(Project project, User user, DBObjectBase item, RequirementBasicsSaveRequest request) =>
         item switch
         {
            ReqFolder folder => Saved(RequirementStructureService.Update(project, user, folder, request.Title, request.DescriptionHtml, request.ExpectedEditFingerprint)),
            ReqDocument document => Saved(RequirementStructureService.Update(project, user, document, request.Title, request.DescriptionHtml, request.ExpectedEditFingerprint)),
            _ => Saved(RequirementStructureService.Update(project, user, (ReqChapter)item, request.Title, request.DescriptionHtml, request.ExpectedEditFingerprint)),
         };

      /// <summary>
      /// The new fingerprint is read from the saved item, and a null item gives a null fingerprint.
      /// The client sends that value with its next save.
      /// </summary>
      private static (RequirementStructureCode, string?) Saved<T>(RequirementStructureResult<T> result) where T : DBObjectBase =>
         (result.Code, result.Item == null ? null : RequirementStructureService.ReadBasicsEditFingerprint(result.Item));

      [HttpPost("delete")]
      [ValidateAntiForgeryToken]
      public IActionResult DeleteItem([FromBody] RequirementItemActionRequest request) => ItemAction(request?.ItemKind, request?.Id ?? 0, false, (project, user, item) =>
      {
         // Each typed Delete returns a trash entry id, which goes back to the client for a later
         // restore.
         var (code, trashEntryId) = item switch
         {
            ReqFolder folder => Deleted(RequirementStructureService.Delete(project, user, folder)),
            ReqDocument document => Deleted(RequirementStructureService.Delete(project, user, document)),
            _ => Deleted(RequirementStructureService.Delete(project, user, (ReqChapter)item)),
         };
         return Json(new RequirementsBatchActionResult { IsSuccess = code == RequirementStructureCode.Succeeded, Message = StructureMessage(code), TrashEntryId = trashEntryId });
      });

      /// <summary>No message for a change made, else the text of the code (such as "Nothing was changed.").</summary>
      private static string StructureMessage(RequirementStructureCode code) => code == RequirementStructureCode.Succeeded ? string.Empty : CodeText(code);

      /// <summary>
      /// Keeps only the code and the trash entry id from a typed delete result.
      /// </summary>
      private static (RequirementStructureCode, Guid?) Deleted<T>(RequirementStructureResult<T> result) where T : DBObjectBase => (result.Code, result.TrashEntryId);

      [HttpPost("move")]
      [ValidateAntiForgeryToken]
      public IActionResult MoveItem([FromBody] RequirementItemMoveRequest request) => ItemAction(request?.ItemKind, request?.Id ?? 0, false, (project, user, item) =>
      {
         // A direction the service cannot parse is answered with 400 before anything is reordered.
         if (!RequirementStructureService.TryParseDirection(request!.Direction, out var direction)) return BadRequest();
         var code = item switch
         {
            ReqFolder folder => RequirementStructureService.Reorder(project, user, folder, direction).Code,
            ReqDocument document => RequirementStructureService.Reorder(project, user, document, direction).Code,
            _ => RequirementStructureService.Reorder(project, user, (ReqChapter)item, direction).Code,
         };
         return Json(new { IsSuccess = code == RequirementStructureCode.Succeeded, Message = StructureMessage(code) });
      });

      /// <summary>Copies or moves (Operation "cut") the copied item into the target item.</summary>
      [HttpPost("paste")]
      [ValidateAntiForgeryToken]
      public IActionResult Paste([FromBody] RequirementPasteRequest request) => ItemAction(request?.TargetItemKind, request?.TargetId ?? 0, false, (project, user, target) =>
      {
         // The source only needs view rights, while the target was loaded by ItemAction. A source
         // that is missing or not viewable does not match any case below and gives InvalidTarget.
         var source = GetRequirementAttachmentAware(project, user, request!.SourceItemKind, request.SourceId, false);
         // Only "cut" in any letter case moves the item; every other value, including null, copies
         // it.
         bool move = string.Equals(request.Operation, "cut", StringComparison.OrdinalIgnoreCase);
         // Four pairings are accepted: a folder or a document into a folder, and a chapter into a
         // document or under another chapter. A chapter pasted on a document goes to the top level
         // (null parent). A chapter pasted on a chapter goes into that chapter's document, under
         // it. Every other pairing is InvalidTarget.
         var code = (source, target) switch
         {
            (ReqFolder item, ReqFolder into) => move ? RequirementStructureService.Move(project, user, item, into).Code : RequirementStructureService.Copy(project, user, item, into).Code,
            (ReqDocument item, ReqFolder into) => move ? RequirementStructureService.Move(project, user, item, into).Code : RequirementStructureService.Copy(project, user, item, into).Code,
            (ReqChapter item, ReqDocument into) => move ? RequirementStructureService.Move(project, user, item, into, null).Code : RequirementStructureService.Copy(project, user, item, into, null).Code,
            (ReqChapter item, ReqChapter into) => move ? RequirementStructureService.Move(project, user, item, into.Document, into).Code : RequirementStructureService.Copy(project, user, item, into.Document, into).Code,
            _ => RequirementStructureCode.InvalidTarget,
         };
         return Json(new { IsSuccess = code == RequirementStructureCode.Succeeded, Message = StructureMessage(code) });
      });

      /// <summary>A document or chapter as a Word (or other RichEdit) file.</summary>
      [HttpGet("{itemKind}/{id:int}/word-export")]
      public IActionResult ExportWord(string itemKind, int id, [FromQuery] string format, [FromServices] RequirementWordExportService exportService) => ItemAction(itemKind, id, false, (project, user, item) =>
      {
         // The export service loads the item again by kind and id. Without an artifact the reply
         // is 400 with the name of its code.
         var generated = exportService.Generate(project, user, itemKind, id, format);
         return generated.Artifact == null ? BadRequest(generated.Code.ToString()) : File(generated.Artifact.Content, generated.Artifact.ContentType, generated.Artifact.FileName);
      });

      /// <summary>The requirements report of a folder, document or chapter: the item and all below it, as .xlsx.</summary>
      [HttpGet("{itemKind}/{id:int}/report-export")]
      public IActionResult ExportReport(string itemKind, int id) => ItemAction(itemKind, id, false, (project, user, item) =>
      {
         // The report table walks the item's whole subtree, skipping branches the user cannot
         // view.
         var report = CreateRequirementsReport(project, user, item);
         // The column names become the header row of the workbook, and each row's values follow in
         // column order.
         var headers = report.Table.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray();
         return File(ReportTableWorkbook.Create(headers, report.Table.Rows.Cast<DataRow>().Select(row => row.ItemArray)),
            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", MakeLocalizedDownloadFileName(report.Title, WebUiRes.UiRequirementsReport_63F081FD, "xlsx"));
      });

      /// <summary>
      /// One row per folder, document and chapter from the item down: its kind, path, title, plain description, review
      /// state, the test cases linked to a chapter that the user can see, and the attachments.
      /// </summary>
      private static RequirementsReportResult CreateRequirementsReport(Project project, User user, DBObjectBase root)
      {
         // Every cell is added as given to string columns, in the order Type, Path, Title,
         // Description, ReviewState, LinkedTestCases and Attachments.
         var table = new DataTable();
         foreach (var column in new[] { "Type", "Path", "Title", "Description", "ReviewState", "LinkedTestCases", "Attachments" }) table.Columns.Add(column);
         // Totals for the report result, filled in while walking: items of each kind, attachments,
         // and the linked test cases the user can or cannot see.
         int folders = 0, documents = 0, chapters = 0, attachments = 0, visible = 0, hidden = 0;
         var testCaseViewer = new TestCaseTreeController(project, user);
         void Add(DBObjectBase item)
         {
            string linked = string.Empty;
            if (item is ReqChapter chapter)
            {
               // Test cases the user cannot view are counted as hidden and left out of the cell. A
               // chapter linked to 5 test cases of which 3 are viewable adds 3 to visible and 2 to
               // hidden, and lists the 3 as "ID: Title", joined with commas.
               var testCases = ChainingManager.GetChainedItems(chapter, true, false).OfType<TestCase>().ToArray();
               var shown = testCases.Where(testCase => testCaseViewer.CanViewTestCase(testCase)).ToArray();
               visible += shown.Length;
               hidden += testCases.Length - shown.Length;
               linked = string.Join(", ", shown.Select(testCase => $"{testCase.ID}: {testCase.Title}"));
            }
            // A null attachment collection counts as none.
            var files = ((Runtime.Code.BusinessLogic.Attachments.IAttachmentAware)item).Attachments?.Cast<Runtime.Code.BusinessLogic.Attachments.Attachment>().ToArray() ?? [];
            attachments += files.Length;
            // Path is empty for an item without a visual path. The description is taken raw for
            // the item's kind and converted to plain text, and a missing one becomes an empty
            // string.
            table.Rows.Add(item.UserReadableObjectType, (item as Runtime.Code.BusinessLogic.Path.IVisualPathProvider)?.FullVisualPath, ((ITitle)item).Title,
               SybeNix.Runtime.Code.Helper.SybeNixHtmlHelper.ConvertHtmlToPlainText(item switch { ReqFolder f => f.DescriptionRaw, ReqDocument d => d.DescriptionRaw, _ => ((ReqChapter)item).DescriptionRaw } ?? string.Empty),
               (item as IReviewable)?.UserReadableReviewItemEditState, linked, string.Join(", ", files.Select(file => file.UserReadableName ?? file.FileName)));
         }
         void Walk(DBObjectBase item)
         {
            // An item the user cannot view is skipped along with everything below it, since the
            // walk does not go into its children.
            switch (item)
            {
               case ReqFolder folder when new Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqFolderTreeController(project, user).CanViewFolder(folder):
                  folders++; Add(folder);
                  // Child folders are walked before child documents, so each folder's rows come
                  // before its documents' rows.
                  foreach (ReqFolder child in folder.ChildFolders) Walk(child);
                  foreach (ReqDocument child in folder.ChildDocuments) Walk(child);
                  break;
               case ReqDocument document when new Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqDocumentTreeController(project, user).CanViewDocument(document):
                  documents++; Add(document);
                  // Each row is added before its children's rows, so the table reads in tree order
                  // from the top.
                  foreach (ReqChapter child in document.Chapters) Walk(child);
                  break;
               case ReqChapter chapter when new Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqChapterTreeController(project, user).CanViewChapter(chapter):
                  chapters++; Add(chapter);
                  foreach (ReqChapter child in chapter.ChildChapters) Walk(child);
                  break;
            }
         }
         // If the root itself is not viewable, the table stays empty and every count stays zero.
         Walk(root);
         return new RequirementsReportResult(table, ((ITitle)root).Title, folders, documents, chapters, attachments, visible, hidden);
      }

      /// <summary>An HTML template report (the project's reqfolder, reqdocument or reqchapter templates) rendered for the item.</summary>
      [HttpGet("{itemKind}/{id:int}/report/html-template")]
      public IActionResult HtmlTemplateReport(string itemKind, int id, [FromQuery] string templateFileName) => ItemAction(itemKind, id, false, (project, user, item) =>
      {
         // The route kind is lowercased and prefixed, so "Chapter" or "chapter" becomes
         // "reqchapter".
         string reportKind = "req" + itemKind.ToLowerInvariant();
         var report = HtmlTemplateReportFileProvider.Resolve(project, reportKind, reportKind, templateFileName);
         // An unknown template or one that is not allowed answers 404.
         if (report == null) return NotFound();
         var host = project.Context.Host;
         // The item is the only object in the render scope. Resource folder and UI language come
         // from the project's host.
         string html = SybeNix.DynamicScripting.Code.TemplateScripting.RenderInterpreter.QuickRender(project, user, report.FilePath,
            new MyRenderScopeContextProvider([item]), new MyRenderAdditionalInfoProvider(host.FolderStorageManager.ResourcesBaseFolder, host.UsedUILanguage2));
         return Content(html, "text/html; charset=utf-8");
      });

      /// <summary>A runtime report of the item's category (ReqFolder, ReqDocument, ReqChapter) in the report viewer.</summary>
      [HttpGet("{itemKind}/{id:int}/report/runtime")]
      public IActionResult RuntimeReport(string itemKind, int id, [FromQuery] string report) => ItemAction(itemKind, id, false, (project, user, item) =>
      {
         // Any item that is not a folder or a document is treated as a chapter.
         string category = item switch { ReqFolder => "ReqFolder", ReqDocument => "ReqDocument", _ => "ReqChapter" };
         var scope = (Runtime.Code.BusinessLogic.Permissions.IPermittableObject)item;
         // Only reports the user can run for this category and scope are listed. The token must
         // match exactly, case included.
         var reportItem = SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports.ProjectReportDesignerStorage.GetRunnableObjectItems(project, user, category, scope)
            .FirstOrDefault(x => string.Equals(x.Token, report, StringComparison.Ordinal));
         if (reportItem == null) return NotFound();
         // The report is built for the same category, scope and token that were just found, with
         // the app's absolute root as its base path.
         return View("~/Areas/Project/Views/Reports/RuntimeViewer.cshtml", new SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryMaintenance.ReportsRuntimeViewerViewModel
         {
            ProjectName = project.Name,
            Title = reportItem.DisplayName,
            Category = ((ITitle)item).Title,
            IsProjectReport = reportItem.IsProjectReport,
            Report = SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports.ProjectReportDesignerStorage.CreateRunnableObjectReport(
               project, user, category, scope, reportItem.Token, HttpContext.ReplaceTildeAbsolute("~/")),
         });
      });

      /// <summary>
      /// Runs the action on a folder, document or chapter the user can view (and, with <paramref name="requireWrite"/>,
      /// edit); requirements switched off or an unknown item answer 404.
      /// </summary>
      private IActionResult ItemAction(string? itemKind, int id, bool requireWrite, Func<Project, User, DBObjectBase, IActionResult> action) => DoCallExceptionWrapped(() =>
      {
         // Checks run in this order: project, user, requirements switched on, then item with the
         // rights asked for. A missing project or user gets its own not-found result.
         var project = this.GetCurrentProject();
         if (project == null) return ProjectNotFound();
         var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
         if (user == null) return UserNotFound();
         // A null kind becomes an empty string before the lookup. An unknown item, a missing right
         // or a switched-off requirements area all give the same 404 message.
         if (!project.Settings.RequirementsEnabled || GetRequirementAttachmentAware(project, user, itemKind ?? string.Empty, id, requireWrite) is not DBObjectBase item)
            return NotFound(WebUiRes.UiTheRequirementItemWasNotFound_9556364D);
         return action(project, user, item);
      });
   }
}
