/*
 * Handles a project's predefined test environments: permission checks, creation, update,
 * reordering and deletion, each reported as a result carrying a code. Update, Reorder and Delete
 * first check that the item exists in the project and then check permission, so a missing item
 * reports TargetNotFound before Denied. Create and Update validate the name and description and
 * check that the name is unique before anything is stored. Order is kept as positions 0..n-1:
 * GetOrdered sorts by stored position then ID, Create appends at the current count, and Reorder
 * and Delete renumber through StoreOrder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings
{
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

	public sealed class PredefinedTestEnvironmentService
	{
		public const int MaximumNameLength = 10_000;
		public const int MaximumDescriptionLength = 1_000_000;

		/// <summary>
		/// Every other Can* method builds on this check, which combines the user's
		/// Administrator/Manager role check with the project's own settings-edit permission.
		/// </summary>
		public bool CanManage(Project project, User user)
		{
			return user.HasRole(UserRole.Administrator, UserRole.Manager)
				&& new ProjectUserActionsController(project, user).CanEditProjectSettings();
		}

		public bool CanCreate(Project project, User user)
		{
			return CanManage(project, user);
		}

		public bool CanUpdate(Project project, User user, PredefinedTestEnvironment item)
		{
			// A null item maps to ID 0, which Resolve never looks up, so a null item or one not in
			// this project cannot be updated, reordered or deleted.
			return CanManage(project, user) && Resolve(project, item?.ID ?? 0) != null;
		}

		public bool CanReorder(Project project, User user, PredefinedTestEnvironment item)
		{
			// Reordering needs at least two environments, since a single one has nowhere to move.
			return CanUpdate(project, user, item) && GetOrdered(project).Count > 1;
		}

		public bool CanDelete(Project project, User user, PredefinedTestEnvironment item)
		{
			return CanUpdate(project, user, item);
		}

		public PredefinedTestEnvironmentResult Create(Project project, User user, string name, string descriptionHtml)
		{
			if (!CanCreate(project, user))
				return PredefinedTestEnvironmentResult.Failure(PredefinedTestEnvironmentCode.Denied);

			var code = Validate(
				project,
				0,
				name,
				descriptionHtml,
				out string normalizedName,
				out string normalizedDescription);
			if (code != PredefinedTestEnvironmentCode.Succeeded)
				return PredefinedTestEnvironmentResult.Failure(code);

			var environment = project.TestEnvironmentManager.CreateNewPredefinedTestEnvironment();
			((VelbeLio.IOrderPosition)environment).OrderPosition = GetOrdered(project).Count;
			environment.Name = normalizedName;
			environment.DescriptionRaw = normalizedDescription;
			environment.Store();
			return PredefinedTestEnvironmentResult.Success(environment, true);
		}

		public PredefinedTestEnvironmentResult Update(Project project, User user, PredefinedTestEnvironment item, string name, string descriptionHtml, bool updateDescription = true)
		{
			if (item == null || Resolve(project, item.ID) == null)
				return PredefinedTestEnvironmentResult.Failure(PredefinedTestEnvironmentCode.TargetNotFound);
			if (!CanUpdate(project, user, item))
				return PredefinedTestEnvironmentResult.Failure(PredefinedTestEnvironmentCode.Denied);

			// When updateDescription is false, the stored raw description goes through validation
			// again, so in effect only the name can change.
			string descriptionInput = updateDescription ? descriptionHtml : item.DescriptionRaw;
			var code = Validate(
				project,
				item.ID,
				name,
				descriptionInput,
				out string normalizedName,
				out string normalizedDescription);
			if (code != PredefinedTestEnvironmentCode.Succeeded)
				return PredefinedTestEnvironmentResult.Failure(code);
			// Image URLs become placeholders only after validation, so the length limit applies to
			// the input form of the description, not to the stored form.
			normalizedDescription = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(item, normalizedDescription);

			// Null stored values count as empty, so a null description equal to empty input is no
			// change and nothing is stored. The description is compared in its stored placeholder form.
			bool changed = !string.Equals(item.Name ?? string.Empty, normalizedName, StringComparison.Ordinal)
				|| !string.Equals(PerformedTests.TestPlanningStructureService.StoredDescriptionRaw(project, item), normalizedDescription, StringComparison.Ordinal);
			if (changed)
			{
				item.Name = normalizedName;
				item.DescriptionRaw = normalizedDescription;
				item.Store();
			}
			// If nothing changed, the call still succeeds, but nothing is stored and changed is
			// false.
			return PredefinedTestEnvironmentResult.Success(item, changed);
		}

		public PredefinedTestEnvironmentResult Reorder(Project project, User user, PredefinedTestEnvironment item, string direction)
		{
			if (item == null || Resolve(project, item.ID) == null)
				return PredefinedTestEnvironmentResult.Failure(PredefinedTestEnvironmentCode.TargetNotFound);
			if (!CanReorder(project, user, item))
				return PredefinedTestEnvironmentResult.Failure(PredefinedTestEnvironmentCode.Denied);

			// The list is copied so the item can be moved within it.
			var ordered = GetOrdered(project).ToList();
			// The helper interprets the direction. If it yields no target index, the call fails
			// with InvalidDirection and no position is written.
			if (!ProjectEnvironmentBasicsHelper.TryGetMoveTargetIndex(
					item.ID,
					direction,
					ordered.Select(candidate => (candidate.ID, ((VelbeLio.IOrderPosition)candidate).OrderPosition)),
					out int targetIndex))
			{
				return PredefinedTestEnvironmentResult.Failure(PredefinedTestEnvironmentCode.InvalidDirection);
			}

			int currentIndex = ordered.FindIndex(candidate => candidate.ID == item.ID);
			// The item is removed and then inserted at the target index of the shortened list. For
			// example, [A, B, C] with A moved to index 1 becomes [B, A, C].
			ordered.RemoveAt(currentIndex);
			ordered.Insert(targetIndex, item);
			// Positions are renumbered 0..n-1 from the new list order.
			StoreOrder(ordered);
			return PredefinedTestEnvironmentResult.Success(item, true);
		}

		public PredefinedTestEnvironmentResult Delete(Project project, User user, PredefinedTestEnvironment item)
		{
			if (item == null || Resolve(project, item.ID) == null)
				return PredefinedTestEnvironmentResult.Failure(PredefinedTestEnvironmentCode.TargetNotFound);
			if (!CanDelete(project, user, item))
				return PredefinedTestEnvironmentResult.Failure(PredefinedTestEnvironmentCode.Denied);

			item.Delete();
			// Renumbering the environments the manager now returns closes any gap in positions
			// left by the deletion.
			StoreOrder(GetOrdered(project));
			return PredefinedTestEnvironmentResult.Success(item, true);
		}

		public static IReadOnlyList<PredefinedTestEnvironment> GetOrdered(Project project)
		{
			return project.TestEnvironmentManager.GetAllPredefinedEnvironments()
				.OrderBy(item => ((VelbeLio.IOrderPosition)item).OrderPosition)
				.ThenBy(item => item.ID)
				.ToList();
		}

		public static int GetPosition(Project project, PredefinedTestEnvironment item)
		{
			// Returns a zero-based index. If no item matches, FirstOrDefault yields a default pair
			// whose Index is 0, the same value as the first position.
			return GetOrdered(project)
				.Select((candidate, index) => (Item: candidate, Index: index))
				.FirstOrDefault(pair => pair.Item.ID == item.ID)
				.Index;
		}

		private static PredefinedTestEnvironmentCode Validate(Project project, int currentId, string name, string descriptionHtml, out string normalizedName, out string description)
		{
			// Value checks run first, and uniqueness is tested only for a name that passed them,
			// against every environment in the project except currentId.
			var code = ValidateValues(name, descriptionHtml, out normalizedName, out description);
			if (code != PredefinedTestEnvironmentCode.Succeeded)
				return code;

			return ProjectEnvironmentBasicsHelper.IsNameAvailable(
					normalizedName,
					project.TestEnvironmentManager.GetAllPredefinedEnvironments().Select(item => (item.ID, item.Name)),
					currentId)
				? PredefinedTestEnvironmentCode.Succeeded
				: PredefinedTestEnvironmentCode.DuplicateName;
		}

		public static PredefinedTestEnvironmentCode ValidateValues(
			string name,
			string descriptionHtml,
			out string normalizedName,
			out string description)
		{
			// A null description is treated as empty. Only the first failing check is reported, in
			// this order: empty name, name too long, description too long, with all lengths
			// counted in characters.
			normalizedName = ProjectEnvironmentBasicsHelper.NormalizeName(name);
			description = descriptionHtml ?? string.Empty;

			if (normalizedName.Length == 0)
				return PredefinedTestEnvironmentCode.NameRequired;
			if (normalizedName.Length > MaximumNameLength)
				return PredefinedTestEnvironmentCode.NameTooLong;
			return description.Length <= MaximumDescriptionLength
				? PredefinedTestEnvironmentCode.Succeeded
				: PredefinedTestEnvironmentCode.DescriptionTooLong;
		}

		private static PredefinedTestEnvironment Resolve(Project project, int id)
		{
			// IDs of 0 or below are never looked up and give null.
			return id > 0
				? project.TestEnvironmentManager.GetAllPredefinedEnvironments().FirstOrDefault(item => item.ID == id)
				: null;
		}

		private static void StoreOrder(IEnumerable<PredefinedTestEnvironment> items)
		{
			var ordered = items.ToList();
			for (int i = 0; i < ordered.Count; i++)
			{
				VelbeLio.IOrderPosition item = ordered[i];
				// Only items whose position differs from their index are written, and each write
				// is synchronous, so the new order is fully stored when the method returns.
				if (item.OrderPosition != i)
				{
					item.OrderPosition = i;
					item.StoreOrderPosition(new VelbeLio.OrderPositionStoreInformation
					{
						AsynchronousMode = VelbeLio.AsynchronousMode.Synchronous
					});
				}
			}
		}
	}
}
