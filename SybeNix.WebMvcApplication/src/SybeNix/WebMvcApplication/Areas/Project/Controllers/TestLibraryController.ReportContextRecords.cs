/*
 * Declares four private, sealed positional records nested in the controller, each holding the same
 * five values: a project, a user, a test unit, a test case and an action result. Each record has a
 * second constructor that takes only the result and passes null for the four entities. An instance
 * therefore carries either a full set of entities or just a result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using Newtonsoft.Json.Linq;

using NToastNotify;


using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using DevExpress.XtraReports.UI;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class TestLibraryController : ProjectMvcBaseController
{
    /// <summary>
    /// As a positional record, it gets value equality and a Deconstruct method over its five
    /// properties, in declaration order.
    /// </summary>
    private sealed record ReviewStatusReportContext(SybeNix.Runtime.Code.BusinessLogic.Projects.Project Project, User User, TestUnit TestUnit, TestCase TestCase, IActionResult Result)
    {
        /// <summary>
        /// Chains to the primary constructor, so Project, User, TestUnit and TestCase are null and
        /// only Result is set.
        /// </summary>
        public ReviewStatusReportContext(IActionResult result) : this(null, null, null, null, result)
        {
        }
    }

    private sealed record DependencyReportContext(SybeNix.Runtime.Code.BusinessLogic.Projects.Project Project, User User, TestUnit TestUnit, TestCase TestCase, IActionResult Result)
    {
        public DependencyReportContext(IActionResult result) : this(null, null, null, null, result)
        {
        }
    }

    private sealed record BugTrackerReportContext(SybeNix.Runtime.Code.BusinessLogic.Projects.Project Project, User User, TestUnit TestUnit, TestCase TestCase, IActionResult Result)
    {
        public BugTrackerReportContext(IActionResult result) : this(null, null, null, null, result)
        {
        }
    }

    private sealed record RequirementLinkReportContext(SybeNix.Runtime.Code.BusinessLogic.Projects.Project Project, User User, TestUnit TestUnit, TestCase TestCase, IActionResult Result)
    {
        /// <summary>
        /// Like the other three result-only constructors, it leaves every entity property null.
        /// </summary>
        public RequirementLinkReportContext(IActionResult result) : this(null, null, null, null, result)
        {
        }
    }
}
