/*
 * Lists why an MCP tool call may be refused. None sits at zero, so a default-initialized value
 * reads as not blocked.
 */
using Newtonsoft.Json;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Code.Services;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

/// <summary>
/// Every member name here also exists in McpCapabilityAvailabilityReason, but at a different
/// position. For example, WritesDisabled is 3 here and 9 there. An integer cast between the two
/// enums therefore changes the meaning of every member except None.
/// </summary>
public enum McpToolAccessBlockReason
{
	None,
	ProjectContextRequired,
	AdministratorContextRequired,
	WritesDisabled,
	WriteCapabilityMissing,
	PersonalProjectKeyRequired,
	ProjectPermissionRequired,
	ProjectFeatureDisabled
}
