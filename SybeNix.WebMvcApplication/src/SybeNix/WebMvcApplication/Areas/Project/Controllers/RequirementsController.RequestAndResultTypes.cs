/*
 * Nested request and result types for the requirements controller: a schedule request, a batch
 * action outcome, and a resolved Word-import record of project, user and action result.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class RequirementsController : ProjectMvcBaseController
{
    public sealed partial record TicketImportScheduleRequest
    {
        public string Time { get; init; }

        /// <summary>
        /// Lets callers write var (filter, time) = request to get the Filter and Time values.
        /// </summary>
        public void Deconstruct(out TicketRequirementImportRequest Filter, out string Time)
        {
            Filter = this.Filter;
            Time = this.Time;
        }
    }

    private sealed class RequirementsBatchActionResult
    {
        public bool IsSuccess { get; init; }

        /// <summary>
        /// Defaults to empty, so an unset message is never null.
        /// </summary>
        public string Message { get; init; } = string.Empty;

        /// <summary>
        /// Stays null unless an initializer sets it.
        /// </summary>
        public Guid? TrashEntryId { get; init; }
    }

    private sealed record RequirementWordImportResolvedRequest(SybeNix.Runtime.Code.BusinessLogic.Projects.Project Project, User User, IActionResult Result);
}
