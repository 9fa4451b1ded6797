using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using Newtonsoft.Json.Linq;

using NToastNotify;

using SelbeRio.Localization;

using SybeNix.Plugins;
using SybeNix.Runtime.Search;
using SybeNix.Runtime.Search.AccessibleObjectsQuerying;
using SybeNix.Runtime.Search.Facts;
using SybeNix.Runtime.Search.Queries;
using SybeNix.Runtime.Authentication;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.ProjectTypes;
using SybeNix.Runtime.Code.BusinessLogic.RequirementsManagement;
using SybeNix.Runtime.Code.BusinessLogic.RuntimeCore;
using SybeNix.Runtime.Code.BusinessLogic.SearchesSorting;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestPhases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserAdministration;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.DataLayer.ControllerConnectors;
using SybeNix.Runtime.Code.DataLayer.DataAccess;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplicationCode.Locations;
using SybeNix.Runtime.Code.BusinessLogic.Items;
using DevExpress.XtraReports.UI;
using Microsoft.AspNetCore.Mvc.Rendering;
using SybeNix.WebMvcApplication.Areas.Project.Models;
using DevExpress.AspNet.Reporting;
using SybeNix.Runtime.Reporting.DevExpress;
using SybeNix.Runtime.Reporting;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

[ExperimentalWebArea("test-library")]
[Authorize(Policy = "project")]
[Route("project/test-library")]
[Area("Project")]
public sealed partial class TestLibraryController : ProjectMvcBaseController
{
    /// <summary>
    /// Carries what a review status report action needs. The Project type is fully qualified
    /// because, inside this namespace, the bare name Project resolves to the enclosing namespace
    /// segment rather than the business type.
    /// </summary>
    private sealed record ReviewStatusReportContext(SybeNix.Runtime.Code.BusinessLogic.Projects.Project Project, User User, TestUnit TestUnit, TestCase TestCase, IActionResult Result)
    {
        /// <summary>
        /// Builds a context that carries only a result; Project, User, TestUnit and TestCase are
        /// null, so a caller must act on Result before reading the other members.
        /// </summary>
        public ReviewStatusReportContext(IActionResult result) : this(null, null, null, null, result)
        {
        }
    }

    /// <summary>
    /// Same shape as the review status context, for dependency reports. Records compare by value,
    /// so two contexts with equal members are equal.
    /// </summary>
    private sealed record DependencyReportContext(SybeNix.Runtime.Code.BusinessLogic.Projects.Project Project, User User, TestUnit TestUnit, TestCase TestCase, IActionResult Result)
    {
        /// <summary>
        /// Result-only form; the four entity members stay null.
        /// </summary>
        public DependencyReportContext(IActionResult result) : this(null, null, null, null, result)
        {
        }
    }

    /// <summary>
    /// Context for bug tracker report actions, built the same way.
    /// </summary>
    private sealed record BugTrackerReportContext(SybeNix.Runtime.Code.BusinessLogic.Projects.Project Project, User User, TestUnit TestUnit, TestCase TestCase, IActionResult Result)
    {
        /// <summary>
        /// Result-only form; the four entity members stay null.
        /// </summary>
        public BugTrackerReportContext(IActionResult result) : this(null, null, null, null, result)
        {
        }
    }

    /// <summary>
    /// Context for requirement link report actions.
    /// </summary>
    private sealed record RequirementLinkReportContext(SybeNix.Runtime.Code.BusinessLogic.Projects.Project Project, User User, TestUnit TestUnit, TestCase TestCase, IActionResult Result)
    {
        /// <summary>
        /// Result-only form; the four entity members stay null.
        /// </summary>
        public RequirementLinkReportContext(IActionResult result) : this(null, null, null, null, result)
        {
        }
    }

    /// <summary>
    /// Context for attachment report actions. It has no result-only constructor, so every
    /// construction passes all five values.
    /// </summary>
    private sealed record AttachmentReportContext(SybeNix.Runtime.Code.BusinessLogic.Projects.Project Project, User User, TestUnit TestUnit, TestCase TestCase, IActionResult Result);
}
