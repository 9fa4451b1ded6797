/*
 * Keeps a project's shared query views as one JSON document in a single project-scoped Settings
 * row, and serves list, lookup, permission and change requests against it. Each public entry point
 * except CanManage opens a ReleaseReviewTransaction, resolves the caller to an active Users row
 * through RequireActor, and loads the whole document with Read. Read rejects malformed stored data
 * instead of repairing it. Change is the only writer: it runs one create, update, transfer or
 * restore command through Create or Revise, replaces or appends the view, then Persist rewrites
 * the full row and the transaction commits. Each view holds its current revision plus a
 * newest-first history, capped so at most MaximumRevisions revisions exist in total.
 */
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Newtonsoft.Json;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.TeamViews;

/// <summary>Owns bounded project-wide browser query views in the project settings.</summary>
public static class ProjectTeamQueryViewStore
{
	public const int MaximumViews = 20;
	/// <summary>
	/// Counts the current revision too, so a view's history keeps at most 19 earlier revisions.
	/// </summary>
	public const int MaximumRevisions = 20;
	public const int MaximumNameLength = 80;
	public const int MaximumPlanCharacters = 16384;
	internal const string SettingsKey = "WebTeamQueryViews.v1";
	private const int DocumentVersion = 1;
	private const int MaximumDocumentCharacters = 8388608;
	/// <summary>
	/// Matches only the project-wide row; NULL and empty text both count as an unset user or
	/// computer.
	/// </summary>
	private const string SettingWhere = "[Name]=@Name AND [Scope]='Project' AND [ScopeElementID]=@Project AND ([UserName] IS NULL OR [UserName]='') AND ([ComputerName] IS NULL OR [ComputerName]='')";

	public static IReadOnlyList<TeamQueryView> List(Project project, User user)
	{
		// Read-only: the transaction is disposed without Commit.
		using var transaction = new ReleaseReviewTransaction(project);
		RequireActor(transaction, project, user);
		// Ties on name are broken by Id, so equally named views keep a stable order.
		return Read(transaction, project).Views.OrderBy(view => view.Current.Name, StringComparer.CurrentCultureIgnoreCase).ThenBy(view => view.Id).ToArray();
	}

	public static TeamQueryView? Find(Project project, User user, Guid id)
	{
		using var transaction = new ReleaseReviewTransaction(project);
		RequireActor(transaction, project, user);
		return Read(transaction, project).Views.SingleOrDefault(view => view.Id == id);
	}

	/// <summary>
	/// Does no database work; it relies on the User object's own IsActive flag and UserManager,
	/// while EnsureCanManage checks membership rows inside a transaction.
	/// </summary>
	public static bool CanManage(Project project, User user, TeamQueryView view)
		=> ReferenceEquals(user.Project, project) && user.IsActive && (user.UniqueID == view.Current.OwnerId || UserManager.UserHasRole(user, UserRole.Administrator));

	public static void EnsureCanManage(Project project, User user, Guid viewId)
	{
		using var transaction = new ReleaseReviewTransaction(project);
		var actor = RequireActor(transaction, project, user);
		// An unknown id gives NotFound before any permission check runs.
		var view = Read(transaction, project).Views.SingleOrDefault(item => item.Id == viewId) ?? throw new TeamQueryViewException("NotFound", null);
		if (view.Current.OwnerId != actor.Id && !IsAdministrator(transaction, user))
			throw new UnauthorizedAccessException("TeamQueryViewForbidden");
	}

