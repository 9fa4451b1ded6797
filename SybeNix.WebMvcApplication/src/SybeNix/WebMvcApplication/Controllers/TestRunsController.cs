/*
 * Serves the test-run list page and its grid data. GetTestRuns reads every run through a cache
 * entry named after this controller, filled on a miss with the current user's runs in the current
 * project. It builds view models only for the requested page. ClearCache drops that entry, so the
 * next grid request reloads it.
 */
using System;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System.Linq;
using System.Web.Mvc;
using MoreLinq;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.WebMvcApplication.Code.AppHost;
using SybeNix.WebMvcApplication.Code.Base;
using SybeNix.WebMvcApplication.Filters;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Code.DataSourceHelper;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.ViewModels.TestRun;

namespace SybeNix.WebMvcApplication.Controllers
{
    [CustomAuthorization]
    public class TestRunsController : GarravioControllerBase
    {
        public ActionResult Index()
        {
            TestRunListModel model = new TestRunListModel();
            return View(model);
        }

        public ActionResult GetTestRuns([DataSourceRequest]DataSourceRequest request)
        {
            TestRunCollection ts = coreGetTestRuns(this.GetType().ToString());

            // One null slot per run, so the data source result still reports the full total while
            // only one page gets converted.
            var dummyRes = Enumerable.Repeat(default(TestRunModel), ts.Count).ToList();

            // Page is 1-based: page 3 with size 10 gives skip 20.
            var skip = (request.Page - 1) * request.PageSize;
            var ss = ts
                .OrderByDescending(x => x.DateCreated)
                .Skip(skip)
                .Take(request.PageSize);

            // One cache shared by every model built for this page.
            var adHocBusinessLogicCache = new AdHocBusinessLogicCache();

            var resX = ss.OrderByDescending(x => x.DateCreated).Select(x => TestRunModelCreator.GetTestRunModel(x, adHocBusinessLogicCache));

            // Index(skip) numbers page items from skip, placing models at slots 20–29 in the
            // example; ToDataSourceResult then pages to those slots.
            foreach (var scalarAndVal in resX.Index(skip))
            {
                dummyRes[scalarAndVal.Key] = scalarAndVal.Value;
            }

            return Json(dummyRes.ToDataSourceResult(request));
        }

        private TestRunCollection coreGetTestRuns(string id)
        {
            // Both region and key are the controller's type name.
            TestRunCollection ts = WebHost.Current.Cache.GetFromCache<TestRunCollection>(
                this.GetType().ToString(),
                id,
                /*factory method if not in cache*/ delegate (string f)
                {
                    TestRunController tsc = new TestRunController(CurrentProject);
                    return tsc.GetAllTestRunsForUser(CurrentUser);
                });

            return ts;
        }

        public void ClearCache()
        {
            CacheHelper cacheHelper = new CacheHelper();
            cacheHelper.RemoveFromCache(this.GetType().ToString());
        }
    }
}
