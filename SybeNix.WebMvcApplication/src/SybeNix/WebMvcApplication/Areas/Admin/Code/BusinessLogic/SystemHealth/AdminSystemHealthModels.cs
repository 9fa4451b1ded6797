/*
 * Enumerations for admin system health: check kinds, per-check and overall states, repair kinds
 * and follow-up actions. The overall state has no Information member, unlike the per-check state.
 */
namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.SystemHealth;

public enum SystemHealthCheckKind
{
	AdministrationDatabase,
	License,
	Storage,
	LoadedProjects,
	Backend,
	AiConfiguration
}

public enum SystemHealthCheckState
{
	Ready,
	Information,
	NeedsAttention,
	Repairable
}

public enum SystemHealthOverallState
{
	Ready,
	NeedsAttention,
	Repairable
}

public enum SystemHealthRepairKind
{
	CreateLogDirectory,
	RepairAiAssignments
}

public enum SystemHealthActionKind
{
	None,
	Settings,
	LogFiles,
	OpenedProjects,
	AiHealth
}
