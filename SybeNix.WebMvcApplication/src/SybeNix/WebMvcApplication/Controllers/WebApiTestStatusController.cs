/*
 * Exposes four POST Web API actions that report on the test plans and test runs of a project. Each
 * action validates its input model, loads the project named by ProjectUniqueID, reads plans or
 * runs from its managers and returns an Ok result. WebApiStatusHelper.CalcResult builds the status
 * of a single run. Every exception, including an unknown plan or run ID, is logged and turned into
 * a 500 response with a fixed generic message.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Ralvenor.VoyagerLibrary.Logging;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Code.Base;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Code.WebApiBusinessLogic;
using SybeNix.WebMvcApplication.Code.WebApiModels;
using Resources;

namespace SybeNix.WebMvcApplication.Controllers
{
  [WebApiAuthorize]
  public class WebApiTestStatusController : GarravioWebApiControllerBase
  {
    [HttpPost]
    public IHttpActionResult GetAllTestPlans(WebApiTestPlanGetAllInputModel model)
    {
      try
      {
        // An invalid model is answered with status 500 carrying the ModelState errors, not 400,
        // and is not logged because it never reaches the catch.
        Validate(model);
        if (!ModelState.IsValid)
          return ResponseMessage(
            Request.CreateErrorResponse(HttpStatusCode.InternalServerError, ModelState));
        // The loaded project is disposed when this block ends, so ToArray builds the ID array
        // inside the block, before the Ok result is returned.
        using (var loadedProject = QuickLoadProject(model.ProjectUniqueID))
        {
          // Only the IDs of the test plans are sent back; an empty plan list gives an empty array.
          var testPlans = loadedProject.Project.TestPlanManager.GetAllTestPlansDeepFlat();
          var res = new WebApiTestPlanGetAllResultModel
          {
            TestPlanIDs = testPlans.Select(tp => tp.ID).ToArray()
          };
          return Ok(res);
        }
      }
      catch (Exception ex)
      {
        Ralvenor.VoyagerLibrary.Logging.LogCentral.Current.Error(ex, "Error during Web API call of 'GetTestRunStatus'.");
        // Only a generic error text goes back to the caller; the details are logged.
        return Content(HttpStatusCode.InternalServerError, "Error during Web API call.");
      }
    }

    [HttpPost]
    public IHttpActionResult GetAllTestRunsInTestPlan(WebApiTestRunGetAllInputModel model)
    {
      try
      {
        Validate(model);
        if (!ModelState.IsValid)
          return ResponseMessage(
            Request.CreateErrorResponse(HttpStatusCode.InternalServerError, ModelState));
        using (var loadedProject = QuickLoadProject(model.ProjectUniqueID))
        {
          var testPlan = loadedProject.Project.TestPlanManager.GetTestPlanByID(model.TestPlanID);
          // An unknown plan ID throws here, so the caller sees only the generic 500 text while the
          // exception with the formatted ID goes to the log.
          if (testPlan == null)
            throw new Exception(String.Format(AccountRes.TestPlanWithIDNotFound, model.TestPlanID));
          // A new AdHocBusinessLogicCache is created for each call.
          var testRuns = testPlan.GetAllTestRunsDeepFlat(
            new AdHocBusinessLogicCache());
          var res = new WebApiTestRunGetAllResultModel
          {
            TestRunIDs = testRuns.Select(tp => tp.ID).ToArray()
          };
          return Ok(res);
        }
      }
      catch (Exception ex)
      {
        Ralvenor.VoyagerLibrary.Logging.LogCentral.Current.Error(ex, "Error during Web API call of 'GetTestRunStatus'.");
        return Content(HttpStatusCode.InternalServerError, "Error during Web API call.");
      }
    }

    [HttpPost]
    public IHttpActionResult GetTestRunStatus(WebApiTestRunStatusInputModel model)
    {
      try
      {
        Validate(model);
        if (!ModelState.IsValid)
          return ResponseMessage(
            Request.CreateErrorResponse(HttpStatusCode.InternalServerError, ModelState));
        using (var loadedProject = QuickLoadProject(model.ProjectUniqueID))
        {
          var testRun = loadedProject.Project.TestRunManager.GetTestRunByID(model.TestRunID);
          if (testRun == null)
            throw new Exception(String.Format(AccountRes.TestRunWithIDNotFound, model.TestRunID));
          // The status of a single run comes straight from CalcResult; GetTestPlanStatus calls it
          // once per run, so both actions return the same result shape.
          var res = WebApiStatusHelper.CalcResult(loadedProject.Project, testRun);
          return Ok(res);
        }
      }
      catch (Exception ex)
      {
        Ralvenor.VoyagerLibrary.Logging.LogCentral.Current.Error(ex, "Error during Web API call of 'GetTestRunStatus'.");
        return Content(HttpStatusCode.InternalServerError, "Error during Web API call.");
      }
    }

    [HttpPost]
    public IHttpActionResult GetTestPlanStatus(WebApiTestPlanStatusInputModel model)
    {
      try
      {
        Validate(model);
        if (!ModelState.IsValid)
          return ResponseMessage(
            Request.CreateErrorResponse(HttpStatusCode.InternalServerError, ModelState));
        using (var loadedProject = QuickLoadProject(model.ProjectUniqueID))
        {
          var testPlan = loadedProject.Project.TestPlanManager.GetTestPlanByID(model.TestPlanID);
          if (testPlan == null)
            throw new Exception(String.Format(AccountRes.TestPlanWithIDNotFound, model.TestPlanID));            
          var res = new WebApiTestPlanStatusResultModel();
          // Runs are collected through the same call as in GetAllTestRunsInTestPlan, so both
          // actions report the same set of runs for a plan.
          var testRuns = testPlan.GetAllTestRunsDeepFlat(
            new AdHocBusinessLogicCache());
          var testRunResults = new System.Collections.Generic.List<WebApiTestRunStatusResultModel>();
          // One status is added per run, in the order returned; a plan with no runs yields an
          // empty TestRunResults array with its Name still set.
          foreach (var testRun in testRuns)
          {            
            var testRunResult = WebApiStatusHelper.CalcResult(loadedProject.Project, testRun);
            testRunResults.Add(testRunResult);
          }
          res.Name = testPlan.Name;
          res.TestRunResults = testRunResults.ToArray();
          return Ok(res);
        }
      }
      catch (Exception ex)
      {
        Ralvenor.VoyagerLibrary.Logging.LogCentral.Current.Error(ex, "Error during Web API call of 'GetTestRunStatus'.");
        return Content(HttpStatusCode.InternalServerError, "Error during Web API call.");
      }
    }
  }
}
