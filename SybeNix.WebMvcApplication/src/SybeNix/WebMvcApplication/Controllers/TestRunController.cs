/*
 * Serves the pages and AJAX endpoints for test runs: creating a run from a test plan, stepping
 * through its planned test case variants, saving results, uploads and bug tracker tickets, and
 * finishing the run. New (GET) feeds the chooser partials, and New (POST) builds the run through
 * the runtime FillTestRunFromTemplate. RunContent picks the shown variant with
 * GetCurrentTestCaseVariant, which also moves the edit lock from the previous variant to the new
 * one. coreGetTestCases caches a run's variant list under this controller's type name, so each
 * action that changes a run clears that cache group and the TestRunsController one.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using SybeNix.Runtime.Code.Base.Helpers;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Properties;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.WebMvcApplication.Code.AppHost;
using SybeNix.WebMvcApplication.Code.Base;
using SybeNix.WebMvcApplication.Code.BugTrackingAndDocumenting.Code;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Filters;
using SybeNix.WebMvcApplication.ViewModels.TestCase;
using SybeNix.WebMvcApplication.ViewModels.TestRun;
using Attachment=SybeNix.Runtime.Code.BusinessLogic.Attachments.Attachment;
using IChainElement=SybeNix.Runtime.Code.BusinessLogic.Chaining.IChainElement;
#endregion

namespace SybeNix.WebMvcApplication.Controllers
{
  /// <summary>
  /// Every action works against CurrentProject and the shared WebHost.Current services, such as
  /// cache, lock manager, attachment manager and bug tracker module, so none of them keeps state
  /// between requests.
  /// </summary>
  [CustomAuthorization]
  public class TestRunController : GarravioControllerBase
  {
    #region ActionResult TestCasesChooser

    /// <summary>
    /// Hands only the test plan id to the partial view, which loads its own data.
    /// </summary>
    public ActionResult TestCasesChooser(int id)
    {
      return PartialView("Partials/TestCasesChooser", id);
    }

    #endregion

    #region ActionResult VariantsChooser

    /// <summary>
    /// Builds the variant table for the plan with the given ID, chosen from the plans the current
    /// user may see; First throws if no such plan is in that list.
    /// </summary>
    public ActionResult VariantsChooser(int id)
    {
      var model = new StartTestRunModel();
      TestPlanCollection testPlans;
      // The model that comes back is the same instance that was passed in, now filled with the
      // user's plans and the predefined environment names; the out parameter returns the full plan
      // objects for the lookup below.
      model = fillTestPlansAndEnvironments(model, out testPlans);
      model.TestPlan = testPlans.First(x => x.ID == id);

      model.TestVariants = getTestVariants(model.TestPlan);

      return PartialView("Partials/VariantsChooser", model);
    }

    #endregion

    #region ActionResult New

    /// <summary>
    /// Shows the start form for a new test run. h is matched against TestPlan.Hash, not ID; with no
    /// h the first plan the user can see is preselected.
    /// </summary>
    public ActionResult New(int? h)
    {
      var model = new StartTestRunModel();

      TestPlanCollection testPlans;
      model = fillTestPlansAndEnvironments(model, out testPlans);

      // FirstOrDefault leaves TestPlan null when the user has no plans or no plan has that hash,
      // and the guarded blocks below then skip their plan-dependent defaults.
      model.TestPlan = h == null
                         ? testPlans.FirstOrDefault()
                         : testPlans.FirstOrDefault(x => x.Hash == h);

      if (model.TestPlans.Any() && model.TestPlan != null)
      {
        // The default title and the flat list of the plan's template test cases are only filled
        // when a plan was found.
        model.Title = CurrentProject.Settings.GetNewTestRunDefaultName(model.TestPlan);
        model.TestCases = model.TestPlan.TemplateAllPlannedTestCasesDeepFlat;
      }

      model.CreateTestRunsWithWizard = CurrentProject.Settings.CreateTestRunsWithWizard;

      // No variant table is built without a plan, because getTestVariants needs one to query the
      // distinct variants.
      model.TestVariants = model.TestPlan == null ? null : getTestVariants(model.TestPlan);

      model.TestPlanId = model.TestPlanId;

      return View("Start", model);
    }

    #region DataTable getTestVariants(TestPlan testplan)

    /// <summary>
    /// Builds a grid of the plan's distinct planned test case variants: column 0 "Checked", column
    /// 1 "Id", then one column per test variant of the project, named by its title. Each row holds
    /// one variant's value names, with "-" where that variant sets no value. Example: variants OS
    /// and Browser, with a row that only sets OS to Windows, give the row True, 12, Windows, "-".
    /// </summary>
    private DataTable getTestVariants(TestPlan testplan)
    {
      var dt = new DataTable();

      var testVariantCollection = CurrentProject.TestVariantManager.GetAllTestVariants();

      // The columns are added without a type, so they hold strings; the true written into
      // "Checked" is stored as its text form.
      dt.Columns.Add("Checked");
      dt.Columns.Add("Id");

      foreach (TestVariant testVariant in testVariantCollection)
      {
        // Column names come from variant titles, so two variants with the same title make
        // Columns.Add throw.
        dt.Columns.Add(testVariant.Title);
      }

      PlannedTestCaseVariantCollection distinctPlannedTestCaseVariants =
        CurrentProject.TestRunManager.GetAllDistinctPlannedTestCaseVariants(testplan);

      foreach (PlannedTestCaseVariant plannedTestCaseVariant in distinctPlannedTestCaseVariants)
      {
        DataRow row = dt.NewRow();

        row[0] = true;

        PlannedTestCaseVariantValueCollection plannedTestCaseVariantValueCollection =
          plannedTestCaseVariant?.PlannedTestCaseVariantValues;

        // Every column after "Checked" is set to "-" first, so variants without a value for some
        // test variant still show a placeholder; the Id column is overwritten right after.
        for (int i = 1; i < dt.Columns.Count; i++)
        {
          row[i] = "-";
        }

        // A null variant entry still yields a row, with Id 0 and only placeholders.
        row[1] = plannedTestCaseVariant?.TestCaseVariantID ?? 0;

        if (plannedTestCaseVariantValueCollection != null)
        {
          foreach (PlannedTestCaseVariantValue plannedTestCaseVariantValue in plannedTestCaseVariantValueCollection)
          {
            TestVariant tv = plannedTestCaseVariantValue.TestVariantValue.TestVariant;

            if (tv != null)
            {
              // The value goes into the column whose name is the owning test variant's title,
              // which links the row to the header built above.
              row[tv.Title] = plannedTestCaseVariantValue.TestVariantValue.Name;
            }
          }
        }

        dt.Rows.Add(row);
      }

      return dt;
    }

    #endregion

    /// <summary>
    /// The dummy parameter only gives this POST overload a signature different from New(int?). The
    /// test run is created and bound to the chosen plan before validation, but it is only stored
    /// when the model is valid.
    /// </summary>
    [HttpPost]
    public ActionResult New(StartTestRunModel model, string dummy)
    {
      TestPlanCollection testPlans;
      model = fillTestPlansAndEnvironments(model, out testPlans);
      Project project = CurrentProject;
      TestRun testRun = project.TestRunManager.CreateNewTestRun();

      // TestPlanId must be among the current user's plans, otherwise First throws before
      // validation runs.
      TestPlan testplan = testPlans.First(x => x.ID == model.TestPlanId);

      testRun.TestPlan = testplan;
      model.TestPlan = testplan;

      if (ModelState.IsValid)
      {
        // Trim assumes Title is not null, which the valid model state is expected to guarantee.
        testRun.Name = model.Title.Trim();

        testRun.CheckSetEnvironment(model.Environment);

        // The run is stored before it is filled from the template, so it has its identity before
        // planned items are attached to it.
        testRun.Store();

        PlannedTestCaseVariantCollection plannedTestCaseVariants = new PlannedTestCaseVariantCollection();
        PlannedTestCaseCollection plannedTestCases = new PlannedTestCaseCollection();

        PlannedTestCaseVariantCollection allDistinctPlannedTestCaseVariants =
          project.TestRunManager.GetAllDistinctPlannedTestCaseVariants(testplan);

        PlannedTestCaseCollection allPlannedTestCases = testplan.TemplateAllPlannedTestCasesDeepFlat;

        if (model.AllVariants)
        {
          plannedTestCaseVariants = allDistinctPlannedTestCaseVariants;
        }
        else
        {
          // VariantIds is a JSON array of TestCaseVariantID values sent by the variant chooser,
          // for example "[4,9]". Each id must match one of the plan's distinct variants, or First
          // throws.
          var variantIds = JsonConvert.DeserializeObject<int[]>(model.VariantIds);
          plannedTestCaseVariants.AddRange(variantIds.Select(id =>
                                                               allDistinctPlannedTestCaseVariants
                                                                 .First(x => x.TestCaseVariantID == id)));
        }

        if (model.AllTestCases)
        {
          plannedTestCases = allPlannedTestCases;
        }
        else
        {
          // TestCaseIds is a JSON array of planned test case IDs, for example "[12,15]". They are
          // looked up in the plan's flat template list, so an unknown id throws.
          var caseIds = JsonConvert.DeserializeObject<int[]>(model.TestCaseIds);

          plannedTestCases.AddRange(caseIds.Select(id => allPlannedTestCases.First(x => x.ID == id)));
        }

        // The flat selection is turned back into a tree before the run is filled, so
        // FillTestRunFromTemplate gets the hierarchy rather than a flat list.
        var plannedTestCasesTree = TestRunHelper.CreateTreeFromTestCaseList(plannedTestCases);

        var plannedTestCaseVariantValueCollections = new PlannedTestCaseVariantValueCollectionCollection();
        // Only the value collections of the chosen variants are passed on; the runtime controller
        // crosses them with the test case tree when it fills the run.
        plannedTestCaseVariantValueCollections.AddRange(plannedTestCaseVariants.Select(variant => variant.PlannedTestCaseVariantValues));

        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunController.FillTestRunFromTemplate(
          testRun,
          plannedTestCasesTree,
          plannedTestCaseVariantValueCollections);

        // Both the run list cache and this controller's per-run case cache are cleared, so the new
        // run shows up at once. A throwaway TestRunsController instance is created only to get its
        // type name as the cache key.
        WebHost.Current.Cache.RemoveFromCache(new TestRunsController().GetType().ToString());
        WebHost.Current.Cache.RemoveFromCache(GetType().ToString());

        return RedirectToAction("Run", "TestRun", new {testRun.ID});
      }

      // On a failed validation the wizard flag and the variant table are rebuilt, because they are
      // not posted back with the form.
      model.CreateTestRunsWithWizard = project.Settings.CreateTestRunsWithWizard;
      model.TestVariants = getTestVariants(model.TestPlan);

      // If we got this far, something failed, redisplay form
      return View("Start", model);
    }

    #endregion

    #region ActionResult Delete

    /// <summary>
    /// Deletes the run, then clears this controller's cached case lists. The TestRunsController
    /// cache is not cleared here, unlike in New and FinishTestRun.
    /// </summary>
    public ActionResult Delete(int id)
    {
      TestRun testRun = CurrentProject.TestRunManager.GetTestRunByID(id);
      testRun.Delete();
      WebHost.Current.Cache.RemoveFromCache(GetType().ToString());
      return RedirectToAction("Index", "TestRuns");
    }

    #endregion

    #region ActionResult Run

    /// <summary>
    /// case is the planned test case variant ID to open first; the run page itself is only a shell
    /// with the ids, and its content loads through RunContent.
    /// </summary>
    public ActionResult Run(int id, int? @case)
    {
      var model = new RunStartModel(id, @case);

      return View(model);
    }

    #endregion

    #region ActionResult Save

    /// <summary>
    /// Shape of the JSON string that Save receives. TestCaseId is the ID of a planned test case
    /// variant, ResultId a TestResult ID, and AttributeList maps attribute style field IDs to their
    /// new values. QuickGridView holds the rows of a quick test case grid, and QuickCaptionOrigins
    /// maps internal column names to the captions shown in the grid.
    /// </summary>
    private class JsonPostModel
    {
      public int TestRunId { get; set; }
      public int TestCaseId { get; set; }
      public int ResultId { get; set; }
      public string Duration { get; set; }
      public string ResultDescription { get; set; }
      public bool CanEdit { get; set; }
      public bool Unlock { get; set; }
      public Dictionary<int, string> AttributeList { get; set; }
      public DataTable QuickGridView { get; set; }
      public Dictionary<string, string> QuickCaptionOrigins { get; set; }
    }

    /// <summary>
    /// Not referenced by any action here.
    /// </summary>
    private class QuickGridViewRowModel
    {
      public Dictionary<string, object> Cells { get; set; }
    }

    /// <summary>
    /// Saves the editor state of one planned test case variant. It always records the variant as
    /// the run's last performed one, unless the run is finished, and it can release the variant's
    /// lock. Only when CanEdit is set does it write the result, the quick grid rows and the
    /// promoted attributes. Any exception is logged and its message returned as the JSON body in
    /// place of "OK".
    /// </summary>
    [HttpPost]
    public ActionResult Save(string jsonModel)
    {
      try
      {
        var model = JsonConvert.DeserializeObject<JsonPostModel>(jsonModel);

        // Only results that end users may pick are accepted, so a ResultId outside this set leaves
        // the result empty further down.
        TestResult[] testResultCollection =
          CurrentProject.TestRunManager.GetAllTestResults().Where(t => t.IsSelectableByEndUser).ToArray();

        TestRun testRun =
          CurrentProject.TestRunManager.GetTestRunByID(ConvertHelper.ToInt32(model.TestRunId));

        PlannedTestCaseVariantCollection plannedTestCaseVariants =
          testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());

        PlannedTestCaseVariant plannedTestCaseVariant =
          plannedTestCaseVariants.First(x => x.ID == ConvertHelper.ToInt32(model.TestCaseId));

        // A finished run keeps its state; otherwise the run goes to Running and remembers this
        // variant, which GetCurrentTestCaseVariant uses to resume at the next variant.
        if (testRun.State != TestRunState.Finished)
        {
          testRun.LastPerformedPlannedTestCaseVariant = plannedTestCaseVariant;
          testRun.State = TestRunState.Running;
          testRun.Store();
        }

        WebHost.Current.Cache.RemoveFromCache(GetType().ToString());
        WebHost.Current.Cache.RemoveFromCache(new TestRunsController().GetType().ToString());

        if (model.Unlock)
        {
          // Locking without force and calling Unlock on the returned lock releases this variant,
          // for example when the user leaves the editor.
          WebHost.Current.CurrentProject.LockManager.Lock(plannedTestCaseVariant, forceLock: false).Unlock();
        }

        // A read-only client still updates run state and locks above, but nothing of the result is
        // written.
        if (!model.CanEdit)
        {
          return Json("OK");
        }

        PlannedTestCaseResultItem resultItem = plannedTestCaseVariant.ResultItem;

        // The result item is created on the first save of a variant. It is stored before chaining,
        // so it exists when it is linked to the planned test case.
        if (resultItem == null)
        {
          resultItem = plannedTestCaseVariant.Project.TestRunManager.CreateNewPlannedTestCaseResultItem();
          resultItem.PlannedTestCaseVariant = plannedTestCaseVariant;
          resultItem.Store();

          var chainer = new ChainingManager(plannedTestCaseVariant.Project);
          chainer.LinkChainElementToOtherChainElement(resultItem, plannedTestCaseVariant.PlannedTestCase);
        }

        // Quick test cases take their result from the grid rows, not from the ResultId of the
        // form.
        if (plannedTestCaseVariant.TestCaseVariant.TestCase.IsQuick)
        {
          QuickStyle quickStyle = plannedTestCaseVariant.PlannedTestCase.QuickStyle;
          PlannedTestCaseQuickRowCollection rows = plannedTestCaseVariant.PlannedQuickRows;

          var details = new PlannedTestCaseResultItemDetailCollection();
          DataTable dataTable = model.QuickGridView;

          if (dataTable != null)
          {
            int i = 0;
            foreach (DataRow dataRow in dataTable.AsEnumerable())
            {
              // Renames grid columns from their displayed captions back to their internal names,
              // as the quick row storer expects. The columns belong to the whole table, so the
              // renaming done for the first row already holds for all later rows.
              foreach (DataColumn dataColumn in dataRow.Table.Columns)
              {
                foreach (KeyValuePair<string, string> keyValuePair in model.QuickCaptionOrigins)
                {
                  if (keyValuePair.Value == dataColumn.ColumnName)
                  {
                    dataColumn.ColumnName = keyValuePair.Key;
                    break;
                  }
                }
              }

              // This hidden column carries the ID of the planned quick row the grid row was built
              // from; a row without a matching ID makes First throw.
              object hiddenCol = dataRow["_ZT_HIDDEN_COLUMN"];
              PlannedTestCaseQuickRow row = rows.First(x => x.ID == ConvertHelper.ToInt32(hiddenCol));

              var storer = new PlannedTestCaseResultItemQuickRowStorer(plannedTestCaseVariant, resultItem);

              // i is the row's position in the posted grid, starting at 0, and each stored detail
              // is gathered for the cumulation below.
              details.Add(storer.StoreRowToObject(row, dataRow, i, quickStyle));
              ++i;
            }
          }

          // The combined test result of all detail rows is worked out on the thread pool, so the
          // response returns before resultItem.TestResult is updated. The closure keeps details,
          // resultItem and testRun, and the formatted text only labels the cumulation with the
          // run's ID and name.
          WebHost.Current.ThreadPoolManager.QueueWorkItem("Live cumulation of test restult detail items.",
                                                          new ThreadQueueWorkItemCallback(a
                                                                                            =>
                                                                                                                          {
                                                                                                                            TestResultCumulationInfo cumulationInfo =
                                                                                                                              TestResultCumulationController.
                                                                                                                                Cumulate(details.
                                                                                                                                           Cast
                                                                                                                                           <
                                                                                                                                             ITestResultAware
                                                                                                                                           >
                                                                                                                                           (),
                                                                                                                                         resultItem.
                                                                                                                                           Project,
                                                                                                                                         string.
                                                                                                                                           Format
                                                                                                                                           ("Test run {0} '{1}'.",
                                                                                                                                            testRun
                                                                                                                                              .
                                                                                                                                              ID,
                                                                                                                                            testRun
                                                                                                                                              .
                                                                                                                                              Name));

                                                                                            resultItem.TestResult =
                                                                                              cumulationInfo.TestResult;
                                                                                            resultItem.Store();
                                                                                          }));

        }
        else
        {
          // The description arrives HTML-encoded and is decoded before it is stored. Duration is
          // text converted by ConvertHelper.ToTimeSpan.
          resultItem.Description = HttpUtility.HtmlDecode(model.ResultDescription);
          resultItem.Duration = ConvertHelper.ToTimeSpan(model.Duration);
          // FirstOrDefault leaves the result null when ResultId matches no selectable result, for
          // example 0 from the empty choice that RunContent offers.
          resultItem.TestResult =
            testResultCollection.FirstOrDefault(x => x.ID == ConvertHelper.ToInt32(model.ResultId));

          resultItem.Store();
        }

        // attributes
        IAttributeAware attributeAware = resultItem;
        // Only the promoted fields of the element's effective default attribute style are written;
        // other keys in AttributeList are ignored. No style, or no promoted fields, means no
        // attributes are saved.
        var style = attributeAware.EffectiveDefaulAttributeStyleForThisElement;
        var promotedFields = style?.PromotedFields;

        if (promotedFields != null && promotedFields.Count > 0)
        {
          foreach (AttributeStyleField field in promotedFields)
          {
            if (model.AttributeList.Any(x => x.Key == field.ID))
            {
              var pair = model.AttributeList.First(x => x.Key == field.ID);
              // GetAttribute returns the attribute for that field on this result item, and each
              // one is stored on its own.
              SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute attribute = attributeAware.GetAttribute(field);
              attribute.Value = pair.Value;
              attribute.Store();
            }
          }
        }

        return Json("OK");
      }
      catch (Exception ex)
      {
        LogCentral.Current.Error(ex, "Error during TestRunController.Save.");

        return Json(ex.Message);
      }

    }

    #endregion

    #region ActionResult SaveUpload

    /// <summary>
    /// Imports each uploaded file as an attachment of the variant's result item. The reply is the
    /// ID of the last file imported, or empty content when none came. The result item must already
    /// exist, which Save makes sure of when the variant is first saved.
    /// </summary>
    public ActionResult SaveUpload(IEnumerable<HttpPostedFileBase> files, int testRunId, int testCaseId)
    {
      TestRun testRun = CurrentProject.TestRunManager.GetTestRunByID(ConvertHelper.ToInt32(testRunId));

      PlannedTestCaseVariantCollection plannedTestCaseVariants =
        testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());

      PlannedTestCaseVariant plannedTestCaseVariant =
        plannedTestCaseVariants.First(x => x.ID == ConvertHelper.ToInt32(testCaseId));

      PlannedTestCaseResultItem resultItem = plannedTestCaseVariant.ResultItem;
      Attachment attachment = null;

      if (files != null)
      {
        foreach (HttpPostedFileBase file in files)
        {
          attachment = WebHost.Current.CurrentProject.AttachmentManager.ImportFile(ReadFully(file.InputStream), file.FileName, resultItem);
        }
      }

      return Content(attachment != null ? attachment.ID.ToString() : null);
    }

    /// <summary>
    /// Copies the whole stream into memory in 16 KB chunks until Read returns 0, so an upload is
    /// held fully in memory before import.
    /// </summary>
    private static byte[] ReadFully(Stream input)
    {
      byte[] buffer = new byte[16384];
      using (MemoryStream ms = new MemoryStream())
      {
        int read;
        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
        {
          ms.Write(buffer, 0, read);
        }
        return ms.ToArray();
      }

    }

    #endregion

    #region ActionResult RemoveUpload

    /// <summary>
    /// Called with the ID SaveUpload returned. Ids of 0 or less answer "Error"; an ID with no
    /// attachment still answers "OK", so removing twice does no harm.
    /// </summary>
    public ActionResult RemoveUpload(int id)
    {
      if (id <= 0)
      {
        return Json("Error", JsonRequestBehavior.AllowGet);
      }

      Attachment attachment = WebHost.Current.CurrentProject.AttachmentManager.GetAttachmentByID(id);
      if (attachment != null)
      {
        attachment.Delete();
      }

      return Json("OK", JsonRequestBehavior.AllowGet);
    }

    #endregion

    #region FileResult DownloadAttachment

    /// <summary>
    /// Streams the file straight into the response in 16 KB chunks and closes it. Returning null
    /// tells MVC that the action has already written its own output. The MIME type is derived from
    /// the stored extension, and the download name is the attachment's readable name.
    /// </summary>
    public FileResult DownloadAttachment(int id)
    {
      Attachment attachment = WebHost.Current.CurrentProject.AttachmentManager.GetAttachmentByID(id);
      string extension = Path.GetExtension(attachment.FileExtension);
      Response.ContentType = MimeHelper.MapFileExtensionToMimeType(extension);

      using (FileStream fs = attachment.FilePath.OpenRead())
      {
        Response.AddHeader("Content-Disposition", "attachment; filename=" + attachment.UserReadableName);
        Response.AddHeader("Content-Length", string.Format("{0}", fs.Length));

        byte[] buffer = new byte[16384];
        int read;

        while ((read = fs.Read(buffer, 0, buffer.Length)) > 0)
        {
          Response.OutputStream.Write(buffer, 0, read);
        }

        Response.Flush();
        Response.Close();
      }

      return null;
    }

    #endregion

    #region ActionResult RunContent

    /// <summary>
    /// Builds the editor for one variant of the run. case is the variant shown before and direction
    /// says whether to move to the next one, the previous one or stay on it. oldCase is the variant
    /// whose lock is released when staying. The position returned lets the view enable or disable
    /// its navigation.
    /// </summary>
    public ActionResult RunContent(int id, int? @case, int? oldCase, NavigationDirection direction = NavigationDirection.None)
    {
      var model = new RunStartModel(id, @case);

      List<TestResult> testResultCollection =
        CurrentProject.TestRunManager.GetAllTestResults().Where(t => t.IsSelectableByEndUser).ToList();

      // The null entry at index 0 gives the result choice an empty first option, which Save turns
      // into no result.
      testResultCollection.Insert(0, null);
      model.TestResultCollection =
        testResultCollection.Select(x => new TestResultModel(x));

      TestCasePosition testCasePos;
      model.TestCaseVariant = GetCurrentTestCaseVariant(id, @case, oldCase, direction, out testCasePos);

      model.TestCasePosition = testCasePos;
      model.Case = model.TestCaseVariant.ID;

      model.AllowEmptyTestResults = WebHost.Current.CurrentProject.Settings.TestRunAllowEmptyResults;
      model.UseMarkdownEditors = WebHost.Current.CurrentProject.Settings.TextEditorMode == TextEditorMode.Markdown;
      // The interval is sent in milliseconds so the page can call KeepAlivePing often enough to
      // keep its locks.
      model.KeepAliveInterval = WebHost.Current.CurrentProject.LockManager.KeepAliveInterval.TotalMilliseconds;

      var propertyGridProvider =
        (ProjectPropertyGridProvider)WebHost.Current.BugTrackerModule.GetPropertyGridProvider(
          WebHost.Current.CurrentProject);

      // The bug tracker settings come from the project's property grid provider, so the cast
      // assumes the module returns that provider type for a project.
      model.BugTrackerEnabled = propertyGridProvider.BugTrackerIsActive;

      return View(model);
    }

    #endregion

    #region ActionResult KeepAlivePing

    /// <summary>
    /// Lets the lock manager process the keep-alive of the current request, so the locks taken in
    /// RunContent are kept.
    /// </summary>
    public ActionResult KeepAlivePing()
    {
      WebHost.Current.CurrentProject.LockManager.ProcessKeepAlive();

      return Json("OK", JsonRequestBehavior.AllowGet);
    }

    #endregion

    #region ActionResult RunContent_Next

    /// <summary>
    /// Next, Prev and Goto differ only in the direction they pass to RunContent; case is the
    /// variant shown before the move.
    /// </summary>
    public ActionResult RunContent_Next(int id, int? @case)
    {
      return RedirectToAction("RunContent",
                              new
                                {
                                  id,
                                  @case,
                                  direction = NavigationDirection.Next
                                });
    }

    #endregion

    #region ActionResult RunContent_Prev

    public ActionResult RunContent_Prev(int id, int? @case)
    {
      return RedirectToAction("RunContent",
                              new
                                {
                                  id,
                                  @case,
                                  direction = NavigationDirection.Prev
                                });
    }

    #endregion

    #region ActionResult RunContent_Goto

    public ActionResult RunContent_Goto(int id, int? @case)
    {
      return RedirectToAction("RunContent",
                              new
                                {
                                  id,
                                  @case,
                                  direction = NavigationDirection.None
                                });
    }

    #endregion

    #region JsonResult GetTestCasesCollection

    /// <summary>
    /// Returns an ID to display-title map of all variants of the run for a Kendo data source.
    /// Dictionary.Add throws if two variants share an ID.
    /// </summary>
    public JsonResult GetTestCasesCollection([DataSourceRequest] DataSourceRequest request, int id)
    {
      TestRun testRun = CurrentProject.TestRunManager.GetTestRunByID(id);

      PlannedTestCaseVariantCollection testCases = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());

      var dict = new Dictionary<int, string>();

      foreach (PlannedTestCaseVariant testCase in testCases)
      {
        dict.Add(testCase.ID, testCase.TitleIntelligent);
      }

      return Json(dict.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
    }
    #endregion

    #region ActionResult GetTestCaseVariant

    /// <summary>
    /// Picks the variant to show, builds its view model and locks it. With case set it moves
    /// relative to that variant; otherwise it resumes after the run's last performed variant, or
    /// starts at the first. pos tells the view where the variant sits in the run's flat list, and
    /// it stays Middle when no branch sets it. If case is not in the list, the result is null.
    /// </summary>
    private ViewModels.TestCase.TestCaseModel GetCurrentTestCaseVariant(int id, int? @case, int? oldCase,
                                                                        NavigationDirection navigationDirection,
                                                                        out TestCasePosition pos)
    {
      pos = TestCasePosition.Middle;
      ViewModels.TestCase.TestCaseModel currCase = null;
      TestRun testRun = CurrentProject.TestRunManager.GetTestRunByID(id);

      PlannedTestCaseVariantCollection testCases = testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());

      if (@case.HasValue)
      {
        for (int i = 0; i < testCases.Count; i++)
        {
          if (testCases[i].ID == @case)
          {
            switch (navigationDirection)
            {
              // Moving past the last variant stays on it. Example: 4 variants, case at index 3, i
              // becomes 4, which equals Count, so index 3 is shown again.
              case NavigationDirection.Next:
                ++i;
                PlannedTestCaseVariant plannedTestCaseVariant = i == testCases.Count
                                     ? testCases[i - 1]
                                     : testCases[i];
                currCase = TestCaseModelCreator.GetTestCaseModel(plannedTestCaseVariant, testRun);

                currCase.LockItem = new LockItemModel
                                      (WebHost.Current.CurrentProject.LockManager.Lock(plannedTestCaseVariant,
                                                                        forceLock: false));

                // After locking the new variant, the lock on the variant that was left is
                // released. That variant is found by ElementID, not by ID.
                WebHost.Current.CurrentProject.LockManager.Lock(
                  testCases.First(x => x.ElementID == @case), forceLock: false).Unlock();
                break;
              case NavigationDirection.Prev:
                --i;
                currCase =
                  TestCaseModelCreator.GetTestCaseModel(
                    testCases[i], testRun);
                currCase.LockItem = new LockItemModel(WebHost.Current.CurrentProject.LockManager.Lock(testCases[i], forceLock: false));

                WebHost.Current.CurrentProject.LockManager.Lock(
                  testCases.First(x => x.ElementID == @case), forceLock: false).Unlock();
                break;
              case NavigationDirection.None:
                currCase =
                  TestCaseModelCreator.GetTestCaseModel(
                    testCases[i], testRun);
                currCase.LockItem = new LockItemModel(WebHost.Current.CurrentProject.LockManager.Lock(testCases[i], forceLock: false));

                // When staying on a variant, the lock of the variant left behind, given by
                // oldCase, is released if it is still in the run.
                if (oldCase != null)
                {
                  PlannedTestCaseVariant oldItem =
                    testCases.FirstOrDefault(x => x.ElementID == oldCase);
                    
                  if (oldItem != null)
                  {
                    WebHost.Current.CurrentProject.LockManager.Lock(oldItem, forceLock: false).Unlock();
                  }
                }
                break;
              default:
                throw new ArgumentOutOfRangeException("navigationDirection", navigationDirection, null);
            }

            // Position rules after the move: a single variant is FirstAndLast, index Count-1 is
            // Last, index 0 is First, anything else keeps Middle. Example: 5 variants, case at
            // index 2, Next gives i = 3, so Middle; from index 3, Next gives i = 4, so Last.
            if (testCases.Count == 1)
            {
              pos = TestCasePosition.FirstAndLast;
              break;
            }

            if (i >= testCases.Count - 1)
            {
              pos = TestCasePosition.Last;
              break;
            }

            if (i == 0)
            {
              pos = TestCasePosition.First;
            }
            break;
          }
        }
      }
      else if (testRun.LastPerformedPlannedTestCaseVariant != null)
      {
        for (int i = 0; i < testCases.Count; i++)
        {
          if (testCases[i].ID == testRun.LastPerformedPlannedTestCaseVariant.ID)
          {
            // Resumes at the variant after the last performed one, or on it if it was the last.
            PlannedTestCaseVariant plannedTestCaseVariant = i == testCases.Count - 1
                                 ? testCases[i]
                                 : testCases[i + 1];
            currCase = TestCaseModelCreator.GetTestCaseModel(plannedTestCaseVariant, testRun);

            currCase.LockItem = new LockItemModel(WebHost.Current.CurrentProject.LockManager.Lock(plannedTestCaseVariant, forceLock: false));

            if (testCases.Count == 1)
            {
              pos = TestCasePosition.FirstAndLast;
              break;
            }

            // The check uses Count-2 because the variant shown is at i+1. Example: 5 variants,
            // last performed at index 3, so index 4 is shown and i = 3 counts as Last.
            if (i >= testCases.Count - 2)
            {
              pos = TestCasePosition.Last;
              break;
            }

            // The variant shown is always at i+1 unless i is the last index, so this only matches
            // when the run has a single variant; that case has already returned FirstAndLast.
            if (plannedTestCaseVariant == testCases[0])
            {
              pos = TestCasePosition.First;
            }
            break;
          }
        }
      }
      else
      {
        // With no variant given and none performed yet, the run opens at its first variant; First
        // throws for a run without variants.
        var item = testCases.First();
        currCase =
          TestCaseModelCreator.GetTestCaseModel(
            item, testRun);
        currCase.LockItem = new LockItemModel(
          WebHost.Current.CurrentProject.LockManager.Lock(item, forceLock: false));

        pos = TestCasePosition.First;
      }

      return currCase;
    }

    #endregion

    #region ActionResult Run
    /// <summary>
    /// Returns all variants of the run as test case models for a Kendo grid. The run is looked up
    /// among the runs the current user can see, by ElementID, and First throws when none matches.
    /// </summary>
    [HttpPost]
    public ActionResult Run([DataSourceRequest] DataSourceRequest request, int id)
    {
      var testRunController = new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunController(CurrentProject);
      TestRun testRun = testRunController.GetAllTestRunsForUser(CurrentUser).First(x => x.ElementID == id);
      PlannedTestCaseVariantCollection testCases =
        testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation
                                                        {
                                                          AdHocCache = null,
                                                          IgnoreTestRunCumulationSettings = false,
                                                          ItemGetMethod = ItemGetMethod.AutoGetFromCacheIfNotCachedThenFill
                                                        });

      IEnumerable<TestCaseModel> testCaseModels =
        testCases.Select(x => TestCaseModelCreator.GetTestCaseModel(x, testRun));

      return Json(testCaseModels.ToDataSourceResult(request));
    }

    /// <summary>
    /// Fills the model's plan list with name and ID pairs and its environment names. The full plan
    /// collection comes back through the out parameter, so callers can pick the plan object without
    /// loading it again.
    /// </summary>
    private StartTestRunModel fillTestPlansAndEnvironments(StartTestRunModel model, out TestPlanCollection testPlans)
    {
      var controller = new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlanController(CurrentProject);
      testPlans = controller.GetAllTestPlansForUser(CurrentUser);

      model.TestPlans = new List<TestPlanModel>();

      foreach (TestPlan item in testPlans)
      {
        model.TestPlans.Add(new TestPlanModel
                              {
                                Name = item.Name,
                                Id = item.ID
                              });
      }

      model.Environments = CurrentProject.TestEnvironmentManager.GetAllPredefinedEnvironments()
                                        .Select(e => e.Name).ToArray();
      return model;
    }
    #endregion

    #region ActionResult TestCases

    /// <summary>
    /// eid and cid go to the view as ViewData only; the list itself comes from the cached variants
    /// of run id.
    /// </summary>
    public ActionResult TestCases(int id, int? eid, int? cid)
    {
      ViewData["ElementId"] = eid;
      ViewData["CaseId"] = cid;

      PlannedTestCaseVariantCollection testCases;
      TestRun testRun = coreGetTestCases(id, out testCases);

      var viewModel = new TestCaseListModel
                        {
                          ElementId = id,
                          Name = testRun.Name,
                          TestCases = testCases.Select(x => TestCaseModelCreator.GetTestCaseModel(x, testRun))
                        };

      return View("TestCases", viewModel);
    }

    #endregion

    #region ActionResult GetTestCases

    /// <summary>
    /// Same data as TestCases, returned as JSON for client-side use.
    /// </summary>
    public ActionResult GetTestCases(int id)
    {
      PlannedTestCaseVariantCollection testCases;
      TestRun testRun = coreGetTestCases(id, out testCases);

      var viewModel = new TestCaseListModel
      {
        ElementId = id,
        Name = testRun.Name,
        TestCases = testCases.Select(x => TestCaseModelCreator.GetTestCaseModel(x, testRun))
      };

      return Json(viewModel.TestCases, JsonRequestBehavior.AllowGet);
    }

    #endregion

    #region ActionResult GetPlannedTestCasesForTestRun

    public ActionResult GetPlannedTestCasesForTestRun([DataSourceRequest] DataSourceRequest request, int testRunID)
    {
      PlannedTestCaseVariantCollection testCases;
      TestRun testRun = coreGetTestCases(testRunID, out testCases);
      // Filtering and paging run on the variant objects first; only the page that results is
      // converted to view models.
      DataSourceResult result = testCases.ToDataSourceResult(request);

      result.Data = ((List<PlannedTestCaseVariant>)result.Data).Select(x => TestCaseModelCreator.GetTestCaseModel(x, testRun));

      return Json(result);
    }

    /// <summary>
    /// The variant list is cached per run, under this controller's type name as the group and the
    /// run ID as the key. The factory loads the run only on a cache miss. On a hit, testRun is
    /// still null and is fetched here, so callers always get both the run and its variants.
    /// </summary>
    private TestRun coreGetTestCases(int testRunID, out PlannedTestCaseVariantCollection testCases)
    {
      TestRun testRun = null;
      testCases = WebHost.Current.Cache.GetFromCache(GetType().ToString(),
                                                     testRunID.ToString(), (key) =>
                                                                              {
                                                                                testRun =
                                                                                  CurrentProject.TestRunManager
                                                                                                .GetTestRunByID(
                                                                                                  testRunID);
                                                                                return testRun
                                                                                  .GetAllPlannedTestCaseVariantsDeepFlat(
                                                                                    new ItemGetInformation
                                                                                      {
                                                                                        AdHocCache = null,
                                                                                        IgnoreTestRunCumulationSettings
                                                                                          = false,
                                                                                        ItemGetMethod =
                                                                                          ItemGetMethod.
                                                                                          AutoGetFromCacheIfNotCachedThenFill
                                                                                      });
                                                                              });
      return testRun ?? (testRun = CurrentProject.TestRunManager.GetTestRunByID(testRunID));
    }
    #endregion

    #region Tickets

    #region ActionResult NewTicket

    /// <summary>
    /// Creates a bug tracker ticket for the variant's result item, or updates an existing one when
    /// bugId names a known item. The form field names come from the project's bug entering field
    /// settings, and errors are logged and returned as the message text.
    /// </summary>
    [HttpPost]
    public ActionResult NewTicket(string testRunId, string testCaseId, int bugId = 0)
    {
      try
      {
        TestRun testRun =
          CurrentProject.TestRunManager.GetTestRunByID(ConvertHelper.ToInt32(testRunId));

        PlannedTestCaseVariantCollection plannedTestCaseVariants =
          testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());

        PlannedTestCaseVariant plannedTestCaseVariant = plannedTestCaseVariants.First(
          x => x.ID == ConvertHelper.ToInt32(testCaseId));

        var propertyGridProvider =
          (PlannedTestCaseResultItemPropertyGridProvider)
          WebHost.Current.BugTrackerModule.GetPropertyGridProvider(
            plannedTestCaseVariant.ResultItem);

        // Advanced settings already stored for this result item are the starting point; fields
        // posted below add to them or overwrite them by their symbolic names.
        Dictionary<string, string> advancedSettings =
          propertyGridProvider.LookupBugTrackerAdvancedSettings() ?? new Dictionary<string, string>();

        var projectPropertyGridProvider =
          (ProjectPropertyGridProvider)WebHost.Current.BugTrackerModule.GetPropertyGridProvider(
            WebHost.Current.CurrentProject);

        string title = string.Empty;
        string body = string.Empty;
        var attachments = new AttachmentCollection();

        foreach (ConfigureBugEnteringFieldInfo info in projectPropertyGridProvider.BugEnteringFieldInfos)
        {
          switch (info.FieldType)
          {
            case FieldType.Title:
              {
                title = Request[info.Name];
                break;
              }

            case FieldType.Body:
              {
                body = Request[info.Name];
                break;
              }

            case FieldType.Attachments:
              {
                // Attachments are posted as a comma-separated list of attachment IDs, such as
                // "5,8". IDs with no attachment are dropped.
                string attachmentIds = Request["AttachmentIds"];

                if (!string.IsNullOrEmpty(attachmentIds))
                {
                  var ids = attachmentIds.Split(new[]{','});
                  attachments.AddRange(ids.Select(id => WebHost.Current.CurrentProject.AttachmentManager.GetAttachmentByID(ConvertHelper.ToInt32(id)))
                    .Where(attachment => attachment != null));
                }

                break;
              }

            default:
              {
                // Any field that is not title, body or attachments is passed on as an advanced
                // setting under its symbolic name.
                advancedSettings[info.SymbolicName] = Request[info.Name];
                break;
              }
          }
        }

        var bugTrackerItem = WebHost.Current.BugTrackerModule.BugTrackerItemManager.GetBugTrackerItemByID(bugId);

        // bugId defaults to 0, so a new ticket is added when no tracker item has that ID. An
        // update passes the issue ID and body but not the title.
        if (bugTrackerItem == null)
        {
          WebHost.Current.BugTrackerModule.DoAddBugTrackerItem(plannedTestCaseVariant.ResultItem, title, body,
                                                                attachments, advancedSettings);
        }
        else
        {
          WebHost.Current.BugTrackerModule.DoUpdateBugTrackerItem(plannedTestCaseVariant.ResultItem,
                                                                 ConvertHelper.ToInt32(bugTrackerItem.IssueID), body, attachments,
                                                                 advancedSettings);
        }

        return Json("OK");
      }
      catch (Exception ex)
      {
        LogCentral.Current.Error(ex, "Error during TestRunController.NewTicket.");

        return Json(ex.Message);
      }
    }

    #endregion

    #region ActionResult ReadBugTrackerItems

    /// <summary>
    /// Lists the tickets linked to the variant's result item for a Kendo grid.
    /// </summary>
    public ActionResult ReadBugTrackerItems([DataSourceRequest] DataSourceRequest request, int testRunId, int testCaseId)
    {
      TestRun testRun =
        CurrentProject.TestRunManager.GetTestRunByID(ConvertHelper.ToInt32(testRunId));

      PlannedTestCaseVariantCollection plannedTestCaseVariants =
        testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());

      PlannedTestCaseVariant plannedTestCaseVariant = plannedTestCaseVariants.First(
        x => x.ID == ConvertHelper.ToInt32(testCaseId));
      BugTrackerItemCollection tickets =
        WebHost.Current.BugTrackerModule.BugTrackerItemManager.GetBugTrackerItemsForObject(
          plannedTestCaseVariant.ResultItem);

      DataSourceResult result =
        tickets.Select(x => new BugTrackerItemModel(x))
               .ToDataSourceResult(request);

      return Json(result, JsonRequestBehavior.AllowGet);
    }
    #endregion

    #region ActionResult NewBugTrackerItem

    /// <summary>
    /// Builds the ticket form from the project's configured fields. The title defaults to the
    /// variant's parent path, and the body to the result description as plain text, or empty when
    /// no result item exists yet.
    /// </summary>
    public ActionResult NewBugTrackerItem(int testRunId, int testCaseId, int bugId = 0)
    {
      ViewData["TestRunId"] = testRunId;
      ViewData["TestCaseId"] = testCaseId;

      TestRun testRun =
        CurrentProject.TestRunManager.GetTestRunByID(ConvertHelper.ToInt32(testRunId));

      PlannedTestCaseVariantCollection plannedTestCaseVariants =
        testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());

      PlannedTestCaseVariant plannedTestCaseVariant = plannedTestCaseVariants.First(
        x => x.ID == ConvertHelper.ToInt32(testCaseId));

      var projectPropertyGridProvider =
        (ProjectPropertyGridProvider)WebHost.Current.BugTrackerModule.GetPropertyGridProvider(
          WebHost.Current.CurrentProject);

      List<BugTrackerItemModel> infos =
        projectPropertyGridProvider.BugEnteringFieldInfos.Select(x => new BugTrackerItemModel(x)).ToList();

      BugTrackerItemModel title = infos.FirstOrDefault(x => x.FieldType == FieldType.Title);

      if (title != null)
      {
        title.DefaultValue = plannedTestCaseVariant.FullVisualParentPath;
      }

      BugTrackerItemModel body = infos.FirstOrDefault(x => x.FieldType == FieldType.Body);

      if (body != null)
      {
        body.DefaultValue =
          SybeNixHtmlHelper.ConvertHtmlToPlainText(plannedTestCaseVariant.ResultItem?.Description ?? string.Empty);
      }

      var model = new BugTrackerModel { ID = bugId, BugEnteringFieldInfos = infos };
      return PartialView("Partials/NewTicketPartial", model);
    }

    #endregion

    #region ActionResult ReadAttachments

    /// <summary>
    /// Lists the attachments of the variant's result item; a variant without a result item gives an
    /// empty list instead of an error.
    /// </summary>
    public ActionResult ReadAttachments([DataSourceRequest] DataSourceRequest request, int testRunId, int testCaseId)
    {
      TestRun testRun =
        CurrentProject.TestRunManager.GetTestRunByID(ConvertHelper.ToInt32(testRunId));

      PlannedTestCaseVariantCollection plannedTestCaseVariants =
        testRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation());

      PlannedTestCaseVariant plannedTestCaseVariant = plannedTestCaseVariants.First(
        x => x.ID == ConvertHelper.ToInt32(testCaseId));

      PlannedTestCaseResultItem resultItem = plannedTestCaseVariant.ResultItem;

      IEnumerable<ListValueItem> attachments = resultItem?.Attachments
                                                          .Select(x => new ListValueItem(x)) ??
                                               new ListValueItem[0];

      return Json(attachments.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
    }

    #endregion
    #endregion

    #region ActionResult FinishTestRun

    /// <summary>
    /// Marks the run finished with the server's local time and clears both caches, so lists show
    /// the new state. Save then no longer changes the run's state.
    /// </summary>
    public ActionResult FinishTestRun(int id)
    {
      TestRun testRun = CurrentProject.TestRunManager.GetTestRunByID(ConvertHelper.ToInt32(id));
      testRun.State = TestRunState.Finished;
      testRun.DateFinished = DateTime.Now;
      testRun.Store();
      WebHost.Current.Cache.RemoveFromCache(GetType().ToString());
      WebHost.Current.Cache.RemoveFromCache(new TestRunsController().GetType().ToString());
      return RedirectToAction("Index", "TestRuns");
    }

    #endregion

    #region ActionResult GetQuickGrid

    /// <summary>
    /// Reuses GetCurrentTestCaseVariant with no movement, so loading the grid also takes the lock
    /// on that variant. The planned quick rows are then paged for the Kendo grid.
    /// </summary>
    public ActionResult GetQuickGrid([DataSourceRequest] DataSourceRequest request, int id, int @case)
    {
      TestCasePosition testCasePosition;
      TestCaseModel testCase = GetCurrentTestCaseVariant(id, @case, null, NavigationDirection.None, out testCasePosition);

      return Json(testCase.PlannedQuickRows.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
    }

    #endregion
  }
}