	public static TeamQueryView Change(Project project, User user, TeamQueryViewChange request)
	{
		ArgumentNullException.ThrowIfNull(request);
		// Cheap request checks run before a transaction is opened.
		if (request.Id == Guid.Empty || request.ExpectedRevision < 0 || request.Operation is not ("create" or "update" or "transfer" or "restore"))
			throw new TeamQueryViewException("Invalid", null);
		using var transaction = new ReleaseReviewTransaction(project);
		// Locks the tables that RequireActor, IsAdministrator, ReadIdentity and the settings read
		// and write touch; the TryLockVistaTable result is not checked.
		foreach (var table in new[] { "Settings", "UserMemberships", "Users", "UserGroups" })
			transaction.TryLockVistaTable(table);
		var actor = RequireActor(transaction, project, user);
		var document = Read(transaction, project);
		var existing = document.Views.SingleOrDefault(item => item.Id == request.Id);
		TeamQueryView view;
		if (request.Operation == "create")
			view = Create(document.Views, existing, request, actor);
		else
		{
			if (existing is null)
				throw new TeamQueryViewException("NotFound", null);
			if (existing.Current.OwnerId != actor.Id && !IsAdministrator(transaction, user))
				throw new UnauthorizedAccessException("TeamQueryViewForbidden");
			// Optimistic concurrency: a client that read revision 4 gets Conflict if another
			// change has already moved the view to revision 5.
			if (request.ExpectedRevision != existing.Current.Revision)
				throw new TeamQueryViewException("Conflict", null);
			view = Revise(transaction, existing, request, actor);
		}
		// The same instance means a no-op or a replayed create, so nothing is written and the
		// transaction is disposed uncommitted.
		if (ReferenceEquals(existing, view))
			return view;
		var views = existing is null ? document.Views.Append(view).ToArray() : document.Views.Select(item => item.Id == view.Id ? view : item).ToArray();
		Persist(transaction, project, document with { Views = views });
		transaction.Commit();
		return view;
	}

	private static TeamQueryView Create(IReadOnlyList<TeamQueryView> views, TeamQueryView? existing, TeamQueryViewChange request, Identity actor)
	{
		if (request.ExpectedRevision != 0 || request.OwnerId is not null || request.RestoreRevision is not null)
			throw new TeamQueryViewException("Invalid", null);
		var (name, plan) = Definition(request);
		if (existing is not null)
		{
			// History is newest first, so LastOrDefault is the oldest retained revision; a view
			// never revised has an empty history, and Current is used instead.
			var current = existing.History.LastOrDefault() ?? existing.Current;
			// A create replayed by the same actor with the same normalized name and plan returns
			// the stored view. Once revision 1 has been pruned from the history, the replay gets
			// Conflict.
			return current.Revision == 1 && current.ActorId == actor.Id && current.Name == name && current.PlanJson == plan ? existing : throw new TeamQueryViewException("Conflict", null);
		}
		// The limit applies only to new ids, never to replays.
		if (views.Count >= MaximumViews)
			throw new TeamQueryViewException("Limit", null);
		// The creator becomes both owner and actor of revision 1.
		return new(request.Id, new(1, name, plan, actor.Id, actor.Name, actor.Id, actor.Name, DateTime.UtcNow, "create", null), []);
	}

	[SuppressMessage("Design", "MA0051:Method is too long", Justification = "This bounded method isolates one resolved command before the shared document update and commit.")]
	private static TeamQueryView Revise(ReleaseReviewTransaction transaction, TeamQueryView view, TeamQueryViewChange request, Identity actor)
	{
		if (view.Current.Revision == long.MaxValue)
			throw new TeamQueryViewException("Limit", null);
		var current = view.Current;
		// Starts from a copy of the current revision with the number bumped; RestoredFrom is
		// cleared so that only a restore sets it.
		var next = current with { Revision = current.Revision + 1, ActorId = actor.Id, ActorName = actor.Name, ChangedUtc = DateTime.UtcNow, Operation = request.Operation, RestoredFrom = null };
		switch (request.Operation)
		{
		// Each case guard requires the other command fields to be absent; a failed guard falls
		// through to default and Invalid.
		case "update" when request.OwnerId is null && request.RestoreRevision is null:
			var definition = Definition(request);
			// Compared after normalization, so a plan that differs only in whitespace returns the
			// view unchanged with no new revision.
			if (definition.Name == current.Name && definition.PlanJson == current.PlanJson)
				return view;
			next = next with { Name = definition.Name, PlanJson = definition.PlanJson };
			break;
		case "transfer" when request.Name is null && request.PlanJson is null && request.RestoreRevision is null && request.OwnerId is { } ownerId && ownerId != Guid.Empty:
			// The new owner must be an active user; with no row ID given, the lookup uses UniqueID
			// only.
			var owner = ReadIdentity(transaction, ownerId) ?? throw new TeamQueryViewException("OwnerUnavailable", null);
			if (owner.Id == current.OwnerId)
				return view;
			next = next with { OwnerId = owner.Id, OwnerName = owner.Name };
			break;
		case "restore" when request.Name is null && request.PlanJson is null && request.OwnerId is null && request.RestoreRevision is { } revision && revision > 0:
			// Only revisions held in History can be restored, not Current; pruned revisions give
			// NotFound. A restore always makes a new revision, even when the content matches.
			var previous = view.History.SingleOrDefault(revision => revision.Revision == request.RestoreRevision) ?? throw new TeamQueryViewException("NotFound", null);
			next = next with { Name = previous.Name, PlanJson = previous.PlanJson, RestoredFrom = previous.Revision };
			break;
		default:
			throw new TeamQueryViewException("Invalid", null);
		}
		// For example, current 25 with history 24..6 (19 entries) becomes current 26 with history
		// 25..7: the old current plus the first 18 retained entries, which keeps IsValid's count
		// rule.
		var updated = view with { Current = next, History = [current, .. view.History.Take(MaximumRevisions - 2)] };
		return updated;
	}

