/*
 * Resolves, lists, checks and changes attachments on planning items (test containers, test plans,
 * test runs, planned test cases) and on the project itself. Every public operation starts with
 * ResolveOwner, which turns an owner kind and id into a PlanningAttachmentOwner: directly for the
 * project kind, through LocalBridgeLinkedAttachmentTargetResolver for the other kinds. Upload,
 * Update, Delete and DeleteMany check their input once, lock the owner item, check edit rights,
 * then check again under the lock before changing anything. Validation failures come back as
 * PlanningAttachmentCode values; an exception during a change triggers a compensating step before
 * the original exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed class PlanningAttachmentService
{
	/// <summary>
	/// Caps both the trimmed display name in TryNormalizeMetadata and the raw upload file name in
	/// IsSafeFileName.
	/// </summary>
	public const int MaximumDisplayNameLength = 500;
	public const int MaximumRemarksLength = 10000;
	/// <summary>
	/// Compared with exact, case-sensitive equality before any normalization, so only this exact
	/// string takes the project path; any other spelling goes to
	/// PlanningAttachmentOwnerKinds.Normalize.
	/// </summary>
	public const string ProjectOwnerKind = "project";

	public PlanningAttachmentValidation ResolveOwner(Project project, User user, string ownerKind, int ownerId)
	{
		// The project kind skips the linked-target resolver and uses the project write-permission
		// check instead.
		if (ownerKind == ProjectOwnerKind)
		{
			return ResolveProjectOwner(project, user, ownerId);
		}
		var kind = PlanningAttachmentOwnerKinds.Normalize(ownerKind);
			if (kind is null)
				return Failed(PlanningAttachmentCode.InvalidOwnerKind);

		var linkedResolution = LocalBridgeLinkedAttachmentTargetResolver.Resolve(
			project, user, kind, ownerId,
			out var linkedAttachmentAware, out _
		);
		// Success needs both a Succeeded resolution and a DBObjectBase target; a Succeeded
		// resolution whose target is not a DBObjectBase falls through to TargetNotFound.
		if (linkedResolution == LocalBridgeLinkedAttachmentTargetResolution.Succeeded
			&& linkedAttachmentAware is DBObjectBase linkedItem)
			return Succeeded(CreateOwner(kind, linkedItem, linkedAttachmentAware));
		// Maps InvalidKind to InvalidOwnerKind, Forbidden to Denied, and every other resolution to
		// TargetNotFound.
		return Failed(
			linkedResolution == LocalBridgeLinkedAttachmentTargetResolution.InvalidKind
				? PlanningAttachmentCode.InvalidOwnerKind
				: linkedResolution == LocalBridgeLinkedAttachmentTargetResolution.Forbidden
					? PlanningAttachmentCode.Denied
					: PlanningAttachmentCode.TargetNotFound);
	}

	/// <summary>
	/// Resolves every candidate through ResolveOwner, so permission checks apply per item and the
	/// work grows with project size. The project owner is not a candidate. The count is clamped to
	/// 1..200, e.g. 0 gives 1 and 500 gives 200.
	/// </summary>
	public IReadOnlyList<PlanningAttachmentTarget> FindTargets(Project project, User user, string query, int maximumCount = 51)
	{
		// A null query becomes empty, which matches every resolved owner; otherwise the match is a
		// case-insensitive substring test on title or path.
		var normalizedQuery = query?.Trim() ?? string.Empty;
		return CandidateKeys(project)
			.Select(key => ResolveOwner(project, user, key.Kind, key.Id))
			.Where(validation => validation.IsSuccess)
			.Select(validation => validation.Owner!)
			.Where(owner => normalizedQuery.Length == 0
				|| owner.Title.Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase)
				|| owner.Path.Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase))
			.OrderBy(owner => owner.Path, StringComparer.CurrentCultureIgnoreCase)
			.ThenBy(owner => owner.Kind, StringComparer.Ordinal)
			.ThenBy(owner => owner.Item.ID)
			.Take(Math.Clamp(maximumCount, 1, 200))
			.Select(owner => new PlanningAttachmentTarget(owner.Item.ID, owner.Kind, owner.Title, owner.Path))
			.ToArray();
	}

	/// <summary>
	/// Returns null on any resolution failure and drops the failure code; a null attachment
	/// collection yields an empty list sorted by display name, then id.
	/// </summary>
	public PlanningAttachmentContext? CreateContext(Project project, User user, string ownerKind, int ownerId)
	{
		var validation = ResolveOwner(project, user, ownerKind, ownerId);
		if (!validation.IsSuccess)
			return null;

		var owner = validation.Owner!;
		return new PlanningAttachmentContext(
			owner.Item.ID,
			owner.Kind,
			owner.Title,
			owner.Path,
			owner.Url,
			(owner.AttachmentAware.Attachments ?? new AttachmentCollection())
				.OrderBy(attachment => attachment.UserReadableName, StringComparer.CurrentCultureIgnoreCase)
				.ThenBy(attachment => attachment.ID)
				.Select(ToItem)
				.ToArray());
	}

	/// <summary>
	/// Resolving the owner first lets the later failures carry the owner. Only the owner validation
	/// is returned on success, with no attachment.
	/// </summary>
	public PlanningAttachmentValidation ValidateUpload(Project project, User user, string ownerKind, int ownerId, string fileName, ReadOnlyMemory<byte> content)
	{
		var validation = ResolveOwner(project, user, ownerKind, ownerId);
		if (!validation.IsSuccess)
			return validation;

		if (!IsSafeFileName(fileName) || content.Length <= 0)
			return Failed(PlanningAttachmentCode.InvalidInput, validation.Owner);
		// Copies the bytes into an array for the validator, whose message is passed on in the
		// InvalidFile result.
		if (!WebAttachmentUploadValidator.TryValidate(
			project,
			fileName,
			content.ToArray(),
			out var message))
			return Failed(PlanningAttachmentCode.InvalidFile, validation.Owner, message);
		return validation;
	}

	/// <summary>
	/// The attachment is looked up project-wide by id, then must be in the owner's own collection.
	/// An existing id that belongs to another owner therefore gives Denied, not AttachmentNotFound.
	/// </summary>
	public PlanningAttachmentValidation ValidateAttachment(Project project, User user, string ownerKind, int ownerId, int attachmentId)
	{
		var owner = ResolveOwner(project, user, ownerKind, ownerId);
		if (!owner.IsSuccess)
			return owner;

		var attachment = project.AttachmentManager.GetAttachmentByID(attachmentId);
			if (attachment is null)
				return Failed(PlanningAttachmentCode.AttachmentNotFound, owner.Owner);

		return !(owner.Owner!.AttachmentAware.Attachments ?? new AttachmentCollection())
				.Any(candidate => candidate.ID == attachment.ID)
			? Failed(PlanningAttachmentCode.Denied, owner.Owner)
			: Succeeded(owner.Owner, attachment);
	}

	/// <summary>
	/// Lazy sequence in the order containers, plans, runs, planned test cases; planned test cases
	/// come from the test run manager.
	/// </summary>
	private static IEnumerable<(string Kind, int Id)> CandidateKeys(Project project)
	{
		foreach (TestContainer item in project.TestContainerManager.GetAllTestContainersDeepFlat())
			yield return ("test-container", item.ID);
		foreach (TestPlan item in project.TestPlanManager.GetAllTestPlansDeepFlat())
			yield return ("test-plan", item.ID);
		foreach (TestRun item in project.TestRunManager.GetAllTestRunsDeepFlat())
			yield return ("test-run", item.ID);
		foreach (PlannedTestCase item in project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
			yield return ("planned-test-case", item.ID);
	}

	/// <summary>
	/// Test runs link to their details page, the other types to the performed-tests page with a
	/// focus. Any other item type throws InvalidOperationException.
	/// </summary>
	private static PlanningAttachmentOwner CreateOwner(string kind, DBObjectBase item, IAttachmentAware attachmentAware) => item switch
	{
		TestContainer x => new PlanningAttachmentOwner(kind, item, attachmentAware, x.TitleIntelligent, x.FullVisualPath, PerformedTestsUrl("container", x.ID)),
		TestPlan x => new PlanningAttachmentOwner(kind, item, attachmentAware, x.TitleIntelligent, x.FullVisualPath, PerformedTestsUrl("plan", x.ID)),
		TestRun x => new PlanningAttachmentOwner(kind, item, attachmentAware, x.TitleIntelligent, x.FullVisualPath, $"/project/TestRun/details/{x.ID}"),
		PlannedTestCase x => new PlanningAttachmentOwner(kind, item, attachmentAware, x.TitleIntelligent, x.FullVisualPath, PerformedTestsUrl("planned-case", x.ID)),
		_ => throw new InvalidOperationException($"Unsupported planning-attachment owner type '{item.GetType().FullName}'."),
	};

	/// <summary>
	/// The display name falls back to the file name, then to empty.
	/// </summary>
	private static PlanningAttachmentItem ToItem(Attachment attachment) => new(
		attachment.ID,
		attachment.UserReadableName ?? attachment.FileName ?? string.Empty,
		attachment.FileName ?? string.Empty,
		attachment.Remarks ?? string.Empty,
		attachment.FileExists,
		attachment.FileSize,
		attachment.IsDynamicallyLinked);

	/// <summary>
	/// For ("plan", 7) this gives "/project/performed-tests?focusKind=plan&amp;focusId=7".
	/// </summary>
	private static string PerformedTestsUrl(string kind, int id) => $"/project/performed-tests?focusKind={kind}&focusId={id}";

	/// <summary>
	/// Rejects blank names, names over 500 characters, control characters, and any name that
	/// Path.GetFileName changes. For example, "a/b.txt" becomes "b.txt", so a name with a directory
	/// part fails.
	/// </summary>
	private static bool IsSafeFileName(string fileName)
	{
		if (string.IsNullOrWhiteSpace(fileName) || fileName.Length > MaximumDisplayNameLength
			|| !string.Equals(System.IO.Path.GetFileName(fileName), fileName, StringComparison.Ordinal))
			return false;
		return !fileName.Any(char.IsControl);
	}

	private static PlanningAttachmentValidation Succeeded(PlanningAttachmentOwner owner, Attachment? attachment = null) =>
		new(PlanningAttachmentCode.Succeeded, owner, attachment, string.Empty);

	/// <summary>
	/// A failure never carries an attachment, but it may carry the resolved owner.
	/// </summary>
	private static PlanningAttachmentValidation Failed(PlanningAttachmentCode code, PlanningAttachmentOwner? owner = null, string message = "") =>
		new(code, owner, null, message);

	public PlanningAttachmentMutationResult Upload(
		Project project,
		User user,
		string ownerKind,
		int ownerId,
		string fileName,
		ReadOnlyMemory<byte> content,
		string? displayName = null,
		string? remarks = null)
	{
		// This first check only finds the item to lock; the real check is repeated under the lock.
		var pre = ValidateUpload(project, user, ownerKind, ownerId, fileName, content);
		if (!pre.IsSuccess)
			return Result(pre);
		// Allows a missing display name on upload. The `with` copy keeps the resolved owner in the
		// InvalidInput result.
		if (!TryNormalizeMetadata(displayName, remarks, true, out var name, out var normalizedRemarks))
			return Result(pre with { Code = PlanningAttachmentCode.InvalidInput });

		using var guard = project.LockManager.Lock(pre.Owner!.Item);
		guard.CheckCanEdit(true);
		guard.SetDontAutoUnlockInDispose().SetUserName(user.NameIntelli);
		// Checking again under the lock catches an owner or permission that changed between the
		// first check and the lock.
		var validation = ValidateUpload(project, user, ownerKind, ownerId, fileName, content);
		if (!validation.IsSuccess)
			return Result(validation);
		Attachment? attachment = null;
		try
		{
			// Planning items get StoreIfEmpty before the import; the project owner skips this
			// call.
			if (validation.Owner!.Kind != ProjectOwnerKind)
			{
				validation.Owner.Item.StoreIfEmpty();
			}
			attachment = project.AttachmentManager.ImportFile(content.ToArray(), fileName, validation.Owner.AttachmentAware, user);
			// Runs when either value was supplied. A null name keeps the name the import produced,
			// and whitespace-only remarks still cause an update with empty remarks.
			if (name is not null || remarks is not null)
				WebAttachmentMetadataUpdater.Update(attachment, name ?? attachment.UserReadableName, normalizedRemarks);
			return new(PlanningAttachmentCode.Succeeded, validation.Owner, attachment, string.Empty, true);
		}
		catch (Exception exception)
		{
			// CompensateUpload always throws, so the rethrow after it is not reached at runtime.
			CompensateUpload(attachment, exception);
			throw;
		}
	}

	/// <summary>
	/// A blank display name is rejected here, unlike Upload. If the name and remarks already match,
	/// the result is a success with changed false and nothing is written.
	/// </summary>
	public PlanningAttachmentMutationResult Update(Project project, User user, string ownerKind, int ownerId, int attachmentId, string displayName, string? remarks)
	{
		var pre = ValidateAttachment(project, user, ownerKind, ownerId, attachmentId);
		if (!pre.IsSuccess)
			return Result(pre);
		if (!TryNormalizeMetadata(displayName, remarks, false, out var name, out var normalizedRemarks))
			return Result(pre with { Code = PlanningAttachmentCode.InvalidInput });

		using var guard = project.LockManager.Lock(pre.Owner!.Item);
		guard.CheckCanEdit(true);
		guard.SetDontAutoUnlockInDispose().SetUserName(user.NameIntelli);
		var validation = ValidateAttachment(project, user, ownerKind, ownerId, attachmentId);
		if (!validation.IsSuccess)
			return Result(validation);
		var attachment = validation.Attachment!;
		var changed = !string.Equals(attachment.UserReadableName, name, StringComparison.Ordinal)
			|| !string.Equals(attachment.Remarks ?? string.Empty, normalizedRemarks, StringComparison.Ordinal);
		if (!changed)
			return Result(validation);
		// The earlier values are captured before writing, so RestoreMetadata can put them back if
		// the update throws.
		var previous = new PlanningAttachmentMetadataSnapshot(
			attachment.UserReadableName ?? string.Empty,
			attachment.Remarks ?? string.Empty);
		try
		{
			WebAttachmentMetadataUpdater.Update(attachment, name!, normalizedRemarks);
			return Result(validation, changed: true);
		}
		catch (Exception exception)
		{
			RestoreMetadata(attachment, previous, exception);
			throw;
		}
	}

	/// <summary>
	/// Same check, lock and check-again sequence as Update; the single delete has no compensation
	/// step.
	/// </summary>
	public PlanningAttachmentMutationResult Delete(Project project, User user, string ownerKind, int ownerId, int attachmentId)
	{
		var pre = ValidateAttachment(project, user, ownerKind, ownerId, attachmentId);
		if (!pre.IsSuccess)
			return Result(pre);

		using var guard = project.LockManager.Lock(pre.Owner!.Item);
		guard.CheckCanEdit(true);
		guard.SetDontAutoUnlockInDispose().SetUserName(user.NameIntelli);
		var validation = ValidateAttachment(project, user, ownerKind, ownerId, attachmentId);
			if (!validation.IsSuccess)
				return Result(validation);
		validation.Attachment!.Delete();
		return Result(validation, changed: true);
	}

	public PlanningAttachmentMutationResult DeleteMany(Project project, User user, string ownerKind, int ownerId, IEnumerable<int> attachmentIds)
	{
		// Drops non-positive and repeated ids, e.g. [3, 0, 3, 5] becomes [3, 5]. An empty or null
		// input returns InvalidInput with no owner.
		var ids = attachmentIds?.Where(id => id > 0).Distinct().ToArray() ?? [];
		if (ids.Length == 0)
			return new PlanningAttachmentMutationResult(PlanningAttachmentCode.InvalidInput, null, null, string.Empty, false);

		// Every id must pass before anything is deleted; the first failure is returned as-is.
		var pre = ids.Select(id => ValidateAttachment(project, user, ownerKind, ownerId, id)).ToArray();
		var failed = pre.FirstOrDefault(validation => !validation.IsSuccess);
		if (failed is not null)
			return Result(failed);

		// All ids share one owner kind and id, so locking the first owner item covers the whole
		// batch.
		using var guard = project.LockManager.Lock(pre[0].Owner!.Item);
		guard.CheckCanEdit(true);
		guard.SetDontAutoUnlockInDispose().SetUserName(user.NameIntelli);
		var validations = ids.Select(id => ValidateAttachment(project, user, ownerKind, ownerId, id)).ToArray();
		failed = validations.FirstOrDefault(validation => !validation.IsSuccess);
		if (failed is not null)
			return Result(failed);
		foreach (var validation in validations)
			validation.Attachment!.Delete();
		// The result carries the first attachment's validation, with changed set to true.
		return Result(validations[0], changed: true);
	}

	/// <summary>
	/// Whitespace-only names become null, and null remarks become empty. Lengths are checked after
	/// trimming: with allowMissingName false, "  " fails, while 500 trimmed characters pass.
	/// </summary>
	private static bool TryNormalizeMetadata(string? displayName, string? remarks, bool allowMissingName, out string? normalizedName, out string normalizedRemarks)
	{
		normalizedName = string.IsNullOrWhiteSpace(displayName) ? null : displayName.Trim();
		normalizedRemarks = remarks?.Trim() ?? string.Empty;
		return (allowMissingName || normalizedName is not null)
			&& (normalizedName?.Length ?? 0) <= MaximumDisplayNameLength
			&& normalizedRemarks.Length <= MaximumRemarksLength;
	}

	/// <summary>
	/// If no attachment was created, the primary exception is rethrown with its original stack
	/// trace. If deleting the new attachment also fails, both exceptions are wrapped in an
	/// AggregateException.
	/// </summary>
	private static void CompensateUpload(Attachment? attachment, Exception primary)
	{
		if (attachment is null)
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(primary).Throw();
		try
		{
			attachment!.Delete();
		}
		catch (Exception cleanupFailure)
		{
			throw new AggregateException("The planning attachment upload and its compensation both failed.", primary,
				new InvalidOperationException("Could not remove the attachment after a failed planning attachment upload.", cleanupFailure));
		}
		System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(primary).Throw();
	}

	/// <summary>
	/// Writes the snapshot back, then rethrows the primary exception with its stack trace. A
	/// failure while restoring is reported together with the primary exception.
	/// </summary>
	private static void RestoreMetadata(Attachment attachment, PlanningAttachmentMetadataSnapshot snapshot, Exception primary)
	{
		try
		{
			WebAttachmentMetadataUpdater.Update(attachment, snapshot.DisplayName, snapshot.Remarks);
		}
		catch (Exception restoreFailure)
		{
			throw new AggregateException("The planning attachment update and its compensation both failed.", primary,
				new InvalidOperationException("Could not restore planning attachment metadata after a failed update.", restoreFailure));
		}
		System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(primary).Throw();
	}

	/// <summary>
	/// Copies the code, owner, attachment and message, so a failure from either validation path
	/// keeps its message.
	/// </summary>
	private static PlanningAttachmentMutationResult Result(
		PlanningAttachmentValidation validation,
		bool changed = false) =>
		new(validation.Code, validation.Owner, validation.Attachment, validation.Message, changed);

	/// <summary>
	/// Needs an active user, and passes HasRole the Viewer and ProjectManager roles.
	/// </summary>
	public static bool CanReadProjectAttachments(User? user) => user is { IsActive: true }
		&& user.HasRole(UserRole.Viewer, UserRole.ProjectManager);

	public static bool CanWriteProjectAttachments(Project project, User? user)
	{
		// The null-forgiving operator relies on the && short-circuit: CanReadProjectAttachments
		// returns false for a null user.
		return CanReadProjectAttachments(user)
			&& new ProjectUserActionsController(project, user!).CanEditProjectSettings();
	}

	/// <summary>
	/// Even read paths such as CreateContext and FindTargets need write permission for the project
	/// owner. The project serves as both the item and the attachment holder, and its name is used
	/// as both title and path.
	/// </summary>
	private static PlanningAttachmentValidation ResolveProjectOwner(Project project, User user, int ownerId)
	{
		if (ownerId != project.ID)
			return Failed(PlanningAttachmentCode.TargetNotFound);
		if (!CanWriteProjectAttachments(project, user))
			return Failed(PlanningAttachmentCode.Denied);
		return Succeeded(new PlanningAttachmentOwner(
			ProjectOwnerKind,
			project,
			project,
			project.Name ?? string.Empty,
			project.Name ?? string.Empty,
			"/project/attachments"));
	}

	/// <summary>
	/// Searches only the project's own attachment collection; a null collection or an unknown id
	/// gives null.
	/// </summary>
	public static Attachment? FindProjectAttachment(Project project, int id)
	{
		var collection = project.Attachments;
		return collection is null
			? null
			: collection.FirstOrDefault(a => a.ID == id);
	}
}
