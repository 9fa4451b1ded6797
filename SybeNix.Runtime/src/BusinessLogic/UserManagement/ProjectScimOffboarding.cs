/*
 * Keeps SCIM-driven account state for a project in the Settings table: offboarding markers keyed
 * by integer user ID, provisioning receipts keyed by account UUID, and group memberships whose
 * UniqueID is a hash tied to the SCIM binding. Deactivate, ChangeGroup and Provision open a
 * ReleaseReviewTransaction with true and lock Users, UserMemberships, UserGroups and Settings in
 * that order. They then re-check the global user-management settings, write, register cache
 * invalidation on the project's DataQuerier and commit. ReadAccount is the shared gate, and it
 * marks directory, imported and administrator accounts as protected. Read-only helpers use a
 * transaction, the project's querier or a connection from the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Security.Cryptography;
using VistaDB.Diagnostic;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement
{
    // Marker-based deactivation for SCIM offboarding. The marker stores the UniqueID
    // of the deactivated account; no user record is deleted.
    public static class ProjectScimOffboarding
    {
        /// <summary>
        /// Settings.Scope for offboarding markers. The marker row's ScopeElementID is the user's
        /// integer ID, not the project ID.
        /// </summary>
        const string Scope = "ScimOffboarding";
        /// <summary>
        /// Settings.Scope for provisioning receipts. Their ScopeElementID is project.ID and their
        /// Name comes from ProvisioningKey.
        /// </summary>
        const string ProvisioningScope = "ScimProvisioning";

        // Per-account provisioning receipt: the SHA256 fingerprint of the provisioning
        // identity, a colon and the SHA256 fingerprint of the provisioned profile.
        const string ProvisioningWhere =
            "[Scope]=@Scope AND [ScopeElementID]=@Project AND [Name]=@Name";

        /// <summary>
        /// Embeds the integer user ID in invariant culture, so user 42 gives
        /// "ScimOffboarding.v1.42". ReadOffboardedUserIds and IsOffboarded recompute it for each
        /// row, so a marker stored under another user's ID does not count.
        /// </summary>
        public static string MarkerKey(int userId)
            => "ScimOffboarding.v1." + userId.ToString(CultureInfo.InvariantCulture);

        const string MarkerWhere =
            "[Scope]=@Scope AND [ScopeElementID]=@ID AND [Name]=@Name";

        /// <summary>
        /// Treats an exception as a busy database in four cases: an IOException whose HResult low
        /// 16 bits are 32 or 33, or a VistaDBException with error 163 either as ErrorId or through
        /// Contains. It also checks every inner exception of an AggregateException and the
        /// InnerException chain, recursively.
        /// </summary>
        public static bool IsDatabaseBusy(Exception exception)
            => exception is IOException ioException && (ioException.HResult & 0xFFFF) is 32 or 33
                || exception is VistaDBException dataException
                    && (dataException.ErrorId == 163 || dataException.Contains(163L))
                || exception is AggregateException aggregate && aggregate.InnerExceptions.Any(IsDatabaseBusy)
                || exception.InnerException is { } inner && IsDatabaseBusy(inner);

        /// <summary>
        /// Read-only lookup in a transaction opened without the true flag.
        /// </summary>
        public static ProjectScimAccount Read(Project project, Guid userUuid)
        {
            if (userUuid == Guid.Empty) return null;
            using ReleaseReviewTransaction tx = new(project);
            return ReadAccount(project, tx, userUuid);
        }

        /// <summary>
        /// Writes an offboarding marker and clears IsActive for a SCIM-managed account. Returns
        /// null for an empty UUID or when ReadAccount rejects it, and returns a protected account
        /// unchanged.
        /// </summary>
        public static ProjectScimAccount Deactivate(Project project, Guid userUuid)
        {
            if (userUuid == Guid.Empty) return null;
            using ReleaseReviewTransaction tx = new(project, true);
            // Takes the table locks in a fixed order before any read, so the account check and the
            // writes see the same rows. When TryLockVistaTable declines, a COUNT(*) with
            // TABLOCK,HOLDLOCK hints takes the lock instead. ChangeGroup and Provision use the
            // same list and order.
            foreach (var table in new[] { "Users", "UserMemberships", "UserGroups", "Settings" })
                if (!tx.TryLockVistaTable(table))
                    tx.Value("SELECT COUNT(*) FROM [" + table + "] WITH (TABLOCK,HOLDLOCK)");
            // ReadAccount already folds a matching marker into Active, so a repeated call gets
            // Active false but still reaches the UPDATE below.
            var account = ReadAccount(project, tx, userUuid);
            if (account is null || account.Protected) return account;
            var marker = MarkerKey(account.UserId);
            // The marker is rewritten only when it is missing or names a different UUID. A
            // matching marker keeps its first timestamp, and a malformed one counts as matching
            // and stays as it is.
            if (!IsMatchingMarker(ReadMarker(tx, account.UserId), userUuid))
            {
                // Delete-then-insert replaces any stale marker, so at most one row remains for
                // this scope, ID and name.
                tx.Execute("DELETE FROM [Settings] WHERE [Scope]=@Scope AND [ScopeElementID]=@ID AND [Name]=@Name",
                    ("@Scope", Scope), ("@ID", account.UserId), ("@Name", marker));
                // The value is the UUID in 36-character D format, a pipe, then the UTC round-trip
                // timestamp. IsMatchingMarker depends on the pipe sitting at index 36.
                tx.Execute("INSERT INTO [Settings] ([Scope],[ScopeElementID],[Name],[Value]) VALUES (@Scope,@ID,@Name,@Value)",
                    ("@Scope", Scope), ("@ID", account.UserId), ("@Name", marker),
                    ("@Value", userUuid.ToString("D") + "|" + DateTime.UtcNow.ToString("O", CultureInfo.InvariantCulture)));
            }
            // Filtering on both ID and UniqueID leaves the row unchanged if that ID no longer
            // carries this UUID.
            tx.Execute("UPDATE [Users] SET [IsActive]=@Inactive WHERE [ID]=@ID AND [UniqueID]=@UUID",
                ("@Inactive", false), ("@ID", account.UserId), ("@UUID", userUuid));
            // Registered before Commit, so cached project data is refreshed once the transaction
            // completes.
            tx.InvalidateAfterCompletion(project.DataQuerier);
            tx.Commit();
            // Returns the record read earlier, copied with Active set to false.
            return account with { Active = false };
        }

        /// <summary>
        /// Scans every offboarding row joined to its user and collects the user IDs whose marker is
        /// valid for them.
        /// </summary>
        public static IReadOnlySet<int> ReadOffboardedUserIds(Project project)
        {
            using ReleaseReviewTransaction tx = new(project);
            using DbCommand command = tx.Command(
                "SELECT u.[ID], u.[UniqueID], s.[Name], s.[Value]\r\n" +
                "FROM [Users] u INNER JOIN [Settings] s ON s.[ScopeElementID]=u.[ID]\r\n" +
                "WHERE s.[Scope]=@Scope", ("@Scope", Scope));
            using DbDataReader reader = command.ExecuteReader();
            HashSet<int> result = new();
            while (reader.Read())
            {
                int userId = reader.GetInt32(0);
                // A row counts when its Name is the marker key for that same user ID, and either
                // the user's UniqueID does not parse as a GUID or the marker matches it. For
                // example, user 7 with a row named ScimOffboarding.v1.8 is skipped.
                if (string.Equals(Convert.ToString(reader.GetValue(2), CultureInfo.InvariantCulture), MarkerKey(userId), StringComparison.Ordinal)
                    && (!Guid.TryParse(Convert.ToString(reader.GetValue(1), CultureInfo.InvariantCulture), out Guid uniqueId)
                        || IsMatchingMarker(reader.GetValue(3), uniqueId)))
                    result.Add(userId);
            }
            return result;
        }

        public static bool IsOffboarded(Project project, int userId)
        {
            // Borrows a connection from the project's querier and disposes it here only when the
            // querier reports that the caller owns it.
            IDbConnection connection = project.DataQuerier.GetConnection(out bool ownsConnection);
            try { return IsOffboarded(connection, userId); }
            finally { if (ownsConnection) connection.Dispose(); }
        }

        /// <summary>
        /// Single-user form of the ReadOffboardedUserIds test, filtered in SQL on ID, scope and
        /// marker name. IDs of zero or less are never offboarded.
        /// </summary>
        public static bool IsOffboarded(IDbConnection connection, int userId)
        {
            if (userId <= 0) return false;
            // Opens the connection only if it arrived closed, and the finally block closes it only
            // in that case, so an open connection from the caller stays open.
            bool open = connection.State == ConnectionState.Closed;
            if (open) connection.Open();
            try
            {
                using IDbCommand command = connection.CreateCommand();
                command.CommandText =
                    "SELECT u.[UniqueID], s.[Value]\r\n" +
                    "FROM [Users] u INNER JOIN [Settings] s ON s.[ScopeElementID]=u.[ID]\r\n" +
                    "WHERE u.[ID]=@ID AND s.[Scope]=@Scope AND s.[Name]=@Name";
                AddParameter(command, "@ID", userId);
                AddParameter(command, "@Scope", Scope);
                AddParameter(command, "@Name", MarkerKey(userId));
                using IDataReader reader = command.ExecuteReader();
                // One qualifying row is enough. With none, the method falls through to false after
                // the finally block.
                while (reader.Read())
                    if (!Guid.TryParse(Convert.ToString(reader.GetValue(0), CultureInfo.InvariantCulture), out Guid uniqueId)
                        || IsMatchingMarker(reader.GetValue(1), uniqueId))
                        return true;
            }
            finally { if (open) connection.Close(); }
            return false;
        }

        /// <summary>
        /// Resolves a UUID to an account inside the caller's transaction. Returns null when user
        /// management is disabled, when company sign-in is neither optional nor required, or when
        /// no user or more than one user has the UUID.
        /// </summary>
        static ProjectScimAccount ReadAccount(Project project, ReleaseReviewTransaction tx, Guid userUuid)
        {
            if (ConvertHelper.ToBoolean(tx.ReadGlobalSetting(project, "IsUserManagementDisabled"))
                || tx.ReadGlobalSetting(project, "CompanySignInMode") is not ("optional" or "required"))
                return null;
            int userId; bool active, protectedAccount;
            using (DbCommand command = tx.Command(
                "SELECT [ID],[IsActive],[IsActiveDirectoryUser],[ImportConfigurationID]\r\n" +
                "FROM [Users] WHERE [UniqueID]=@UUID", ("@UUID", userUuid)))
            using (DbDataReader reader = command.ExecuteReader())
            {
                if (!reader.Read()) return null;
                userId = reader.GetInt32(0);
                // A NULL IsActive counts as inactive.
                active = !reader.IsDBNull(1) && Convert.ToBoolean(reader.GetValue(1));
                // The account is protected if it is an Active Directory user. It is also protected
                // if its ImportConfigurationID is non-null and either does not parse as a GUID or
                // is not the empty GUID.
                protectedAccount = (!reader.IsDBNull(2) && Convert.ToBoolean(reader.GetValue(2)))
                    || (!reader.IsDBNull(3) && (!Guid.TryParse(Convert.ToString(reader.GetValue(3)), out Guid source) || source != Guid.Empty));
                // A second row with the same UniqueID makes the UUID ambiguous.
                if (reader.Read()) return null;
            }
            // Membership in any group whose Role is Administrator also protects the account. This
            // query runs after the reader above is disposed.
            protectedAccount = protectedAccount || Convert.ToInt32(tx.Value(
                "SELECT COUNT(*) FROM [UserMemberships] m INNER JOIN [UserGroups] g ON m.[UserGroupID]=g.[ID]\r\n" +
                "WHERE m.[UserID]=@ID AND g.[Role]='Administrator'", ("@ID", userId))) > 0;
            // Active is false when a matching offboarding marker exists, even if the IsActive
            // column is still true.
            return new(userUuid, userId, active && !IsMatchingMarker(ReadMarker(tx, userId), userUuid), protectedAccount);
        }
        static object ReadMarker(ReleaseReviewTransaction tx, int userId)
            => tx.Value("SELECT [Value] FROM [Settings] WHERE " + MarkerWhere,
                ("@Scope", Scope), ("@ID", userId), ("@Name", MarkerKey(userId)));

        // A missing marker never matches; a malformed marker matches every account.
        static bool IsMatchingMarker(object value, Guid userUuid)
        {
            if (value is null) return false;
            // Expects 36 characters of a D-format GUID with a pipe at index 36, as Deactivate
            // writes it. Any other value counts as a match, so a 30-character string returns true.
            if (value is not string text || text.Length < 37 || text[36] != '|'
                || !Guid.TryParseExact(text.AsSpan(0, 36), "D", out Guid markerUuid))
                return true;
            return markerUuid == userUuid;
        }

        /// <summary>
        /// Builds plain ADO.NET parameters for the IDbConnection overloads, which do not use the
        /// transaction helpers.
        /// </summary>
        static void AddParameter(IDbCommand command, string name, object value)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// ReadGroupId checks the binding and the group row, then ReadGroup reports which of the
        /// given users are members.
        /// </summary>
        public static ProjectScimGroup ReadGroup(Project project, ProjectScimGroupBinding binding,
                                                 IReadOnlyList<Guid> users)
        {
            using ReleaseReviewTransaction tx = new(project);
            int? groupId = ReadGroupId(project, tx, binding);
            return groupId is null ? null : ReadGroup(project, tx, binding, groupId.Value, users);
        }

        /// <summary>
        /// Adds, removes or replaces memberships of the bound group for the supplied users. Returns
        /// the group as read back before Commit.
        /// </summary>
        public static ProjectScimGroup ChangeGroup(Project project, string authority, ProjectScimGroupBinding binding,
                                                   IReadOnlyList<Guid> users,
                                                   ProjectScimGroupChange change, IReadOnlyList<Guid> members)
        {
            // Rejects undefined change values, more than 100 members or users, duplicate members,
            // and members missing from users, all before locking. For example, users {A,B} with
            // members {A,A} returns null.
            if (!Enum.IsDefined(change) || members.Count > 100 || users.Count > 100
                || members.Distinct().Count() != members.Count
                || members.Any(id => !users.Contains(id))) return null;
            using ReleaseReviewTransaction tx = new(project, true);
            foreach (var table in new[] { "Users", "UserMemberships", "UserGroups", "Settings" })
                if (!tx.TryLockVistaTable(table))
                    tx.Value("SELECT COUNT(*) FROM [" + table + "] WITH (TABLOCK,HOLDLOCK)");
            int? groupId = ReadGroupId(project, tx, binding);
            if (groupId is null) return null;
            // users is de-duplicated so ToDictionary sees each UUID once. UUIDs that ReadAccount
            // rejects are dropped by OfType and are not touched below.
            Dictionary<Guid, ProjectScimAccount> accounts = users.Distinct()
                .Select(uuid => ReadAccount(project, tx, uuid)).OfType<ProjectScimAccount>().ToDictionary(a => a.UserUuid);
            // For any change other than Remove, every member must be an active, unprotected
            // account, or nothing is written.
            if (change != ProjectScimGroupChange.Remove && members.Any(id =>
                    !accounts.TryGetValue(id, out ProjectScimAccount a) || !a.Active || a.Protected))
                return null;
            foreach (ProjectScimAccount account in accounts.Values)
            {
                bool selected = members.Contains(account.UserUuid);
                // The ownership ID is derived from the project, authority, binding and user, so a
                // delete only hits rows inserted with the same derivation.
                Guid membershipOwnership = MembershipOwnership(project.UniqueID, authority, binding, account.UserUuid);
                // Remove deletes selected users and Replace deletes unselected ones. Memberships
                // whose UniqueID differs from the derived value are kept.
                if ((change == ProjectScimGroupChange.Remove && selected)
                    || (change == ProjectScimGroupChange.Replace && !selected))
                    tx.Execute("DELETE FROM [UserMemberships] WHERE [UserGroupID]=@Group AND [UserID]=@User AND [UniqueID]=@Ownership",
                        ("@Group", groupId.Value), ("@User", account.UserId), ("@Ownership", membershipOwnership));
                else if (change != ProjectScimGroupChange.Remove && selected
                    && Convert.ToInt32(tx.Value(
                           "SELECT COUNT(*) FROM [UserMemberships] WHERE [UserGroupID]=@Group AND [UserID]=@User",
                           ("@Group", groupId.Value), ("@User", account.UserId))) == 0)
                    tx.Execute("INSERT INTO [UserMemberships] ([UserGroupID],[UserID],[UniqueID]) VALUES (@Group,@User,@Ownership)",
                        ("@Group", groupId.Value), ("@User", account.UserId), ("@Ownership", membershipOwnership));
            }
            // Read inside the same transaction, so the result reflects the writes above.
            ProjectScimGroup result = ReadGroup(project, tx, binding, groupId.Value, users);
            tx.InvalidateAfterCompletion(project.DataQuerier);
            tx.Commit();
            return result;
        }

        /// <summary>
        /// Returns the integer group ID only when several conditions hold. GroupId must be
        /// non-empty, and the expected role must be defined and be neither Administrator nor
        /// ReadOnlyAdministrator. User management must also be enabled, with company sign-in
        /// optional or required.
        /// </summary>
        static int? ReadGroupId(Project project, ReleaseReviewTransaction tx, ProjectScimGroupBinding binding)
        {
            if (binding.GroupId == Guid.Empty || binding.ExpectedRole is UserRole.Administrator or UserRole.ReadOnlyAdministrator
                || !Enum.IsDefined(binding.ExpectedRole)
                || ConvertHelper.ToBoolean(tx.ReadGlobalSetting(project, "IsUserManagementDisabled"))
                || tx.ReadGlobalSetting(project, "CompanySignInMode") is not ("optional" or "required")) return null;
            using DbCommand command = tx.Command(
                "SELECT [ID],[Role],[IsActive],[ImportSourceUniqueIdentifier],[ImportConfigurationID] FROM [UserGroups] WHERE [UniqueID]=@Group",
                ("@Group", binding.GroupId));
            using DbDataReader reader = command.ExecuteReader();
            if (!reader.Read()) return null;
            int groupId = reader.GetInt32(0);
            string role = Convert.ToString(reader.GetValue(1));
            // The group row needs a case-insensitive match on the expected role name and IsActive
            // true. It also needs no import source identifier and an ImportConfigurationID that is
            // null or the empty GUID, and it must be the only row with that UniqueID.
            if (!string.Equals(role, binding.ExpectedRole.ToString(), StringComparison.OrdinalIgnoreCase) || reader.IsDBNull(2)
                || !Convert.ToBoolean(reader.GetValue(2))
                || !string.IsNullOrEmpty(Convert.ToString(reader.GetValue(3)))
                || (!reader.IsDBNull(4) && (!Guid.TryParse(Convert.ToString(reader.GetValue(4)), out Guid source) || source != Guid.Empty))
                || reader.Read()) return null;
            return groupId;
        }

        static ProjectScimGroup ReadGroup(Project project, ReleaseReviewTransaction tx,
                                          ProjectScimGroupBinding binding, int groupId,
                                          IReadOnlyList<Guid> users)
        {
            // Only the caller's users are reported, and members outside that list are ignored.
            HashSet<Guid> selectedUsers = users.ToHashSet();
            HashSet<Guid> result = new();
            using DbCommand command = tx.Command(
                "SELECT u.[UniqueID] FROM [UserMemberships] m INNER JOIN [Users] u ON u.[ID]=m.[UserID]\r\n" +
                "WHERE m.[UserGroupID]=@Group", ("@Group", groupId));
            using DbDataReader reader = command.ExecuteReader();
            while (reader.Read()) if (!reader.IsDBNull(0) && selectedUsers.Contains(reader.GetGuid(0))) result.Add(reader.GetGuid(0));
            // Each member is re-checked through ReadAccount to drop protected or unresolvable
            // accounts, and the UUIDs are sorted.
            return new(binding.GroupId, result.Where(uuid => ReadAccount(project, tx, uuid) is { Protected: false }).Order().ToArray());
        }

        /// <summary>
        /// Hashes a fixed version prefix plus the project, authority, group, external ID and user,
        /// joined by newlines, with SHA-256. The first 16 bytes become the GUID, so equal inputs
        /// give the same ownership ID.
        /// </summary>
        static Guid MembershipOwnership(Guid projectId, string authority,
            ProjectScimGroupBinding binding, Guid userId)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(
                "GARRAVIO.SCIM.GroupMember.v1\n" + projectId.ToString("D") + "\n" + authority + "\n"
                + binding.GroupId.ToString("D") + "\n" + binding.ExternalId + "\n" + userId.ToString("D")));
            return new Guid(hash.AsSpan(0, 16).ToArray());
        }

        /// <summary>
        /// The N format gives 32 hex digits without hyphens. ProvisionedUsers relies on that fixed
        /// length to cut the GUID off the end of the key.
        /// </summary>
        static string ProvisioningKey(Guid userId) => "ScimProvisioning.v1." + userId.ToString("N");

        /// <summary>
        /// Creates an active user with a receipt in Settings, or returns the existing account when
        /// an identical request is repeated. Otherwise it returns null on invalid input, when
        /// sign-in is not required, on a conflicting receipt or user, or when the identity already
        /// holds a receipt.
        /// </summary>
        public static ProjectScimProvisionedAccount Provision(Project project, ProjectScimProvisioningBinding binding)
        {
            // Validate the binding before the table locks are taken.
            if (binding.UserId == Guid.Empty || !project.UsesPasswordVerifiers
                || binding.UserName is not { Length: > 0 and <= 250 }
                || string.IsNullOrWhiteSpace(binding.Subject)) return null;
            // identity is 64 hex characters, and receipt appends a colon and the 64-character
            // profile fingerprint. That gives the 129-character value AllowsCompanyIdentity
            // checks.
            string identity = SubjectFingerprint(binding.Authority, binding.ClientId, binding.Subject);
            string receipt = identity + ":" + Fingerprint(new { binding.ExternalId, binding.UserName, binding.MatchEmail });
            string receiptKey = ProvisioningKey(binding.UserId);
            using ReleaseReviewTransaction tx = new(project, true);
            foreach (var table in new[] { "Users", "UserMemberships", "UserGroups", "Settings" })
                if (!tx.TryLockVistaTable(table))
                    tx.Value("SELECT COUNT(*) FROM [" + table + "] WITH (TABLOCK,HOLDLOCK)");
            // Unlike ReadAccount, this requires CompanySignInMode to be required; optional is not
            // enough.
            if (ConvertHelper.ToBoolean(tx.ReadGlobalSetting(project, "IsUserManagementDisabled"))
                || tx.ReadGlobalSetting(project, "CompanySignInMode") is not "required") return null;
            object existing = tx.Value("SELECT [Value] FROM [Settings] WHERE " + ProvisioningWhere,
                ("@Scope", ProvisioningScope), ("@Project", project.ID), ("@Name", receiptKey));
            if (existing is not null)
            {
                // A repeated request with the identical receipt returns the existing account.
                if (existing is not string stored || !string.Equals(stored, receipt, StringComparison.Ordinal)) return null;
                // The repeat still fails if the account has since become unresolvable or
                // protected. false marks the account as not newly created.
                ProjectScimAccount account = ReadAccount(project, tx, binding.UserId);
                return account is { Protected: false } ? new(account, false) : null;
            }
            // Fails if any user has the same UUID, login or, with MatchEmail, e-mail. It also
            // fails if a receipt in this project starts with the same identity fingerprint, so one
            // identity cannot provision a second account here.
            if (HasUserCollision(tx, binding) || Convert.ToInt32(tx.Value(
                    "SELECT COUNT(*) FROM [Settings] WHERE [Scope]=@Scope AND [ScopeElementID]=@Project AND [Value] LIKE @Prefix",
                    ("@Scope", ProvisioningScope), ("@Project", project.ID), ("@Prefix", identity + ":%"))) != 0)
                return null;
            // The account gets a verifier of a random password that is never stored.
            DateTime created = DateTime.Now;
            // The login fills both SamName and Name, and fills EMail only when MatchEmail is set.
            // Directory login, implicit Windows login and API access are all off.
            tx.Execute("INSERT INTO [Users] ([UniqueID],[SamName],[Name],[EMail],[Password],[IsActive],\r\n" +
                "    [IsActiveDirectoryUser],[AllowImplicitWindowsUserLogin],[HasApiAccess],[DateCreated],[DateModified])\r\n" +
                "VALUES (@Uuid,@Login,@Login,@Email,@Password,@Active,@Directory,@Implicit,@Api,@Created,@Created)",
                ("@Uuid", binding.UserId), ("@Login", binding.UserName),
                ("@Email", binding.MatchEmail ? binding.UserName : null),
                ("@Password", ProjectPasswordVerifier.Create(
                    Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32)))),
                ("@Active", true), ("@Directory", false), ("@Implicit", false), ("@Api", false), ("@Created", created));
            tx.Execute("INSERT INTO [Settings] ([Scope],[ScopeElementID],[Name],[Value]) VALUES (@Scope,@Project,@Name,@Value)",
                ("@Scope", ProvisioningScope), ("@Project", project.ID),
                ("@Name", receiptKey), ("@Value", receipt));
            // Re-reads through ReadAccount to confirm the new row is unique, active and
            // unprotected. If it is not, the exception is thrown before Commit runs.
            ProjectScimAccount created_ = ReadAccount(project, tx, binding.UserId);
            if (created_ is not { Protected: false, Active: true })
                throw new InvalidOperationException("Provisioned SCIM account could not be confirmed.");
            tx.InvalidateAfterCompletion(project.DataQuerier);
            tx.Commit();
            // true marks a newly created account.
            return new(created_, true);
        }

        // Accounts without a provisioning receipt are allowed; a provisioned account
        // only for the identity whose fingerprint starts its receipt.
        public static bool AllowsCompanyIdentity(Project project, Guid userId,
            string authority, string clientId, string subject)
        {
            // Reads through the project's querier outside any transaction. TOP 2 is enough to tell
            // none, one or several receipts apart.
            IAdoNetQuerier querier = project.DataQuerier;
            DataTable markers = querier.ExecuteTable(
                "SELECT TOP 2 [Value] FROM [Settings] WHERE [Scope]=@Scope AND [ScopeElementID]=@Project AND [Name]=@Name",
                querier.CreateParameterCollection(
                    querier.CreateParameter("@Scope", ProvisioningScope), querier.CreateParameter("@Project", project.ID),
                    querier.CreateParameter("@Name", ProvisioningKey(userId))));
            // A null table is treated as a failed read and denies the identity.
            if (markers is null) return false;
            if (markers.Rows.Count == 0) return true;
            // Needs exactly one receipt and a subject of 1 to 256 characters. The receipt must be
            // 129 characters with a colon at index 64, and its first 64 characters must equal the
            // recomputed fingerprint. A receipt made for another client ID therefore denies.
            return markers.Rows.Count == 1
                && subject is { Length: > 0 and <= 256 }
                && markers.Rows[0][0] is string receipt && receipt.Length == 129 && receipt[64] == ':'
                && string.Equals(receipt[..64],
                    SubjectFingerprint(authority, clientId, subject), StringComparison.Ordinal);
        }

        /// <summary>
        /// Parses account UUIDs from receipt names in this project and throws if the table cannot
        /// be read.
        /// </summary>
        public static IReadOnlySet<Guid> ProvisionedUsers(Project project)
        {
            IAdoNetQuerier querier = project.DataQuerier;
            DataTable receipts = querier.ExecuteTable(
                "SELECT [Name] FROM [Settings] WHERE [Scope]=@Scope AND [ScopeElementID]=@Project",
                querier.CreateParameterCollection(querier.CreateParameter("@Scope", ProvisioningScope), querier.CreateParameter("@Project", project.ID)));
            if (receipts is null) throw new InvalidOperationException("Unable to read SCIM provisioning receipts.");
            // ProvisioningKey(Guid.Empty) ends in 32 zeros, so subtracting 32 leaves 20, the
            // length of "ScimProvisioning.v1.".
            int prefix = ProvisioningKey(Guid.Empty).Length - 32;
            HashSet<Guid> result = new();
            // Names without the prefix, or whose remainder is not exactly a 32-digit N-format
            // GUID, are skipped.
            foreach (DataRow row in receipts.Rows)
                if (row[0] is string key && key.StartsWith("ScimProvisioning.v1.", StringComparison.Ordinal)
                    && Guid.TryParseExact(key.AsSpan(prefix), "N", out Guid id)) result.Add(id);
            return result;
        }

        // True if a provisioning receipt for the account exists in this project.
        public static bool IsCompanyProvisioned(Project project, Guid userId)
        {
            // The empty GUID never counts as provisioned.
            if (userId == Guid.Empty) return false;
            IAdoNetQuerier querier = project.DataQuerier;
            return Convert.ToInt32(querier.ExecuteValue(
                "SELECT COUNT(*) FROM [Settings] WHERE [Scope]=@Scope AND [ScopeElementID]=@Project AND [Name]=@Name",
                querier.CreateParameterCollection(
                    querier.CreateParameter("@Scope", ProvisioningScope),
                    querier.CreateParameter("@Project", project.ID),
                    querier.CreateParameter("@Name", ProvisioningKey(userId)))))
                > 0;
        }

        /// <summary>
        /// Resolves the integer ID to its UniqueID, then counts receipts by name and scope only.
        /// With no project filter, a receipt under any ScopeElementID counts.
        /// </summary>
        public static bool IsCompanyProvisioned(IDbConnection connection, int userId)
        {
            if (userId <= 0) return false;
            // Uses the same open-if-closed handling as IsOffboarded.
            bool open = connection.State == ConnectionState.Closed;
            if (open) connection.Open();
            try
            {
                using IDbCommand lookup = connection.CreateCommand();
                lookup.CommandText = "SELECT [UniqueID] FROM [Users] WHERE [ID]=@Id";
                AddParameter(lookup, "@Id", userId);
                // A missing user or an unparseable UniqueID returns false.
                if (!Guid.TryParse(Convert.ToString(lookup.ExecuteScalar(), CultureInfo.InvariantCulture), out Guid uniqueId))
                    return false;
                using IDbCommand command = connection.CreateCommand();
                command.CommandText = "SELECT COUNT(*) FROM [Settings] WHERE [Scope]=@Scope AND [Name]=@Name";
                AddParameter(command, "@Scope", ProvisioningScope);
                AddParameter(command, "@Name", ProvisioningKey(uniqueId));
                return Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture) > 0;
            }
            finally { if (open) connection.Close(); }
        }

        /// <summary>
        /// Scans every user row. A collision is a matching UUID, a SamName equal to the login
        /// ignoring case, or, with MatchEmail, an EMail equal to the login.
        /// </summary>
        static bool HasUserCollision(ReleaseReviewTransaction tx, ProjectScimProvisioningBinding binding)
        {
            using DbCommand command = tx.Command("SELECT [UniqueID],[SamName],[EMail] FROM [Users]");
            using DbDataReader reader = command.ExecuteReader();
            while (reader.Read())
                if ((!reader.IsDBNull(0) && reader.GetGuid(0) == binding.UserId)
                    || string.Equals(Convert.ToString(reader.GetValue(1)), binding.UserName, StringComparison.OrdinalIgnoreCase)
                    || (binding.MatchEmail && string.Equals(Convert.ToString(reader.GetValue(2)), binding.UserName, StringComparison.OrdinalIgnoreCase)))
                    return true;
            return false;
        }

        /// <summary>
        /// The anonymous object is serialized to JSON, so its property names and order are part of
        /// the hashed input. Renaming or reordering them changes every fingerprint, and stored
        /// receipts stop matching.
        /// </summary>
        static string SubjectFingerprint(string authority, string clientId, string subject)
            => Fingerprint(new { authority, clientId, subject });
        /// <summary>
        /// Returns the SHA-256 digest as 64 uppercase hex characters.
        /// </summary>
        static string Fingerprint(object value) => Convert.ToHexString(SHA256.HashData(JsonSerializer.SerializeToUtf8Bytes(value)));
    }
}