	private static (string Name, string PlanJson) Definition(TeamQueryViewChange request)
	{
		var name = request.Name?.Trim();
		var plan = request.PlanJson;
		// The limits apply to the trimmed name and to the raw plan text.
		if (name is not { Length: > 0 and <= MaximumNameLength } || plan is not { Length: > 0 and <= MaximumPlanCharacters })
			throw new TeamQueryViewException("Invalid", null);
		try
		{
			// DateParseHandling.None keeps date-like strings as strings, so re-serializing does
			// not rewrite them.
			using var reader = new JsonTextReader(new StringReader(plan)) { DateParseHandling = DateParseHandling.None, MaxDepth = 64 };
			var parsed = Newtonsoft.Json.Linq.JObject.Load(reader, new() { DuplicatePropertyNameHandling = Newtonsoft.Json.Linq.DuplicatePropertyNameHandling.Error });
			// Load stops after the first object, so any further token (for example "{}{}") makes
			// Read return true and the plan is rejected.
			if (reader.Read())
				throw new TeamQueryViewException("Invalid", null);
			// Plans are stored compact, so the equality checks in Create and Revise compare
			// normalized text.
			return (name, parsed.ToString(Formatting.None));
		}
		catch (JsonException exception)
		{
			throw new TeamQueryViewException("Invalid", exception);
		}
	}

	/// <summary>
	/// The Identity's Id is the user's UniqueID, which is the value OwnerId and ActorId hold; the
	/// user must belong to this exact Project instance and match an active row by UniqueID and ID.
	/// </summary>
	private static Identity RequireActor(ReleaseReviewTransaction transaction, Project project, User user)
		=> ReferenceEquals(user.Project, project) && user.ID > 0 && user.UniqueID != Guid.Empty
			? ReadIdentity(transaction, user.UniqueID, user.ID) ?? throw new UnauthorizedAccessException("TeamQueryViewForbidden")
			: throw new UnauthorizedAccessException("TeamQueryViewForbidden");

	private static Identity? ReadIdentity(ReleaseReviewTransaction transaction, Guid id, int? userId = null)
	{
		const string sql = "SELECT [Name],[SamName] FROM [Users] WHERE [UniqueID]=@Unique AND [IsActive]=1";
		using var command = userId is null ? transaction.Command(sql, ("@Unique", id.ToString("D"))) : transaction.Command(sql + " AND [ID]=@User", ("@Unique", id.ToString("D")), ("@User", userId.Value));
		using var reader = command.ExecuteReader();
		if (!reader.Read())
			return null;
		var name = reader.IsDBNull(0) ? "" : reader.GetString(0).Trim();
		// The display name falls back to SamName when Name is null or blank.
		return new(id, name.Length > 0 ? name : (reader.IsDBNull(1) ? "" : reader.GetString(1)));
	}

	/// <summary>
	/// True when the user's ID belongs to at least one group whose Role is Administrator.
	/// </summary>
	private static bool IsAdministrator(ReleaseReviewTransaction transaction, User user)
		=> Convert.ToInt32(transaction.Value("SELECT COUNT(*) FROM [UserMemberships] WHERE [UserID]=@User AND [UserGroupID] IN (SELECT [ID] FROM [UserGroups] WHERE [Role]='Administrator')", ("@User", user.ID))) > 0;

