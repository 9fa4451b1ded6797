/*
 * Manages LDAP role rules for each import configuration and turns them into managed user groups
 * and memberships. All configurations live together, serialized, in one global project setting.
 * Writes use optimistic concurrency: callers pass back the SHA-256 revision of the raw setting
 * they last read. Save retires the groups of changed or removed rules. Preview and Reconcile read
 * the directory and get membership additions and removals from BuildPreview, and Reconcile also
 * creates or reactivates groups. Each managed group carries an ownership record, which EnsureOwner
 * checks before the group is changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.LdapServices;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import
{
	public sealed class UserLdapRoleRuleService
	{
		/// <summary>
		/// Project whose settings, user manager and database the instance methods use; the actor
		/// must belong to it.
		/// </summary>
		private Project project;
		/// <summary>
		/// User for interactive calls; scheduled runs authorize through the maintenance context
		/// instead.
		/// </summary>
		private User actor;
		/// <summary>
		/// Global setting holding every import configuration as one string; its hash is the
		/// revision callers must echo back.
		/// </summary>
		internal const string ConfigurationKey = "LdapImportConfigurations";
		/// <summary>
		/// Setting name, scoped to a user group, whose JSON Owner value marks the group as created
		/// by a role rule.
		/// </summary>
		internal const string OwnershipKey = "LdapRoleRuleOwnerV1";
		public UserLdapRoleRuleService(Project project, User actor)
		{ this.project = project; this.actor = actor; DirectoryFactory = configuration => new LdapImportController(configuration); }
		public static UserLdapRoleRuleService For(Project project, User actor) => new(project, actor);
		/// <summary>
		/// A null setting hashes like an empty one, so a missing setting still has a stable
		/// revision.
		/// </summary>
		internal static string Revision(string raw) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(raw ?? "")));
		static UserLdapRoleRuleException Error(string code) => new(code);
		/// <summary>
		/// Checks no revision; the returned snapshot carries the revision to pass to Save, Preview
		/// or Run.
		/// </summary>
		public UserLdapRoleRuleSnapshot Get(Guid configurationId)
		{
			EnsureProjectReady(project);
			using var tx = new ReleaseReviewTransaction(project); EnsureActor(tx);
			string raw = tx.ReadGlobalSetting(project, ConfigurationKey) as string;
			return Snapshot(Configuration(new(raw ?? ""), configurationId), raw);
		}
		public UserLdapRoleRuleSnapshot Save(Guid configurationId, string expectedRevision, IReadOnlyList<UserLdapRoleRule> rules)
		{
			// Rules are validated before any transaction opens, so invalid input throws without
			// database work.
			UserLdapRoleRuleEvaluator.Validate(rules); EnsureProjectReady(project);
			using var tx = new ReleaseReviewTransaction(project); EnsureActor(tx);
			string raw = tx.ReadGlobalSetting(project, ConfigurationKey) as string; CheckRevision(raw, expectedRevision);
			var collection = new UserLdapImportConfigurationCollection(raw ?? ""); var cfg = Configuration(collection, configurationId);
			var old = cfg.RoleRules.ToDictionary(r => r.Rule.Id);
			var result = new List<UserLdapRoleRuleState>();
			foreach (var rule in rules)
			{
				// A rule with a new Id starts with no group and Applied false.
				var state = old.GetValueOrDefault(rule.Id) ?? new(rule, null, null, false);
				// A rule that owns a group but compares unequal to the stored rule, or is
				// disabled, has its group emptied and deactivated. GroupId is kept so Reconcile
				// can reuse that group, and Applied stays false until then.
				if (state.GroupId != null && (rule != state.Rule || !rule.Enabled)) { Retire(tx, configurationId, state); state = state with { Applied = false }; }
				result.Add(state with { Rule = rule });
			}
			// Rules missing from the new list also lose their memberships; their states are not
			// carried into the result, so the group link is dropped.
			foreach (var old2 in old.Values.Where(old => rules.All(rule => rule.Id != old.Rule.Id))) if (old2.GroupId != null) Retire(tx, configurationId, old2);
			// The configuration is edited in place inside the parsed collection, so Store
			// serializes every configuration, not only this one.
			cfg.RoleRules.Clear(); cfg.RoleRules.AddRange(result); string saved = collection.Store();
			// The snapshot hashes the string just saved, giving the revision the next call must
			// pass.
			Persist(tx, saved); tx.Commit(); return Snapshot(cfg, saved);
		}
		/// <summary>
		/// The first transaction closes before the LDAP lookups run. The second one rechecks the
		/// revision, so a Save made between the two raises RevisionConflict instead of returning a
		/// stale preview.
		/// </summary>
		public UserLdapRoleRulePreview Preview(Guid configurationId, string expectedRevision, Cancelable cancelable)
		{
			EnsureProjectReady(project);
			UserLdapImportConfiguration cfg; string raw;
			using (var tx = new ReleaseReviewTransaction(project)) { EnsureActor(tx); raw = tx.ReadGlobalSetting(project, ConfigurationKey) as string; CheckRevision(raw, expectedRevision); cfg = Configuration(new(raw ?? ""), configurationId); }
			var directory = ReadDirectory(project, cfg, cancelable);
			using var checkTx = new ReleaseReviewTransaction(project); EnsureActor(checkTx);
			CheckRevision(checkTx.ReadGlobalSetting(project, ConfigurationKey) as string, expectedRevision);
			// includeNew lists directory users not yet imported, with ID 0 and no group changes.
			return new(configurationId, Revision(raw), BuildPreview(checkTx, project, cfg, directory, true));
		}
		internal static void EnsureProjectReady(Project project)
		{ var status = ProjectUpgradeConverter.ReadStatus(project); if (status.IsNewer || status.RequiresUpgrade) throw Error("UpgradeRequired"); }
		private void EnsureActor(ReleaseReviewTransaction tx)
		{ if (actor == null || actor.Project?.UniqueID != project.UniqueID || actor.ID <= 0) throw Error("Forbidden"); if (Convert.ToInt32(tx.Value("SELECT COUNT(*) FROM [Users] u INNER JOIN [UserMemberships] m ON m.[UserID]=u.[ID] INNER JOIN [UserGroups] g ON g.[ID]=m.[UserGroupID] WHERE u.[ID]=@ID AND u.[UniqueID]=@Unique AND u.[IsActive]=1 AND g.[IsActive]=1 AND g.[Role]='Administrator'", ("@ID", actor.ID), ("@Unique", actor.UniqueID.ToString("D")))) <= 0) throw Error("Forbidden"); }
		private static UserLdapImportConfiguration Configuration(UserLdapImportConfigurationCollection collection, Guid id) => collection.GetByUniqueID(id) ?? throw Error("ConfigurationNotFound");
		/// <summary>
		/// A null expected value never equals the hex hash, so it always conflicts.
		/// </summary>
		private static void CheckRevision(string raw, string expected) { if (expected != Revision(raw)) throw Error("RevisionConflict"); }
		private static UserLdapRoleRuleSnapshot Snapshot(UserLdapImportConfiguration cfg, string raw) => new(cfg.UniqueID, Revision(raw), cfg.RoleRules.Select(r => new UserLdapRoleRuleView(r.Rule, r.GroupId, r.Applied)).ToArray());
		private void Persist(ReleaseReviewTransaction tx, string raw)
		{ var settings = new PersistentDynamicSettings(project, project, false, PersistentDynamicSettings.SettingsModes.Global); settings[ConfigurationKey] = raw ?? ""; tx.OnCommittedAfterClose(() => { project.Settings.RefreshLdapRoleConfigurations(raw); project.ClearAllCaches(true); }); tx.InvalidateAfterCompletion(project.DataQuerier); }
		private void Retire(ReleaseReviewTransaction tx, Guid configurationId, UserLdapRoleRuleState state)
		{ EnsureOwner(project, configurationId, state); tx.Execute("DELETE FROM [UserMemberships] WHERE [UserGroupID]=@Group", ("@Group", state.GroupId)); tx.Execute("UPDATE [UserGroups] SET [IsActive]=0 WHERE [ID]=@Group", ("@Group", state.GroupId)); }
		internal static void EnsureOwner(Project project, Guid configurationId, UserLdapRoleRuleState state)
		{ var group = project.UserManager.GetUserGroupByID(state.GroupId ?? 0); if (group == null || group.IsEmpty || group.UniqueID != state.GroupUniqueId || group.IsLdapGroup || ReadOwner(group) != new Owner(configurationId, state.Rule.Id, group.UniqueID)) throw Error("OwnershipConflict"); }
		internal static Owner ReadOwner(UserGroup group)
		{ if (group.ID <= 0) return null; var querier = (group.Project ?? throw Error("OwnershipConflict")).DataQuerier; string raw = querier.ExecuteValue("SELECT TOP 1 [Value] FROM [Settings] WHERE [Name]=@Name AND [Scope]='UserGroup' AND [ScopeElementID]=@Group AND ([UserName] IS NULL OR [UserName]='') AND ([ComputerName] IS NULL OR [ComputerName]='')", querier.CreateParameterCollection(new[] { querier.CreateParameter("@Name", OwnershipKey), querier.CreateParameter("@Group", group.ID) })) as string; return raw == null ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<Owner>(raw) ?? throw Error("OwnershipConflict"); }
		public static bool IsManagedGroup(UserGroup group) => ReadOwner(group) != null;
		internal static void EnsureManualGroup(UserGroup group) { if (IsManagedGroup(group)) throw Error("ManagedGroup"); }
		/// <summary>
		/// Replaceable directory factory; the constructor sets a default, and RunImport hands the
		/// same factory to the import controller.
		/// </summary>
		internal Func<LdapConfiguration, LdapImportController> DirectoryFactory { get; set; }
		private IReadOnlyDictionary<string, LdapUserLookupResult> ReadDirectory(Project sourceProject, UserLdapImportConfiguration configuration, Cancelable cancelable)
		{ return ReadDirectory(sourceProject, configuration, DirectoryFactory(configuration.LdapConfiguration), cancelable); }
		internal static IReadOnlyDictionary<string, LdapUserLookupResult> ReadDirectory(Project project, UserLdapImportConfiguration configuration, LdapImportController directory, Cancelable cancelable)
		{
			// Keys ignore case, so DNs that differ only in case share one lookup. Without rules
			// the directory is not contacted.
			var result = new Dictionary<string, LdapUserLookupResult>(StringComparer.OrdinalIgnoreCase); if (configuration.RoleRules.Count == 0) return result;
			UserLdapRoleRuleEvaluator.Validate(configuration.RoleRules.Select(r => r.Rule).ToArray());
			var ids = configuration.GetEffectiveUserUniqueIdentifiersToImport(directory, cancelable).ToHashSet(StringComparer.OrdinalIgnoreCase);
			// Users already imported by this configuration are added, so their memberships are
			// corrected even if they have left the import set.
			if (!configuration.ConnectAndDisconnectOnlyNewlyImportedUsers) {
				foreach (var user in project.UserManager.GetAllUsers().Where(u => u.IsLdapUser && u.ImportConfigurationID == configuration.UniqueID)) ids.Add(user.ImportSourceUniqueIdentifier);
			}
			foreach (var id in ids) {
				CancelHelper.CheckThrowCancel(cancelable);
				// Inconsistent answers abort with DirectoryIncomplete: Incomplete, Found without a
				// user, NotFound with a user, or an undefined status. A missing user would
				// otherwise match no rule and lose memberships.
				var found = directory.LookupUserByDN(id); if (found.Status == LdapUserLookupStatus.Incomplete || (found.Status == LdapUserLookupStatus.Found && found.User == null) || (found.Status == LdapUserLookupStatus.NotFound && found.User != null) || !Enum.IsDefined(found.Status)) throw Error("DirectoryIncomplete");
				// A NotFound entry gets a stub holding only the DN, so the existing local user can
				// still be found.
				var source = found.User ?? new LdapUserInfo(directory) { PartialDN = id };
				var owner = new UserLdapImportController(project.UserManager).GetUserBySource(source);
				if (owner != null && !owner.IsEmpty && owner.ImportConfigurationID != configuration.UniqueID) throw Error("OwnershipConflict");
				// NotFound results are kept; BuildPreview treats them as matching no rule.
				result[id] = found;
			}
			return result;
		}
		/// <summary>
		/// Example: an active user matches rule A, is already in A's group 7, and is in rule B's
		/// group 9 although B no longer matches. The result adds nothing and removes 9. An inactive
		/// user matches nothing, so all their managed memberships are removed.
		/// </summary>
		private static IReadOnlyList<UserLdapRoleRuleUserPreview> BuildPreview(ReleaseReviewTransaction tx, Project project, UserLdapImportConfiguration configuration, IReadOnlyDictionary<string, LdapUserLookupResult> directory, bool includeNew = false)
		{
			var result = new List<UserLdapRoleRuleUserPreview>();
			foreach (var entry in directory) {
				var source = entry.Value.User; var user = new UserLdapImportController(project.UserManager).GetUserBySource(source ?? new LdapUserInfo(null) { PartialDN = entry.Key });
				var desired = source == null ? [] : configuration.RoleRules.Where(r => UserLdapRoleRuleEvaluator.Matches(r.Rule, source.Attributes)).ToArray();
				// Users not yet imported get no membership changes and appear only when includeNew
				// is set and the directory returned them.
				if (user == null || user.IsEmpty) { if (includeNew && source != null) result.Add(new(0, source.DisplayNameIntelligent, desired.Select(m => m.Rule.Id).ToArray(), Array.Empty<int>(), Array.Empty<int>())); continue; }
				if (user.ImportConfigurationID != configuration.UniqueID) throw Error("OwnershipConflict");
				var add = new List<int>(); var remove = new List<int>();
				// States without a group are skipped, so before the first Reconcile a preview
				// lists matches but no changes.
				foreach (var state in configuration.RoleRules.Where(r => r.GroupId != null))
				{
					EnsureOwner(project, configuration.UniqueID, state);
					bool present = Convert.ToInt32(tx.Value("SELECT COUNT(*) FROM [UserMemberships] WHERE [UserID]=@User AND [UserGroupID]=@Group", ("@User", user.ID), ("@Group", state.GroupId))) > 0;
					bool matches = user.IsActive && desired.Any(m => m.Rule.Id == state.Rule.Id);
					if (matches && !present) add.Add(state.GroupId.Value);
					if (!matches && present) remove.Add(state.GroupId.Value);
				}
				result.Add(new(user.ID, user.NameIntelli, desired.Select(m => m.Rule.Id).ToArray(), add, remove));
			}
			return result;
		}
		/// <summary>
		/// Confirms that the in-memory collection still serializes to the stored setting and
		/// returns that revision for Reconcile. With no rules it returns an empty string, matching
		/// Reconcile's early return.
		/// </summary>
		internal static string CaptureImportRevision(Project project, UserLdapImportConfiguration configuration)
		{
			if (configuration.RoleRules.Count == 0) return "";
			EnsureProjectReady(project); using var tx = new ReleaseReviewTransaction(project);
			string raw = tx.ReadGlobalSetting(project, ConfigurationKey) as string;
			var collection = configuration.OwningCollection;
			CheckRevision(raw, Revision(collection.Store()));
			return Revision(raw);
		}
		/// <summary>
		/// In one transaction it requires the unchanged revision and the exact JSON of the rule
		/// list. It then gives each enabled rule an active owned group, applies BuildPreview's
		/// changes and writes back the group links.
		/// </summary>
		internal static void Reconcile(Project project, UserLdapImportConfiguration importedConfiguration, IReadOnlyDictionary<string, LdapUserLookupResult> directory, string expectedRules, string expectedRevision)
		{
			if (importedConfiguration.RoleRules.Count == 0) return;
			using var tx = new ReleaseReviewTransaction(project);
			string raw = tx.ReadGlobalSetting(project, ConfigurationKey) as string;
			CheckRevision(raw, expectedRevision);
			var collection = new UserLdapImportConfigurationCollection(raw ?? "");
			var configuration = Configuration(collection, importedConfiguration.UniqueID);
			if (Newtonsoft.Json.JsonConvert.SerializeObject(configuration.RoleRules) != expectedRules) throw Error("RevisionConflict");
			// Iterates over a copy, because states are replaced by index inside the loop.
			foreach (var state in configuration.RoleRules.ToArray()) {
				if (!state.Rule.Enabled) continue;
				UserGroup group;
				if (state.GroupId != null) { EnsureOwner(project, configuration.UniqueID, state); group = project.UserManager.GetUserGroupByID(state.GroupId.Value); }
				else { group = project.UserManager.CreateNewUserGroup(); group.Name = state.Rule.GroupName; group.Role = state.Rule.Role; group.Description = UserLdapRoleRuleException.Text("ManagedGroup"); group.IsActive = false; group.Store(); var grouped = new PersistentDynamicSettings(project, group, false, PersistentDynamicSettings.SettingsModes.Global); grouped[OwnershipKey] = Newtonsoft.Json.JsonConvert.SerializeObject(new Owner(configuration.UniqueID, state.Rule.Id, group.UniqueID)); }
				// Name and role are rewritten on every run, so a reused group follows the rule's
				// current values.
				tx.Execute("UPDATE [UserGroups] SET [Name]=@Name,[Role]=@Role,[IsActive]=1 WHERE [ID]=@ID", ("@Name", state.Rule.GroupName), ("@Role", state.Rule.Role.ToString()), ("@ID", group.ID));
				// IndexOf finds the state by value equality; the entry then takes the group's ID,
				// UniqueID and Applied true.
				configuration.RoleRules[configuration.RoleRules.IndexOf(state)] = state with { GroupId = group.ID, GroupUniqueId = group.UniqueID, Applied = true };
			}
			// Memberships are computed from the updated states, so newly created groups get their
			// matching users in the same run.
			foreach (var suggestion in BuildPreview(tx, project, configuration, directory)) { foreach (var group in suggestion.GroupsToAdd) tx.Execute("INSERT INTO [UserMemberships] ([UserID],[UserGroupID]) VALUES (@User,@Group)", ("@User", suggestion.UserId), ("@Group", group)); foreach (var group in suggestion.GroupsToRemove) tx.Execute("DELETE FROM [UserMemberships] WHERE [UserID]=@User AND [UserGroupID]=@Group", ("@User", suggestion.UserId), ("@Group", group)); }
			string saved = collection.Store(); var ownerSettings = new PersistentDynamicSettings(project, project, false, PersistentDynamicSettings.SettingsModes.Global); ownerSettings[ConfigurationKey] = saved;
			tx.OnCommittedAfterClose(() => { project.Settings.RefreshLdapRoleConfigurations(saved); project.ClearAllCaches(true); });
			tx.InvalidateAfterCompletion(project.DataQuerier); tx.Commit();
		}
		/// <summary>
		/// Interactive runs need a caller revision and repeat the administrator check in every
		/// transaction.
		/// </summary>
		public UserLdapImportResultInfo Run(Guid configurationId, string expectedRevision, Cancelable cancelable)
		{ return RunImport(configurationId, expectedRevision ?? throw Error("RevisionConflict"), EnsureActor, cancelable); }
		/// <summary>
		/// Scheduled runs check the maintenance context first and in each transaction. They take
		/// the revision from the first read, so a change made during the run still conflicts.
		/// </summary>
		public UserLdapImportResultInfo RunScheduled(Guid configurationId, Cancelable cancelable)
		{ project.Context.EnsureScheduledMaintenance(); return RunImport(configurationId, null, _ => project.Context.EnsureScheduledMaintenance(), cancelable); }
		private UserLdapImportResultInfo RunImport(Guid configurationId, string expectedRevision, Action<ReleaseReviewTransaction> authorize, Cancelable cancelable)
		{
			EnsureProjectReady(project); UserLdapImportConfiguration cfg;
			using (var tx = new ReleaseReviewTransaction(project)) { authorize(tx); string raw = tx.ReadGlobalSetting(project, ConfigurationKey) as string; expectedRevision ??= Revision(raw); CheckRevision(raw, expectedRevision); cfg = Configuration(new(raw ?? ""), configurationId); }
			CancelHelper.CheckThrowCancel(cancelable);
			// BeforeWrite uses its own short transaction, so a rule edit saved during the
			// directory reads makes it throw RevisionConflict.
			return new UserLdapImportController(project.UserManager) { DirectoryFactory = DirectoryFactory, BeforeWrite = () => {
				// Revalidate after directory reads and immediately before mutation.
				CancelHelper.CheckThrowCancel(cancelable); using var check = new ReleaseReviewTransaction(project); authorize(check); CheckRevision(check.ReadGlobalSetting(project, ConfigurationKey) as string, expectedRevision);
			} }.ImportFromLdap(cfg, cancelable);
		}
		/// <summary>
		/// Stored as JSON on each managed group; positional record equality lets EnsureOwner
		/// compare all three IDs at once.
		/// </summary>
		internal sealed record Owner(Guid ConfigurationId, Guid RuleId, Guid GroupUniqueId);
	}
}
