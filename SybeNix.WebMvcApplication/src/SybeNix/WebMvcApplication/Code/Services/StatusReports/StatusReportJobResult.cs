/*
 * Holds the outcome of a status report job: a reason, whether it was sent, whether to stop, and an
 * optional state.
 */
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Code.AI.Demo;

namespace SybeNix.WebMvcApplication.Code.Services.StatusReports;

internal sealed record StatusReportJobResult(string Reason, bool Sent = false, bool Stop = false,
    string? State = null);