	private static Document Read(ReleaseReviewTransaction transaction, Project project)
	{
		// The document records this project's UniqueID so that a row written for another project
		// can be recognized.
		if (!Guid.TryParse(transaction.ReadGlobalSetting(project, "UniqueID") as string, out var projectId) || projectId == Guid.Empty)
			throw new TeamQueryViewException("StoredInvalid", null);
		using var command = transaction.Command(
			"SELECT TOP 2 [Value] FROM [Settings] WHERE " + SettingWhere,
			("@Name", SettingsKey),
			("@Project", project.ID));
		using var reader = command.ExecuteReader();
		var unavailable = new Document(DocumentVersion, projectId, []);
		// With no row, an empty document for this project is returned, and the first Persist
		// inserts the row.
		if (!reader.Read())
			return unavailable;
		var value = reader.IsDBNull(0) ? null : reader.GetString(0);
		if (reader.Read() || value is null or { Length: <= 0 or > MaximumDocumentCharacters })
			throw new TeamQueryViewException("StoredInvalid", null);
		Document? document;
		try
		{
			// The depth limit covers only the envelope, because plans are stored as JSON strings.
			document = JsonConvert.DeserializeObject<Document>(value, new JsonSerializerSettings { MaxDepth = 16 });
		}
		catch (JsonException exception)
		{
			throw new TeamQueryViewException("StoredInvalid", exception);
		}
		if (document is null || document.Version != DocumentVersion || document.Views is null || document.Views.Count > MaximumViews || document.ProjectId == Guid.Empty)
			throw new TeamQueryViewException("StoredInvalid", null);
		// A document stamped with another project's id is treated as empty, so the next Persist
		// overwrites it.
		if (document.ProjectId != projectId)
			return unavailable;
		if (!document.Views.All(IsValid) || document.Views.Select(view => view.Id).Distinct().Count() != document.Views.Count)
			throw new TeamQueryViewException("StoredInvalid", null);
		return document;
	}

	[SuppressMessage("Maintainability", "MA0051:Method is too long", Justification = "Persistent state is validated as one complete revision chain before anything is exposed.")]
	private static bool IsValid(TeamQueryView view)
	{
		if (view is null || view.Id == Guid.Empty || !IsValid(view.Current) || view.History is null || view.History.Count >= MaximumRevisions)
			return false;
		var expected = view.Current.Revision;
		foreach (var revision in view.History)
		{
			// Each history entry must be exactly one below the entry before it, starting just
			// below Current.
			if (!IsValid(revision) || revision.Revision != --expected)
				return false;
		}
		// For example, revision 3 needs history [2, 1], and revision 30 needs exactly 19 entries,
		// 29 down to 11.
		return view.History.Count == Math.Min(view.Current.Revision - 1, MaximumRevisions - 1);
	}

	/// <summary>
	/// RestoredFrom is not checked here.
	/// </summary>
	private static bool IsValid(TeamQueryViewRevision revision)
		=> revision is { Revision: > 0, Name: { Length: > 0 and <= MaximumNameLength }, PlanJson: { Length: > 0 and <= MaximumPlanCharacters }, OwnerName: not null, ActorName: not null, Operation: "create" or "update" or "transfer" or "restore" }
			&& revision.OwnerId != Guid.Empty
			&& revision.ActorId != Guid.Empty;

	private static void Persist(ReleaseReviewTransaction transaction, Project project, Document document)
	{
		var value = JsonConvert.SerializeObject(document);
		// The size is checked on the serialized whole document, not on single views.
		if (value.Length > MaximumDocumentCharacters)
			throw new TeamQueryViewException("Limit", null);
		// Whether the row exists decides UPDATE or INSERT; the INSERT sets only Name, Value, Scope
		// and ScopeElementID.
		var exists = transaction.Value("SELECT TOP 1 [ID] FROM [Settings] WHERE " + SettingWhere, ("@Name", SettingsKey), ("@Project", project.ID)) is not null and not DBNull;
		if (exists)
		{
			transaction.Execute("UPDATE [Settings] SET [Value]=@Value WHERE " + SettingWhere, ("@Name", SettingsKey), ("@Project", project.ID), ("@Value", value));
			return;
		}
		transaction.Execute("INSERT INTO [Settings] ([Name],[Value],[Scope],[ScopeElementID]) VALUES (@Name,@Value,'Project',@Project)", ("@Name", SettingsKey), ("@Project", project.ID), ("@Value", value));
	}

	private sealed record Identity(Guid Id, string Name);

	/// <summary>
	/// Version and ProjectId are checked by Read against DocumentVersion and the project's UniqueID
	/// setting.
	/// </summary>
	private sealed record Document(int Version, Guid ProjectId, IReadOnlyList<TeamQueryView> Views);
}
