/*
 * Declares no actions of its own; it only puts the CustomAuthorization filter on a class derived
 * from GarravioControllerBase, so every request routed to it passes that filter.
 */
using System.Xml.Serialization;
using Ralvenor.VoyagerLibrary.Tools;
using System.Web.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Common;
using SybeNix.Runtime.Code.BusinessLogic.ProjectVariables.Variables;
using SybeNix.Runtime.Code.BusinessLogic.Search.ForAll;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestGroups;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.Boot.Context;
using SybeNix.WebMvcApplication.Code.Base;
using SybeNix.WebMvcApplication.Controllers.Test;
using SybeNix.WebMvcApplication.ViewModels.TestCase;
using System.Web.UI.WebControls;
using SybeNix.WebMvcApplication.Code.AppHost;
using SybeNix.WebMvcApplication.Code.TestRun;

namespace SybeNix.WebMvcApplication.Controllers
{
    /// <summary>
    /// Any action added here is filtered by CustomAuthorization, unlike the AllowAnonymous
    /// controllers elsewhere.
    /// </summary>
    [Filters.CustomAuthorization]
	public class TestCaseController : Code.Base.GarravioControllerBase
    {
    }
}
