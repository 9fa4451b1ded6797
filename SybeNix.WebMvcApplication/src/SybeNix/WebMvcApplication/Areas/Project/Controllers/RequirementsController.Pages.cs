/*
 * Serves the requirements tree page and two actions on it. Index builds the tree items for the
 * current project and user. Create adds a folder, document or chapter under the chosen parent and
 * then redirects back to the tree. LinkTestCase links a test case to a chapter and answers JSON.
 * Each action resolves the project first and the user second, and answers not-found for either one
 * before it touches the requirements manager. CodeText turns a failing structure or link code into
 * localized text, which Create shows as a toast and LinkTestCase returns as the JSON message.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
   using System.Linq;
   using Microsoft.AspNetCore.Mvc;
   using SybeNix.WebMvcApplication.Code.Http;
   using SybeNix.Runtime.Code.BusinessLogic.Chaining;
   using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
   using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
   using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Requirements;
   using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;
   using SybeNix.WebMvcApplication.Localization;

   /// <summary>
   /// The requirements tree page, creating its folders, documents and chapters, and linking a test case to a chapter.
   /// </summary>
   public sealed partial class RequirementsController
   {
      [HttpGet("")]
      public IActionResult Index() => DoCallExceptionWrapped(() =>
      {
         var project = this.GetCurrentProject();
         if (project == null) return ProjectNotFound();
         var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
         if (user == null) return UserNotFound();
         // The view reads this flag. The tree items are built even when requirements are disabled.
         ViewData["RequirementsEnabled"] = project.Settings.RequirementsEnabled;
         return View(new RequirementTreeViewModelHelper(project, user).CreateTreeItems());
      });

      [HttpPost("create")]
      [ValidateAntiForgeryToken]
      public IActionResult Create(RequirementCreateRequest request) => DoCallExceptionWrapped(() =>
      {
         var project = this.GetCurrentProject();
         if (project == null) return ProjectNotFound();
         var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
         if (user == null) return UserNotFound();
         var manager = project.RequirementsManager;
         // A parent of the root kind gives a new folder or document a null parent folder, and
         // ParentId is then not looked up. Chapters ignore atRoot: a root parent matches neither
         // the document nor the chapter kind, so both parents passed to CreateChapter are null.
         bool atRoot = request.ParentItemKind == RequirementCreateRequest.RootKind;
         // Each item kind calls its own service method and keeps only the returned code. Example:
         // ItemKind chapter with ParentItemKind document and ParentId 7 passes document 7 and a
         // null parent chapter. An unknown ItemKind creates nothing and is reported as
         // TargetNotFound.
         var code = request.ItemKind switch
         {
            RequirementTreeItemViewModel.FolderKind => RequirementStructureService.CreateFolder(project, user, atRoot ? null : manager.GetFolderByID(request.ParentId), request.Title, null).Code,
            RequirementTreeItemViewModel.DocumentKind => RequirementStructureService.CreateDocument(project, user, atRoot ? null : manager.GetFolderByID(request.ParentId), request.Title).Code,
            RequirementTreeItemViewModel.ChapterKind => RequirementStructureService.CreateChapter(project, user,
               request.ParentItemKind == RequirementTreeItemViewModel.DocumentKind ? manager.GetDocumentByID(request.ParentId) : null,
               request.ParentItemKind == RequirementTreeItemViewModel.ChapterKind ? manager.GetChapterByID(request.ParentId) : null, request.Title, null).Code,
            _ => Code.BusinessLogic.Requirements.RequirementStructureCode.TargetNotFound,
         };
         // Only a code other than Succeeded adds a warning toast. The response is a redirect to
         // Index in both cases.
         if (code != Code.BusinessLogic.Requirements.RequirementStructureCode.Succeeded)
            ToastNotification.Warn(CodeText(code));
         return RedirectToAction(nameof(Index));
      });

      [HttpPost("link-test-case")]
      public IActionResult LinkTestCase([FromBody] RequirementLinkTestCaseRequest request) => DoCallExceptionWrapped(() =>
      {
         var project = this.GetCurrentProject();
         if (project == null) return ProjectNotFound();
         var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
         if (user == null) return UserNotFound();
         // The ids come unchanged from the JSON body. The operation is fixed to Link, so this
         // action never removes a link, and the result code is all it reads back.
         var result = new TestLibraryRequirementLinkService().Apply(project, user, request.TestCaseId, request.ChapterId, TestLibraryRequirementLinkOperation.Link);
         bool linked = result.Code == TestLibraryRequirementLinkCode.Succeeded;
         // The answer is a JSON object with IsSuccess in both outcomes, so a client has to read
         // IsSuccess rather than the status code.
         return Json(new { IsSuccess = linked, Message = linked ? WebUiRes.UiTheTestCaseWasLinkedToTheChapter_Manual : CodeText(result.Code) });
      });

      /// <summary>The text of a structure or link code (WebUiRes "Requirement_" and the code's name).</summary>
      private static string CodeText(System.Enum code) => SybeNix.WebMvcApplication.Localization.RequirementMaintenanceWebLocalization.Get("Requirement_" + code.DeclaredName());

      /// <summary>The test cases that cover a chapter, for its page.</summary>
      private static TestCase[] CoveringTestCases(Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter chapter) =>
         ChainingManager.GetChainedItems(chapter, true, false).OfType<TestCase>().ToArray();
   }
}
