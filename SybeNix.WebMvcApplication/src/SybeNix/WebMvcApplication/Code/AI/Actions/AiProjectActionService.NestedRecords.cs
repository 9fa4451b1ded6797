/*
 * Nested private records that carry the field values of AI-requested project actions: object
 * permissions, project users and groups, review preparation and Word requirement imports. Only
 * ExploratoryAction has behaviour. It checks its fields against an ExploratoryTestingService,
 * picking one validator from the action id, and each validator gets only the fields its action
 * uses.
 */
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
	private sealed record ObjectPermissionInput(
		string Kind,
		int TargetId,
		int PermissionId,
		int UserGroupId,
		int AllowedPermissions,
		bool Entail);

	private sealed partial record ExploratoryAction(
		Guid RequestId, Guid SessionId, long Revision, int PlanId, string Title, string Charter,
		int Timebox, ExploratoryTransition Transition, string Summary, ExploratoryEntryKind Kind, string Text,
		ExploratoryEvidenceInput Evidence)
	{
		public void Validate(
			ExploratoryTestingService service,
			string id)
		{
			// Each case passes the service only the fields that action reads; the record's other
			// members go unchecked.
			switch (id)
			{
				case "project.exploratory-testing.create":
					service.ValidateCreate(PlanId, Title, Charter, Timebox);
					return;
				case "project.exploratory-testing.edit-planned":
					service.ValidateEditPlanned(SessionId, Revision, Title, Charter, Timebox);
					return;
				case "project.exploratory-testing.transition":
					service.ValidateTransition(SessionId, Revision, Transition, Summary);
					return;
				default:
					// Every id not matched above is validated as an added entry, so a new action
					// id needs its own case here.
					service.ValidateAddEntry(SessionId, Revision, Kind, Text, Evidence);
					return;
			}
		}
	}

	private sealed record ProjectUserInput(
		string SamName,
		string Name,
		string Email,
		string Category,
		bool IsActive,
		bool AllowImplicitWindowsUserLogin);

	private sealed record ProjectUserGroupInput(
		string Name,
		string Category,
		string Role,
		bool IsActive);

	private sealed partial record ReviewActionPreparation(
		ReviewWorkflowResolvedTarget Target,
		int ReviewUserGroupId,
		SybeNix.Runtime.Code.BusinessLogic.Reviews.ReviewItemState TargetState,
		string Comment);

	/// <summary>
	/// Keeps the reference id together with the parsed import request it belongs to.
	/// </summary>
	private sealed record ParsedRequirementWordImport(
		string ReferenceId,
		RequirementWordImportRequest Request);
}
