/*
 * Creates, comments on and refreshes external bug-tracker issues for local items that can own
 * defect links, and ties each new issue to a local link record. Most public entry points run a
 * Prepare step first, outside any lock, to fail fast and find the owner. They then run it again
 * inside DefectLinkService.WithOwnerLock, so every check holds against current data before the
 * tracker is called. CreateApi rebuilds the provider context on each call and throws if the
 * tracker project differs from the one the context was built for. Result issues from test runs
 * take a separate path: PrepareResultIssue stores an attempt record in a process-wide MemoryCache
 * under a new request id, and CreateFromResult reads that record back, so a repeated submission
 * links an issue that already exists instead of sending it again. The Fingerprint methods hash a
 * plan's owner state, inputs and attachments into one hex string.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using BugTrackerApi.Implementations.Jira.AnotherJiraRestClient;
using BugTrackerApi.Implementations.Jira.AnotherJiraRestClient.JiraModel;
using Microsoft.Extensions.Caching.Memory;
using RuntimeWebMain.AI.ProjectKnowledge.Content;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Controllers;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.BugTracker;
using SybeNix.WebMvcApplication.Code.NotificationChannels;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker {
    using Attachment = SybeNix.Runtime.Code.BusinessLogic.Attachments.Attachment;
    using User = SybeNix.Runtime.Code.BusinessLogic.UserManagement.User;
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    public sealed partial class DefectWorkflowService {
        /// <summary>
        /// The DefectLinkService instance used by the instance methods to resolve owners, list
        /// links and build link or unlink plans; the static helpers call DefectLinkService's static
        /// members instead.
        /// </summary>
        private readonly DefectLinkService links = new();

        /// <summary>
        /// Caps both the number of configured fields and the number of submitted field values in
        /// PrepareCreate.
        /// </summary>
        public const int MaximumFieldCount = 50;
        /// <summary>
        /// Upper bound on a single field value after defaulting, checked before trimming or
        /// normalisation.
        /// </summary>
        public const int MaximumFieldValueLength = 50_000;
        public const int MaximumCommentLength = 50_000;
        public const int MaximumAttachmentCount = 20;
        /// <summary>
        /// 25 MiB, that is 26,214,400 bytes, for any one selected attachment.
        /// </summary>
        public const long MaximumSingleAttachmentBytes = 25L * 1024 * 1024;
        /// <summary>
        /// 50 MiB for the sum of one request's attachments, so only two files of the single-file
        /// maximum fit together.
        /// </summary>
        public const long MaximumTotalAttachmentBytes = 50L * 1024 * 1024;

        /// <summary>
        /// Lists the owner's direct attachments for display. The shown name is UserReadableName, or
        /// FileName when that is blank, and names sort case-insensitively in the current culture.
        /// ID breaks ties, so two files both named "log.txt" always appear in the same order.
        /// </summary>
        private static IReadOnlyList<DefectAttachmentOption> CreateAttachmentOptions(Project project, DefectLinkOwner owner) =>
            DirectAttachments(project, owner)
                .Select(attachment => new DefectAttachmentOption(
                    attachment.ID,
                    string.IsNullOrWhiteSpace(attachment.UserReadableName)
                        ? attachment.FileName ?? string.Empty
                        : attachment.UserReadableName,
                    attachment.FileExtension ?? string.Empty,
                    attachment.FileSize))
                .OrderBy(item => item.Name, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(item => item.Id)
                .ToArray();

        /// <summary>
        /// Returns the allow-list that ResolveAttachments checks IDs against. It is empty unless
        /// the owner implements IAttachmentAware. An attachment is kept only if it has a positive
        /// ID, is not dynamically linked, carries the owner's object ID and exact type string, has
        /// an existing file, and ProjectContentPathPolicy accepts that file under the project's
        /// attachment base folder.
        /// </summary>
        private static IReadOnlyList<Attachment> DirectAttachments(Project project, DefectLinkOwner owner) =>
            owner.BugTrackerAware is not IAttachmentAware aware
                ? []
                : [.. aware.Attachments
                    .Where(attachment => attachment is not null
                        && attachment.ID > 0
                        && !attachment.IsDynamicallyLinked
                        && attachment.ObjectID == owner.Object.ID
                        && string.Equals(attachment.ObjectType, owner.BugTrackerAware.Type, StringComparison.Ordinal)
                        && attachment.FilePath is FileInfo file
                        && file.Exists
                        && ProjectContentPathPolicy.IsSafeManagedFile(project.AttachmentsBaseFolderPath.FullName, file.FullName))
                    .OrderBy(attachment => attachment.ID)];

        /// <summary>
        /// Turns requested attachment IDs into Attachment objects with an all-or-nothing rule: any
        /// bad ID yields InvalidAttachments and an empty list, never a partial selection.
        /// </summary>
        private static (DefectWorkflowCode Code, IReadOnlyList<Attachment> Attachments) ResolveAttachments(
            Project project,
            DefectLinkOwner owner,
            IEnumerable<int>? attachmentIds) {
            // A null list counts as no attachments and leads to Succeeded with an empty selection.
            var ids = (attachmentIds ?? []).ToArray();
            // Rejects more than 20 IDs, any ID of zero or below, and duplicates; for [5, 5]
            // Distinct gives 1 item against a length of 2, so the request fails.
            if (ids.Length > MaximumAttachmentCount
                || ids.Any(id => id <= 0)
                || ids.Distinct().Count() != ids.Length) {
                return (DefectWorkflowCode.InvalidAttachments, Array.Empty<Attachment>());
            }

            // Built once per call so each requested ID is checked against the current allow-list
            // in constant time.
            var allowed = DirectAttachments(project, owner).ToDictionary(item => item.ID);
            var selected = new List<Attachment>(ids.Length);
            long total = 0;
            // The selection keeps the caller's order, not the allow-list's ID order.
            foreach (var id in ids) {
                // An ID outside the allow-list, an empty file, or a file above 25 MiB fails the
                // whole request.
                if (!allowed.TryGetValue(id, out var attachment)
                    || attachment.FileSize <= 0
                    || attachment.FileSize > MaximumSingleAttachmentBytes) {
                    return (DefectWorkflowCode.InvalidAttachments, Array.Empty<Attachment>());
                }
                // Running total: files of 20 MiB and 20 MiB make 40 MiB and pass, while a third 20
                // MiB file brings it to 60 MiB and fails everything.
                total += attachment.FileSize;
                if (total > MaximumTotalAttachmentBytes) {
                    return (DefectWorkflowCode.InvalidAttachments, Array.Empty<Attachment>());
                }
                selected.Add(attachment);
            }

            return (DefectWorkflowCode.Succeeded, selected);
        }

        /// <summary>
        /// Refreshes every link of one parent by calling RefreshStatus per link, and each call
        /// takes its own owner lock. An unresolved parent gives all-zero counts. Otherwise the
        /// total is the link count, and changed plus unchanged plus errors adds up to it.
        /// </summary>
        public DefectStatusBatchResult RefreshAllStatuses(Project project, User user, string parentKind, int parentId) {
            var context = links.CreateContext(project, user, parentKind, parentId);
            if (context is null) {
                return new DefectStatusBatchResult(0, 0, 0, []);
            }

            int changed = 0;
            int unchanged = 0;
            var errors = new List<DefectStatusBatchError>();
            foreach (var link in context.Links) {
                try {
                    // RefreshStatus is called without an expected state, so a differing tracker
                    // state is always stored rather than reported as ExternalIssueChanged.
                    var result = this.RefreshStatus(project, user, parentKind, parentId, link.Id);
                    if (!result.IsSuccess) {
                        errors.Add(new DefectStatusBatchError(link.Id, link.DisplayId, result.Code));
                    } else if (result.Changed) {
                        changed++;
                    } else {
                        unchanged++;
                    }
                } catch (Exception exception) {
                    // A thrown exception for one link is logged and recorded as
                    // ExternalIssueInvalid, so the remaining links are still processed.
                    LogCentral.Current.Error(exception, $"Could not refresh external status for local defect link {link.Id}.");
                    errors.Add(new DefectStatusBatchError(link.Id, link.DisplayId, DefectWorkflowCode.ExternalIssueInvalid));
                }
            }

            return new DefectStatusBatchResult(context.Links.Count, changed, unchanged, errors);
        }

        /// <summary>
        /// Returns null when the link service cannot resolve the parent for this user; otherwise
        /// builds the full workflow context.
        /// </summary>
        public DefectWorkflowContext? CreateContext(Project project, User user, string parentKind, int parentId) {
            var owner = links.ResolveOwner(project, user, parentKind, parentId);
            return owner is null ? null : this.CreateContext(project, user, owner);
        }

        /// <summary>
        /// Builds the state a caller needs to offer defect actions. Every tracker-dependent flag
        /// and the field list fall back to false or empty when the provider context fails. The
        /// attachment options are listed whatever the provider state is. Refreshing needs at least
        /// one existing link and the kind-specific permission from CanRefreshStatus.
        /// </summary>
        private DefectWorkflowContext CreateContext(Project project, User user, DefectLinkOwner owner) {
            var module = DefectLinkService.CreateModule(project, user);
            var providerResult = DefectLinkService.TryCreateProviderContext(
                owner,
                module,
                out var providerContext,
                out _);
            // An owner not yet stored (ID 0 or below) cannot have links, so the lookup is skipped.
            var existingLinks = owner.Object.ID > 0
                ? DefectLinkService.GetLinks(module, owner)
                : [];
            // Only the result code is used here; the provider context itself is rebuilt later by
            // CreateApi when work is actually done.
            var provider = providerResult == DefectLinkCode.Succeeded;
            return new DefectWorkflowContext(
                owner.Kind,
                owner.Object.ID,
                owner.Title,
                owner.Path,
                provider && CanCreate(module, owner),
                provider && existingLinks.Count > 0,
                provider && existingLinks.Count > 0 && CanRefreshStatus(project, user, module, owner),
                provider ? CreateFieldDefinitions(module, owner) : [],
                provider && AttachmentsConfigured(module, owner),
                provider && AttachmentsRequired(module, owner),
                CreateAttachmentOptions(project, owner),
                owner.Object.ID > 0
                    ? links.CreateContext(project, user, owner.Kind, owner.Object.ID)?.Links ?? []
                    : []);
        }

        /// <summary>
        /// Finds parents on which the operation can be carried out. It asks the link service for up
        /// to 200 candidates, using link candidates for Create and unlink candidates for other
        /// operations. It keeps those whose owner resolves and whose provider context succeeds,
        /// then applies CanCreate for Create and CanRefreshStatus for RefreshStatus. The count is
        /// clamped to 1 through 200, so 0 gives 1, 500 gives 200, and the default gives 51.
        /// </summary>
        public IReadOnlyList<DefectLinkTarget> FindTargets(
            Project project,
            User user,
            DefectWorkflowOperation operation,
            string? query,
            int maximumCount = 51) {
            // One module is created and reused for every candidate's provider and permission
            // checks.
            var module = DefectLinkService.CreateModule(project, user);
            var candidates = links.FindTargets(
                project,
                user,
                operation == DefectWorkflowOperation.Create ? DefectLinkOperation.Link : DefectLinkOperation.Unlink,
                query,
                200);
            // Each candidate's owner is resolved again here, which means one owner lookup per
            // candidate.
            return candidates
                .Select(target => new
                {
                    Target = target,
                    Owner = links.ResolveOwner(project, user, target.Kind, target.Id),
                })
                .Where(item => item.Owner is not null && DefectLinkService.TryCreateProviderContext(item.Owner, module, out _, out _) == DefectLinkCode.Succeeded)
                .Where(item => operation != DefectWorkflowOperation.Create || CanCreate(module, item.Owner!))
                .Where(item => operation != DefectWorkflowOperation.RefreshStatus
                    || CanRefreshStatus(project, user, module, item.Owner!))
                .Take(Math.Clamp(maximumCount, 1, 200))
                .Select(item => item.Target)
                .ToArray();
        }

        /// <summary>
        /// Only test-case owners are limited. A test case may take another defect when multiple
        /// bugs per test case are allowed or when it has no link yet, and every other owner kind is
        /// always allowed.
        /// </summary>
        private static bool CanCreate(BugTrackerModule module, DefectLinkOwner owner) =>
            owner.Kind != DefectLinkOwnerKinds.TestCase
            || module.AllowMultipleBugsPerTestCase
            || DefectLinkService.GetLinks(module, owner).Count == 0;

        /// <summary>
        /// Kind-specific permission to update from the tracker: test cases ask their user-actions
        /// controller, planned test cases and test results use the test-run rule, requirement
        /// chapters are always allowed, and unknown kinds are refused.
        /// </summary>
        private static bool CanRefreshStatus(Project project, User user, BugTrackerModule module, DefectLinkOwner owner) {
            return owner.Kind switch {
                DefectLinkOwnerKinds.TestCase
                    => owner.Object is TestCase testCase
                       && new TestCaseUserActionsController(project, user).CanUpdateTestCasesFromBugTracker(testCase),
                DefectLinkOwnerKinds.PlannedTestCase
                or DefectLinkOwnerKinds.TestResult
                    => TestRunsController.CanRefreshBugTrackerStatus(user, module),
                DefectLinkOwnerKinds.RequirementChapter => true,
                _ => false,
            };
        }

        /// <summary>
        /// Translates link-service codes one to one; any code not listed, including future ones,
        /// becomes ExternalIssueInvalid.
        /// </summary>
        private static DefectWorkflowCode Map(DefectLinkCode code) => code switch {
            DefectLinkCode.Succeeded => DefectWorkflowCode.Succeeded,
            DefectLinkCode.OwnerNotFound => DefectWorkflowCode.OwnerNotFound,
            DefectLinkCode.LinkNotFound => DefectWorkflowCode.LinkNotFound,
            DefectLinkCode.Denied => DefectWorkflowCode.Denied,
            DefectLinkCode.ProviderDisabled => DefectWorkflowCode.ProviderDisabled,
            DefectLinkCode.ProviderNotConfigured => DefectWorkflowCode.ProviderNotConfigured,
            DefectLinkCode.ProviderProjectNotConfigured => DefectWorkflowCode.ProviderProjectNotConfigured,
            DefectLinkCode.MultipleLinksDenied => DefectWorkflowCode.MultipleLinksDenied,
            _ => DefectWorkflowCode.ExternalIssueInvalid,
        };

        /// <summary>
        /// Exposes only the definitions, dropping the source field info that PrepareCreate needs
        /// for routing.
        /// </summary>
        private static IReadOnlyList<DefectFieldDefinition> CreateFieldDefinitions(BugTrackerModule module, DefectLinkOwner owner) =>
            CreateConfiguredFields(module, owner).Select(static item => item.Definition).ToArray();

        /// <summary>
        /// Builds the field list for creating an issue. The module supplies default summary and
        /// description text for the owner. Visible configured fields are taken, but attachment
        /// fields are excluded because attachments are handled through the attachment flags. With
        /// no configured field left, two synthetic fields stand in: a required title and an
        /// optional description, both without a source.
        /// </summary>
        private static IReadOnlyList<DefectConfiguredField> CreateConfiguredFields(BugTrackerModule module, DefectLinkOwner owner) {
            module.ExtractInformation(
                owner.BugTrackerAware,
                out var defaultSummary,
                out var defaultDescription,
                out _);
            var fields = owner.BugTrackerAware.CreatePropertyGridProvider(module)
                .LookupBugEnteringFieldInfos()
                .Where(static field => field.IsVisible)
                .ToArray();
            var configured = fields
                .Where(static field => field.FieldType != FieldType.Attachment)
                .ToArray();
            if (configured.Length == 0) {
                return
                [
                    SyntheticField("BugTitle", DefectWorkflowLocalization.Title, DefectFieldTypes.Title, defaultSummary, required: true),
                    SyntheticField("BugDescription", DefectWorkflowLocalization.Description, DefectFieldTypes.Description, defaultDescription, required: false),
                ];
            }

            return configured
                .Select(field => ConfiguredField(field, owner, defaultSummary, defaultDescription))
                .ToArray();
        }

        /// <summary>
        /// True when the project's tracker accepts configured attachments and a visible attachment
        /// field is marked as requiring input.
        /// </summary>
        private static bool AttachmentsRequired(BugTrackerModule module, DefectLinkOwner owner) =>
            SupportsConfiguredAttachments(module)
            && owner.BugTrackerAware.CreatePropertyGridProvider(module)
                .LookupBugEnteringFieldInfos()
                .Any(static field => field is not null
                    && field.IsVisible
                    && field.InputRequired
                    && field.FieldType is FieldType.Attachment);

        /// <summary>
        /// Same test as AttachmentsRequired without the input-required condition.
        /// </summary>
        private static bool AttachmentsConfigured(BugTrackerModule module, DefectLinkOwner owner) =>
            SupportsConfiguredAttachments(module)
            && owner.BugTrackerAware.CreatePropertyGridProvider(module)
                .LookupBugEnteringFieldInfos()
                .Any(static field => field is not null
                    && field.IsVisible
                    && field.FieldType is FieldType.Attachment);

        /// <summary>
        /// False only when the project's provider is a ProjectPropertyGridProvider whose tracker
        /// type is Azure DevOps; any other provider object passes.
        /// </summary>
        private static bool SupportsConfiguredAttachments(BugTrackerModule module) =>
            module.GetPropertyGridProvider(module.Project)
                is not ProjectPropertyGridProvider { BugtrackerType: BugTrackerType.AzureDevOps };

        /// <summary>
        /// Maps one configured field to a definition. The key comes from MakeNameForCode, the label
        /// is the trimmed field name or the key when the name is null, and the default has the
        /// owner's attribute placeholders replaced.
        /// </summary>
        private static DefectConfiguredField ConfiguredField(
            ConfigureBugEnteringFieldInfo field,
            DefectLinkOwner owner,
            string defaultSummary,
            string defaultDescription) {
            var key = BugTrackerItemViewModelHelper.MakeNameForCode(field.Name, false);
            var defaultValue = AdvancedSettingsHelper.ReplaceAttributePlaceholders(
                    field.DefaultValue ?? string.Empty,
                    owner.BugTrackerAware)
                ?? string.Empty;
            // A blank configured default for a summary or description field falls back to the text
            // the module extracted for the owner; other types keep the blank default.
            if (string.IsNullOrWhiteSpace(defaultValue)) {
                defaultValue = field.FieldType switch {
                    FieldType.Summary => defaultSummary,
                    FieldType.Description => defaultDescription,
                    _ => defaultValue,
                };
            }
            // Choices whose parsed key is blank are dropped; for example "Label<>" parses to an
            // empty key and is removed.
            var choices = (field.ListValues ?? [])
                .Select(CreateChoice)
                .Where(static choice => !string.IsNullOrWhiteSpace(choice.Key))
                .ToArray();
            return new DefectConfiguredField(
                new DefectFieldDefinition(
                    key,
                    field.Name?.Trim() ?? key,
                    FieldTypeName(field.FieldType),
                    field.InputRequired,
                    field.IsReadOnly,
                    defaultValue,
                    choices),
                field);
        }

        /// <summary>
        /// Synthetic fields have a null source, so PrepareCreate routes them by their type string
        /// instead of a configured FieldType.
        /// </summary>
        private static DefectConfiguredField SyntheticField(string key, string label, string type, string defaultValue, bool required) =>
            new(
                new DefectFieldDefinition(key, label, type, required, ReadOnly: false, defaultValue ?? string.Empty, []),
                null);

        /// <summary>
        /// Parses "Label&lt;key&gt;" into key and label: "High&lt;2&gt;" gives key "2" and label
        /// "High". Without any '&lt;' or a trailing '&gt;', the raw text is both key and label. The
        /// first '&lt;' splits, so "a&lt;b&lt;c&gt;" gives key "b&lt;c" and label "a". Null becomes
        /// an empty string.
        /// </summary>
        private static DefectFieldChoice CreateChoice(string raw) {
            raw ??= string.Empty;
            var markerIndex = raw.IndexOf('<');
            return markerIndex < 0 || !raw.EndsWith('>')
                ? new DefectFieldChoice(raw, raw)
                : new DefectFieldChoice(raw[(markerIndex + 1)..^1], raw[..markerIndex]);
        }

        /// <summary>
        /// Number maps to the literal "integer", which TryNormalizeFieldValue matches by the same
        /// literal; unmapped types are treated as free text.
        /// </summary>
        private static string FieldTypeName(FieldType type) =>
            type switch {
                FieldType.Summary => DefectFieldTypes.Title,
                FieldType.Description => DefectFieldTypes.Description,
                FieldType.Text => DefectFieldTypes.Text,
                FieldType.List => DefectFieldTypes.Select,
                FieldType.List_MultiSelect => DefectFieldTypes.MultiSelect,
                FieldType.Number => "integer",
                FieldType.DateTime => DefectFieldTypes.DateTime,
                FieldType.Attachment => DefectFieldTypes.Attachments,
                _ => DefectFieldTypes.Text,
            };

        /// <summary>
        /// Returns an empty string when the plan has no owner. Otherwise it hashes the link
        /// service's owner fingerprint, every field as "key:hash(value)" joined with U+001E in plan
        /// order, and the attachment fingerprint. The same plan inputs always give the same
        /// 64-character hex string.
        /// </summary>
        public string FingerprintCreate(Project project, User user, DefectCreatePlan plan) =>
            plan.Owner is null
                ? string.Empty
                : Hash(
                    links.Fingerprint(project, user, plan.Owner.Kind, plan.Owner.Object.ID),
                    string.Join(
                        '\u001E',
                        plan.Fields.Select(field => field.Key + ":" + Hash(field.Value))),
                    AttachmentFingerprint(plan.Attachments));

        /// <summary>
        /// Adds the link ID and the hashed comment text to the owner fingerprint, so a different
        /// link or changed text yields a different value.
        /// </summary>
        public string FingerprintComment(Project project, User user, DefectCommentPlan plan) =>
            plan.Owner is null || plan.Link is null
                ? string.Empty
                : Hash(
                    links.Fingerprint(project, user, plan.Owner.Kind, plan.Owner.Object.ID),
                    plan.Link.ID.ToString(CultureInfo.InvariantCulture),
                    Hash(plan.Comment),
                    AttachmentFingerprint(plan.Attachments));

        /// <summary>
        /// Includes both the locally stored state and the tracker state, so a change on either side
        /// changes the hash.
        /// </summary>
        public string FingerprintStatus(Project project, User user, DefectStatusPlan plan) =>
            plan.Owner is null || plan.Link is null
                ? string.Empty
                : Hash(
                    links.Fingerprint(project, user, plan.Owner.Kind, plan.Owner.Object.ID),
                    plan.Link.ID.ToString(CultureInfo.InvariantCulture),
                    plan.BeforeState,
                    plan.ExternalState ?? string.Empty);

        /// <summary>
        /// Each attachment contributes "ID:size:UTC change time in round-trip format". The parts
        /// are sorted ordinally, so the selection order does not matter, while replacing or editing
        /// a file changes the result.
        /// </summary>
        private static string AttachmentFingerprint(IEnumerable<Attachment> items) =>
            string.Join('\u001E', items
                .Select(item => $"{item.ID}:{item.FileSize}:{item.FileChangeDate.ToUniversalTime():O}")
                .OrderBy(static value => value, StringComparer.Ordinal));

        /// <summary>
        /// Joins values with the U+001F separator so ("ab", "c") and ("a", "bc") hash differently,
        /// then returns the uppercase hex of the SHA-256 digest of the UTF-8 bytes.
        /// </summary>
        private static string Hash(params string[] values) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join('\u001F', values))));

        /// <summary>
        /// Creates an external issue and its local link. The first PrepareCreate fails fast and
        /// supplies the owner to lock. The second, inside the lock, sees links or settings that
        /// changed meanwhile, such as a link that now makes CanCreate false.
        /// </summary>
        public DefectCreateResult Create(
            Project project,
            User user,
            string parentKind,
            int parentId,
            IEnumerable<DefectFieldValue> fieldValues,
            IEnumerable<int>? attachmentIds) {
            var initialPlan = this.PrepareCreate(project, user, parentKind, parentId, fieldValues, attachmentIds);
            if (!initialPlan.IsSuccess) {
                return FailedCreateResult(initialPlan.Code, initialPlan.Owner);
            }
            // WithOwnerLock returns whatever the delegate returns, so failures found under the
            // lock become ordinary results.
            return DefectLinkService.WithOwnerLock(project, user, initialPlan.Owner!, () => {
                var plan = this.PrepareCreate(project, user, parentKind, parentId, fieldValues, attachmentIds);
                return plan.IsSuccess ? CreateCore(project, user, plan) : FailedCreateResult(plan.Code, plan.Owner);
            });
        }

        /// <summary>
        /// Adds a note, optionally with attachments, to the tracker issue behind an existing link,
        /// using the same prepare-then-lock-then-prepare pattern as Create.
        /// </summary>
        public DefectCommentResult AddComment(
            Project project,
            User user,
            string parentKind,
            int parentId,
            int linkId,
            string comment,
            IEnumerable<int>? attachmentIds) {
            var plan = this.PrepareComment(project, user, parentKind, parentId, linkId, comment, attachmentIds);
            if (!plan.IsSuccess) {
                return new DefectCommentResult(plan.Code, plan.Owner, plan.Link, false);
            }
            return DefectLinkService.WithOwnerLock(project, user, plan.Owner!, () => {
                var current = this.PrepareComment(project, user, parentKind, parentId, linkId, comment, attachmentIds);
                if (!current.IsSuccess) {
                    return new DefectCommentResult(current.Code, current.Owner, current.Link, false);
                }
                var module = DefectLinkService.CreateModule(project, user);
                // Advanced settings are read with case-insensitive keys and null values turned
                // into empty strings; CreateApi then replaces placeholders on its own copy.
                var advanced = current.Owner!.BugTrackerAware.CreatePropertyGridProvider(module)
                    .LookupBugTrackerAdvancedSettings()
                    .ToDictionary(
                        static item => item.Key,
                        static item => item.Value ?? string.Empty,
                        StringComparer.OrdinalIgnoreCase);
                var providerResult = CreateApi(project, user, current.Owner!, advanced, out var api, out var effectiveAdvanced);
                // The tracker project for the note comes from GetLinkedTrackerProjectId, which is
                // given the tracker type, both stored IDs of the link and the current provider
                // project ID.
                api.AddNote(new NoteAddInformation {
                    ProjectID = BugTrackerModuleBase.GetLinkedTrackerProjectId(
                        providerResult.ProjectProvider.BugtrackerType,
                        current.Link!.AlternativeIssueID,
                        current.Link.IssueID,
                        providerResult.ProjectId),
                    BugID = current.Link.IssueID,
                    Note = current.Comment,
                    AdvancedSettings = effectiveAdvanced,
                    Attachments = ToExternalAttachments(current.Attachments),
                });
                return new DefectCommentResult(DefectWorkflowCode.Succeeded, current.Owner, current.Link, true);
            });
        }

        /// <summary>
        /// Reads the tracker state under the owner lock and stores it on the link when it differs.
        /// When expectedExternalState is given, it works as an optimistic check: if the tracker now
        /// reports something else, ExternalIssueChanged is returned and nothing is stored.
        /// </summary>
        public DefectStatusResult RefreshStatus(
            Project project,
            User user,
            string parentKind,
            int parentId,
            int linkId,
            string? expectedExternalState = null) {
            var plan = this.PrepareStatusRefresh(project, user, parentKind, parentId, linkId);
            if (!plan.IsSuccess) {
                // On failure the stored state is returned as both the before and the after value,
                // with changed false.
                return new DefectStatusResult(plan.Code, plan.Owner, plan.Link, plan.BeforeState, plan.BeforeState, false);
            }
            return DefectLinkService.WithOwnerLock(project, user, plan.Owner!, () => {
                var current = this.PrepareStatusRefresh(project, user, parentKind, parentId, linkId);
                if (!current.IsSuccess) {
                    return new DefectStatusResult(current.Code, current.Owner, current.Link, current.BeforeState, current.BeforeState, false);
                }
                if (expectedExternalState is not null
                    && !string.Equals(current.ExternalState, expectedExternalState, StringComparison.Ordinal)) {
                    return new DefectStatusResult(
                        DefectWorkflowCode.ExternalIssueChanged,
                        current.Owner,
                        current.Link,
                        current.BeforeState,
                        current.BeforeState,
                        false);
                }
                // A missing tracker state is stored as an empty string.
                var externalState = current.ExternalState ?? string.Empty;
                // Ordinal comparison, so "Open" against "open" counts as a change and is stored.
                var changed = !string.Equals(current.BeforeState, externalState, StringComparison.Ordinal);
                if (changed) {
                    current.Link!.State = externalState;
                    current.Link.Store();
                }
                return new DefectStatusResult(
                    DefectWorkflowCode.Succeeded,
                    current.Owner,
                    current.Link,
                    current.BeforeState,
                    externalState,
                    changed);
            });
        }

        /// <summary>
        /// Runs inside the owner lock after the second plan succeeded. CreateApi throws if the
        /// provider changed, and after AddIssue returns, all local bookkeeping is left to
        /// CompleteCreatedIssue.
        /// </summary>
        private static DefectCreateResult CreateCore(Project project, User user, DefectCreatePlan plan) {
            var owner = plan.Owner!;
            var providerResult = CreateApi(
                project,
                user,
                owner,
                plan.Payload!.AdvancedSettings,
                out var api,
                out var advanced);
            var added = api.AddIssue(BuildIssue(
                plan,
                providerResult.ProjectId,
                advanced,
                ToExternalAttachments(plan.Attachments)));
            return CompleteCreatedIssue(project, owner, providerResult, api, advanced, added);
        }

        /// <summary>
        /// Summary and description come from the plan's payload, and configured custom fields
        /// travel in the advanced settings under their symbolic names.
        /// </summary>
        private static IssueAddInformation BuildIssue(
            DefectCreatePlan plan,
            int providerProjectId,
            Dictionary<string, string> advanced,
            DorbevanAttachment[]? attachments) =>
            new() {
                ProjectID = providerProjectId,
                Issue = new DorbevanIssue {
                    Summary = plan.Payload!.Summary,
                    Description = plan.Payload.Description,
                    AdvancedSettings = advanced,
                    Attachments = attachments,
                },
            };

        /// <summary>
        /// Finishes a newly created tracker issue in a fixed order. The numeric ID is checked and
        /// the initial state is read, where a failure is only flagged. The local link is then
        /// stored and chained, where a failure is fatal and compensated. Next comes the backlink
        /// note, where a failure is only flagged, and finally a notification when the owner is a
        /// test result.
        /// </summary>
        private static DefectCreateResult CompleteCreatedIssue(
            Project project,
            DefectLinkOwner owner,
            DefectLinkProviderContext provider,
            BugTrackerApi.Common.BugTrackerApi api,
            Dictionary<string, string> advanced,
            IssueAddResult added) {
            // The local link stores IssueID as a positive number, so a tracker answer without one
            // cannot be linked.
            if (added.IssueID <= 0) {
                throw new InvalidOperationException("The provider returned no numeric issue ID.");
            }

            // The display ID prefers the tracker's alternative ID trimmed, such as "ABC-12", and
            // falls back to the number, such as "4711".
            var displayId = string.IsNullOrWhiteSpace(added.AlternativeIssueID)
                ? added.IssueID.ToString(CultureInfo.InvariantCulture)
                : added.AlternativeIssueID.Trim();
            var state = string.Empty;
            var statusReadFailed = false;
            // A failed state read leaves the link with an empty state and sets statusReadFailed in
            // the result instead of aborting the link.
            try {
                state = api.GetIssue(new IssueInformation {
                        ProjectID = provider.ProjectId.ToString(CultureInfo.InvariantCulture),
                        IssueID = displayId,
                        IncludeAttachments = false,
                        AdvancedSettings = advanced,
                    })
                    .Issue?.State?.Trim() ?? string.Empty;
            } catch (Exception exception) {
                statusReadFailed = true;
                LogCentral.Current.Warn(exception, $"External defect {added.IssueID} was created, but its initial status could not be read.");
            }

            // Declared outside the try so that CompensateIncompleteLocalLink can remove a link
            // that was stored before chaining failed.
            BugTrackerItem? link = null;
            try {
                link = provider.Module.BugTrackerItemManager.CreateNewBugTrackerItem();
                link.IssueID = added.IssueID;
                link.AlternativeIssueID = added.AlternativeIssueID ?? string.Empty;
                link.OwnerObject = owner.BugTrackerAware;
                link.State = state;
                link.Store();
                new ChainingManager(project).LinkChainElementToOtherChainElement(link, owner.BugTrackerAware);
            } catch (Exception primary) {
                throw new DefectExternalIssueCreatedException(
                    displayId,
                    CompensateIncompleteLocalLink(link, primary));
            }

            var backLinkFailed = false;
            // The note sent to the tracker is built by MakeNote from the owner and the project's
            // link generator.
            try {
                api.AddNote(new NoteAddInformation
                {
                    ProjectID = provider.ProjectId,
                    BugID = added.IssueID,
                    Note = BugTrackerModuleBase.MakeNote(owner.BugTrackerAware, project.Context.Host.LinkToDBObjectGenerator),
                    AdvancedSettings = advanced,
                });
            } catch (Exception exception) {
                backLinkFailed = true;
                LogCentral.Current.Warn(exception, $"External defect {added.IssueID} was created and linked, but its backlink note failed.");
            }

            // The link is assigned here, because the store block either assigned it or threw.
            if (owner.Object is PlannedTestCaseResultItem createdResult) {
                NotificationChannelPublisher.Issue(
                    project,
                    createdResult,
                    displayId,
                    link.ID);
            }

            return new DefectCreateResult(
                DefectWorkflowCode.Succeeded,
                owner,
                link,
                displayId,
                backLinkFailed,
                statusReadFailed);
        }

        /// <summary>
        /// Undoes a partly stored link. When nothing was stored (null or ID 0 or below), the
        /// primary exception is returned alone. When deletion fails as well, both exceptions are
        /// returned together in an AggregateException.
        /// </summary>
        private static Exception CompensateIncompleteLocalLink(BugTrackerItem? link, Exception primary) {
            if (link is null || link.ID <= 0) {
                return primary;
            }
            try {
                link.Delete();
                return primary;
            } catch (Exception cleanupFailure) {
                LogCentral.Current.Error(cleanupFailure, $"Could not remove incomplete local defect link {link.ID}.");
                return new AggregateException(
                    primary,
                    new InvalidOperationException("The incomplete local defect link could not be removed.", cleanupFailure));
            }
        }

        /// <summary>
        /// A failed create result carries no link, an empty display ID and both warning flags
        /// false.
        /// </summary>
        private static DefectCreateResult FailedCreateResult(DefectWorkflowCode code, DefectLinkOwner? owner) =>
            new(code, owner, null, string.Empty, false, false);

        /// <summary>
        /// Resolves the owner for this user and hands it on; a null owner reaches the static
        /// overload and becomes OwnerNotFound.
        /// </summary>
        public DefectCreatePlan PrepareCreate(
            Project project,
            User user,
            string parentKind,
            int parentId,
            IEnumerable<DefectFieldValue> fieldValues,
            IEnumerable<int>? attachmentIds) {
            var owner = links.ResolveOwner(project, user, parentKind, parentId);
            return PrepareCreate(project, user, owner!, fieldValues, attachmentIds);
        }

        /// <summary>
        /// Validates a create request and produces the payload in a fixed order: owner, provider,
        /// CanCreate, configured fields, submitted values, per-field values, then attachments. The
        /// first failing check decides the returned code. hasScreenshot is set only by the
        /// result-issue path and counts as an attachment for the provider and required-attachment
        /// checks.
        /// </summary>
        private static DefectCreatePlan PrepareCreate(
            Project project,
            User user,
            DefectLinkOwner? owner,
            IEnumerable<DefectFieldValue> fieldValues,
            IEnumerable<int>? attachmentIds,
            bool hasScreenshot = false) {
            if (owner is null) {
                return FailedCreate(DefectWorkflowCode.OwnerNotFound);
            }
            var module = DefectLinkService.CreateModule(project, user);
            var provider = DefectLinkService.TryCreateProviderContext(owner, module, out _, out _);
            if (provider != DefectLinkCode.Succeeded) {
                return FailedCreate(Map(provider), owner);
            }
            if (!CanCreate(module, owner)) {
                return FailedCreate(DefectWorkflowCode.MultipleLinksDenied, owner);
            }

            // The configured definitions must number 1 to 50 and have non-blank keys that are
            // unique case-insensitively.
            var fields = CreateConfiguredFields(module, owner);
            if (fields.Count == 0
                || fields.Count > MaximumFieldCount
                || fields.Any(field => string.IsNullOrWhiteSpace(field.Definition.Key))
                || fields.GroupBy(field => field.Definition.Key, StringComparer.OrdinalIgnoreCase).Any(group => group.Count() > 1)) {
                return FailedCreate(DefectWorkflowCode.InvalidFields, owner);
            }
            // Submitted values: at most 50, each with a non-blank key and a non-null value, with
            // keys unique after trimming and ignoring case, so "Title" and " title " count as
            // duplicates.
            var provided = (fieldValues ?? []).ToArray();
            if (provided.Length > MaximumFieldCount
                || provided.Any(item => string.IsNullOrWhiteSpace(item.Key) || item.Value is null)
                || provided.GroupBy(static item => item.Key.Trim(), StringComparer.OrdinalIgnoreCase).Any(group => group.Count() > 1)) {
                return FailedCreate(DefectWorkflowCode.InvalidFields, owner);
            }
            var values = provided.ToDictionary(
                static item => item.Key.Trim(),
                static item => item.Value!,
                StringComparer.OrdinalIgnoreCase);
            // Every submitted key must match a configured key; an unknown key fails the request
            // rather than being ignored.
            if (values.Keys.Any(key => fields.All(field => !string.Equals(field.Definition.Key, key, StringComparison.OrdinalIgnoreCase)))) {
                return FailedCreate(DefectWorkflowCode.InvalidFields, owner);
            }

            // The owner's advanced settings, with placeholders replaced, form the base payload;
            // configured fields then overwrite entries by symbolic name.
            var advanced = owner.BugTrackerAware.CreatePropertyGridProvider(module)
                .LookupBugTrackerAdvancedSettings()
                .ToDictionary(
                    static item => item.Key,
                    static item => item.Value ?? string.Empty,
                    StringComparer.OrdinalIgnoreCase);
            AdvancedSettingsHelper.ReplaceAttributePlaceholders(advanced, owner.BugTrackerAware);

            var normalizedFields = new List<DefectFieldValue>(fields.Count);
            var summary = string.Empty;
            var description = string.Empty;
            foreach (var configured in fields) {
                var definition = configured.Definition;
                // A read-only field may be sent only with exactly its default value; any other
                // value fails instead of being silently replaced.
                if (definition.ReadOnly && values.TryGetValue(definition.Key, out var supplied)
                    && !string.Equals(supplied, definition.DefaultValue, StringComparison.Ordinal)) {
                    return FailedCreate(DefectWorkflowCode.InvalidFieldValue, owner);
                }

                // A field that was not submitted takes its default value.
                var raw = definition.ReadOnly
                    ? definition.DefaultValue
                    : (values.TryGetValue(definition.Key, out var value) ? value : definition.DefaultValue);
                // The length limit and the NUL check apply to the raw value before trimming.
                if (raw.Length > MaximumFieldValueLength || raw.IndexOf('\0') >= 0) {
                    return FailedCreate(DefectWorkflowCode.InvalidFieldValue, owner);
                }
                // The required check runs on the raw value, so whitespace only fails here before
                // normalisation.
                if (definition.Required && string.IsNullOrWhiteSpace(raw)) {
                    return FailedCreate(DefectWorkflowCode.RequiredFieldMissing, owner);
                }
                if (!TryNormalizeFieldValue(definition, raw, out var normalized)) {
                    return FailedCreate(DefectWorkflowCode.InvalidFieldValue, owner);
                }
                normalizedFields.Add(new DefectFieldValue(definition.Key, normalized));

                // Configured summary and description fields fill the payload's summary and
                // description. Synthetic fields are routed by their type string. Every other
                // configured field goes into the advanced settings under its symbolic name, and a
                // blank symbolic name fails the request.
                switch (configured.Source?.FieldType) {
                    case FieldType.Summary:
                        summary = normalized;
                        break;
                    case FieldType.Description:
                        description = normalized;
                        break;
                    default:
                        if (configured.Source is null && definition.Type == DefectFieldTypes.Title) {
                            summary = normalized;
                        } else if (configured.Source is null && definition.Type == DefectFieldTypes.Description) {
                            description = normalized;
                        } else if (configured.Source is not null) {
                            if (string.IsNullOrWhiteSpace(configured.Source.SymbolicName)) {
                                return FailedCreate(DefectWorkflowCode.InvalidFields, owner);
                            }
                            advanced[configured.Source.SymbolicName] = normalized;
                        }
                        break;
                }
            }

            // When the project's tracker does not accept configured attachments, any attachment ID
            // or screenshot fails the request instead of being dropped.
            if (!SupportsConfiguredAttachments(module)
                && (hasScreenshot || (attachmentIds is not null && attachmentIds.Any()))) {
                return FailedCreate(DefectWorkflowCode.InvalidAttachments, owner);
            }
            // The required-attachment rule is checked only after the IDs resolved successfully,
            // and a screenshot alone satisfies it.
            var attachments = ResolveAttachments(project, owner, attachmentIds);
            if (attachments.Code == DefectWorkflowCode.Succeeded
                && !hasScreenshot
                && attachments.Attachments.Count == 0
                && AttachmentsRequired(module, owner)) {
                return FailedCreate(DefectWorkflowCode.RequiredFieldMissing, owner);
            }
            return attachments.Code == DefectWorkflowCode.Succeeded
                ? new DefectCreatePlan(DefectWorkflowCode.Succeeded, owner, normalizedFields, attachments.Attachments,
                    new DefectCreatePayload(summary, description, advanced))
                : FailedCreate(attachments.Code, owner);
        }

        /// <summary>
        /// Trims the value and accepts an empty result, because required fields were already
        /// checked. Selects must match a choice key ignoring case unless no choices exist, and keep
        /// the submitted text. Other non-empty types are normalised per type, and free text passes
        /// as trimmed.
        /// </summary>
        private static bool TryNormalizeFieldValue(DefectFieldDefinition field, string value, out string normalized) {
            normalized = value.Trim();
            if (string.IsNullOrEmpty(normalized)) {
                return true;
            }

            var allowed = field.Choices.Select(choice => choice.Key).ToHashSet(StringComparer.OrdinalIgnoreCase);
            switch (field.Type) {
                case DefectFieldTypes.Select:
                    return allowed.Count == 0 || allowed.Contains(normalized);
                case DefectFieldTypes.MultiSelect:
                    // Splits on ';' or ',', trims entries and drops empty ones; "a, b;;c" becomes
                    // a, b and c, and a value of separators only ends up empty.
                    var parts = normalized.Split(
                        [';', ','],
                        StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
                    // Repeats ignoring case, or entries outside a non-empty choice list, reject
                    // the whole value.
                    if (parts.Distinct(StringComparer.OrdinalIgnoreCase).Count() != parts.Length
                        || (allowed.Count > 0 && parts.Any(item => !allowed.Contains(item)))) {
                        return false;
                    }
                    // The stored form always uses ';', so "a, b;;c" is sent as "a;b;c".
                    normalized = string.Join(';', parts);
                    return true;
                case "integer":
                    // Integer style with the invariant culture allows a sign and surrounding
                    // spaces but no group separators, so "+007" becomes "7" while "1,000" fails.
                    if (!long.TryParse(normalized, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number)) {
                        return false;
                    }
                    normalized = number.ToString(CultureInfo.InvariantCulture);
                    return true;
                case DefectFieldTypes.DateTime:
                    // Text without an offset is read as local time; the result is stored in
                    // round-trip "O" format including the offset.
                    if (!DateTimeOffset.TryParse(
                        normalized,
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeLocal | DateTimeStyles.AllowWhiteSpaces,
                        out var date)) {
                        return false;
                    }
                    normalized = date.ToString("O", CultureInfo.InvariantCulture);
                    return true;
                default:
                    return true;
            }
        }

        /// <summary>
        /// A failed plan carries no fields and no attachments.
        /// </summary>
        private static DefectCreatePlan FailedCreate(DefectWorkflowCode code, DefectLinkOwner? owner = null) =>
            new(code, owner, [], []);

        /// <summary>
        /// Validates a comment on an existing link. PrepareUnlink confirms that the link belongs to
        /// the owner and that the user may act on it. The text is trimmed, limited to 50,000
        /// characters and free of NUL. Attachments follow the same rules as for creation, and a
        /// comment may be empty only when it has attachments.
        /// </summary>
        public DefectCommentPlan PrepareComment(
            Project project,
            User user,
            string parentKind,
            int parentId,
            int linkId,
            string comment,
            IEnumerable<int>? attachmentIds) {
            var unlink = links.PrepareUnlink(project, user, parentKind, parentId, linkId);
            if (!unlink.IsSuccess) {
                return FailedComment(Map(unlink.Code), unlink.Owner, null);
            }
            var module = DefectLinkService.CreateModule(project, user);
            var provider = DefectLinkService.TryCreateProviderContext(
                unlink.Owner,
                module,
                out _,
                out _);
            if (provider != DefectLinkCode.Succeeded) {
                return FailedComment(Map(provider), unlink.Owner, unlink.Link);
            }
            comment = comment?.Trim() ?? string.Empty;
            if (comment.Length > MaximumCommentLength || comment.IndexOf('\0') >= 0) {
                return FailedComment(DefectWorkflowCode.InvalidFieldValue, unlink.Owner, unlink.Link);
            }
            if (!SupportsConfiguredAttachments(module)
                && attachmentIds is not null
                && attachmentIds.Any()) {
                return FailedComment(DefectWorkflowCode.InvalidAttachments, unlink.Owner, unlink.Link);
            }
            var attachments = ResolveAttachments(project, unlink.Owner!, attachmentIds);
            if (attachments.Code != DefectWorkflowCode.Succeeded) {
                return FailedComment(attachments.Code, unlink.Owner, unlink.Link);
            }
            // The blank check runs after the attachments resolved, so an attachment-only comment
            // is accepted.
            if (string.IsNullOrWhiteSpace(comment) && attachments.Attachments.Count == 0) {
                return FailedComment(DefectWorkflowCode.EmptyComment, unlink.Owner, unlink.Link);
            }
            return new DefectCommentPlan(DefectWorkflowCode.Succeeded, unlink.Owner, unlink.Link, comment, attachments.Attachments);
        }

        /// <summary>
        /// Builds a status plan by asking the tracker for the linked issue. Permission is checked
        /// before the provider, so a denied user never causes a tracker call. Tracker exceptions
        /// are not caught here. RefreshStatus calls this twice, so one refresh queries the tracker
        /// twice.
        /// </summary>
        public DefectStatusPlan PrepareStatusRefresh(
            Project project,
            User user,
            string parentKind,
            int parentId,
            int linkId) {
            var unlink = links.PrepareUnlink(project, user, parentKind, parentId, linkId);
            if (!unlink.IsSuccess) {
                return FailedStatus(Map(unlink.Code), unlink.Owner, null);
            }
            var module = DefectLinkService.CreateModule(project, user);
            if (!CanRefreshStatus(project, user, module, unlink.Owner!)) {
                return FailedStatus(DefectWorkflowCode.Denied, unlink.Owner, unlink.Link);
            }
            var provider = DefectLinkService.TryCreateProviderContext(
                unlink.Owner,
                module,
                out _,
                out _);
            if (provider != DefectLinkCode.Succeeded) {
                return FailedStatus(Map(provider), unlink.Owner, unlink.Link);
            }
            var advanced = unlink.Owner!.BugTrackerAware.CreatePropertyGridProvider(module)
                .LookupBugTrackerAdvancedSettings()
                .ToDictionary(
                    static item => item.Key,
                    static item => item.Value ?? string.Empty,
                    StringComparer.OrdinalIgnoreCase);
            var providerResult = CreateApi(
                project,
                user,
                unlink.Owner!,
                advanced,
                out var api,
                out var effectiveAdvanced);
            // The issue is looked up by the link's AlternativeIssueIDIntelligent value and the
            // provider project ID as text.
            var issue = api.GetIssue(new IssueInformation {
                    AdvancedSettings = effectiveAdvanced,
                    IssueID = unlink.Link!.AlternativeIssueIDIntelligent,
                    ProjectID = providerResult.ProjectId.ToString(CultureInfo.InvariantCulture),
                    IncludeAttachments = false,
                })
                .Issue;
            // A missing issue in the answer is reported as ExternalIssueInvalid rather than as an
            // empty state.
            if (issue is null) {
                return FailedStatus(DefectWorkflowCode.ExternalIssueInvalid, unlink.Owner, unlink.Link);
            }
            return new DefectStatusPlan(
                DefectWorkflowCode.Succeeded,
                unlink.Owner,
                unlink.Link!,
                unlink.Link!.State ?? string.Empty,
                issue.State?.Trim() ?? string.Empty);
        }

        private static DefectCommentPlan FailedComment(DefectWorkflowCode code, DefectLinkOwner? owner = null, BugTrackerItem? link = null) =>
            new(code, owner, link, string.Empty, []);

        /// <summary>
        /// A failed plan keeps the link's stored state as the before value and has no tracker
        /// state.
        /// </summary>
        private static DefectStatusPlan FailedStatus(DefectWorkflowCode code, DefectLinkOwner? owner = null, BugTrackerItem? link = null) =>
            new(code, owner, link, link?.State ?? string.Empty, null);

        /// <summary>
        /// Rebuilds the provider context and an API client for one operation. The requested
        /// settings are copied case-insensitively, so the caller's dictionary is left unchanged. It
        /// throws when the context is gone or when the client's provider reports another tracker
        /// project. For Azure DevOps contexts it also throws when "AzureDevOps.ProjectId" is
        /// missing, unparseable or a different GUID. The effective settings come back as a new
        /// case-insensitive dictionary.
        /// </summary>
        private static DefectLinkProviderContext CreateApi(
            Project project,
            User user,
            DefectLinkOwner owner,
            Dictionary<string, string> requestedAdvancedSettings,
            out BugTrackerApi.Common.BugTrackerApi api,
            out Dictionary<string, string> advanced) {
            var module = DefectLinkService.CreateModule(project, user);
            var providerResult = DefectLinkService.TryCreateProviderContext(
                owner,
                module,
                out var providerContext,
                out _);
            if (providerResult != DefectLinkCode.Succeeded || providerContext is null) {
                throw new InvalidOperationException($"The defect provider context is no longer available ({providerResult}).");
            }
            var requested = requestedAdvancedSettings.ToDictionary(
                static item => item.Key,
                static item => item.Value,
                StringComparer.OrdinalIgnoreCase);
            // Placeholder replacement happens on the copy, which is what GetBugTrackerApiInstance
            // receives.
            AdvancedSettingsHelper.ReplaceAttributePlaceholders(requested, owner.BugTrackerAware);
            BugTrackerModuleBase.GetBugTrackerApiInstance(
                module,
                owner.BugTrackerAware,
                requested,
                module.Proxy,
                module.DoProxyProtect,
                out api,
                out var provider,
                out var effectiveAdvanced);
            if (provider is null || provider.LookupBugTrackerProjectID() != providerContext.ProjectId ||
                (providerContext.AzureProjectId is { } projectId &&
                 (!effectiveAdvanced.TryGetValue("AzureDevOps.ProjectId", out var storedProjectId) ||
                  !Guid.TryParse(storedProjectId, out var parsedProjectId) || parsedProjectId != projectId))) {
                throw new InvalidOperationException("The defect provider project changed during the operation.");
            }
            advanced = effectiveAdvanced.ToDictionary(static item => item.Key, static item => item.Value, StringComparer.OrdinalIgnoreCase);
            return providerContext;
        }

        /// <summary>
        /// Returns null rather than an empty array when there are no attachments. Each file is read
        /// fully into memory at this point, and File.ReadAllBytes throws to the caller if the file
        /// is no longer readable.
        /// </summary>
        private static DorbevanAttachment[]? ToExternalAttachments(IReadOnlyList<Attachment> attachments) {
            if (attachments.Count == 0) {
                return null;
            }
            return [.. attachments.Select(attachment => new DorbevanAttachment {
                FileName = string.IsNullOrWhiteSpace(attachment.UserReadableName)
                    ? attachment.FileName
                    : attachment.UserReadableName,
                FileContent = File.ReadAllBytes(attachment.FilePath!.FullName),
            })];
        }

        /// <summary>
        /// Prepares a reusable state lookup for an issue on a test result. It returns null when the
        /// provider context fails. Otherwise the client and query are built once, and CreateApi may
        /// throw while this runs.
        /// </summary>
        internal static Func<string?>? CreateReadinessStatusLookup(
            Project project,
            User user,
            PlannedTestCaseResultItem result,
            string externalIssueId) {
            var owner = DefectLinkService.CreateOwner(
                DefectLinkOwnerKinds.TestResult,
                result,
                result.PlannedTestCase?.TestRun,
                result.PlannedTestCaseVariant);
            var module = DefectLinkService.CreateModule(project, user);
            if (DefectLinkService.TryCreateProviderContext(owner, module, out _, out _) != DefectLinkCode.Succeeded) {
                return null;
            }
            var advanced = owner.BugTrackerAware.CreatePropertyGridProvider(module)
                .LookupBugTrackerAdvancedSettings()
                .ToDictionary(
                    static item => item.Key,
                    static item => item.Value ?? string.Empty,
                    StringComparer.OrdinalIgnoreCase);
            var providerResult = CreateApi(
                project,
                user,
                owner,
                advanced,
                out var api,
                out var effectiveAdvanced);
            var query = new IssueInformation {
                AdvancedSettings = effectiveAdvanced,
                IssueID = externalIssueId,
                ProjectID = providerResult.ProjectId.ToString(CultureInfo.InvariantCulture),
                IncludeAttachments = false,
            };
            // Each call of the delegate sends a new request and returns the trimmed state, or null
            // when the issue or its state is missing.
            return () => api.GetIssue(query).Issue?.State?.Trim();
        }

        /// <summary>
        /// Process-wide record of result-issue attempts. Every entry has Size 1, so the limit of
        /// 4096 bounds the number of entries, and an entry that does not fit is not stored, which
        /// PrepareResultIssue checks. Entries expire 30 minutes after the draft is created.
        /// </summary>
        private static readonly MemoryCache ResultIssueAttempts = new(new MemoryCacheOptions {
            SizeLimit = 4096,
        });

        /// <summary>
        /// Mutable progress of one result-issue request across repeated submissions. It is changed
        /// while the run's mutation gate and the owner lock are held. The provider tuple is fixed
        /// at draft time and compared on each submission.
        /// </summary>
        private sealed class ResultIssueAttempt(
            (BugTrackerType Type, int ProjectId, Guid? AzureProjectId, string EndpointIdentity) provider) {
            public readonly (BugTrackerType Type, int ProjectId, Guid? AzureProjectId, string EndpointIdentity) Provider = provider;
            /// <summary>
            /// Set just before AddIssue and cleared only after a definite tracker rejection, so an
            /// unanswered send is never repeated.
            /// </summary>
            public bool Dispatched;
            /// <summary>
            /// The tracker's answer, or the issue resolved from an existing reference; once set,
            /// the issue is only linked, never created again.
            /// </summary>
            public IssueAddResult? KnownIssue;
            /// <summary>
            /// Set when attachments were dropped because the tracker takes none on result issues,
            /// and passed on in every later receipt.
            /// </summary>
            public bool AttachmentsIncomplete;
            public bool Linked;
        }

        /// <summary>
        /// With allowParallel false, as the API passes it, the service's own rule decides whether
        /// a second link to the result is refused; a parallel link is never forced.
        /// </summary>
        public ResultIssueReceipt CreateFromResult(Project project, User user, int runId, int variantId, Guid requestId,
            IReadOnlyList<DefectFieldValue> fields, IReadOnlyList<int> attachmentIds, string? existingIssueReference, bool allowParallel)
            => CreateFromResult(project, user, runId, variantId, requestId, fields, attachmentIds,
                existingIssueReference: existingIssueReference);

        /// <summary>
        /// Submits a result issue for a draft prepared earlier. An empty request ID is rejected.
        /// All further work runs under the run's mutation gate, which serialises submissions for
        /// the same run within this process. Without a cached attempt and without an existing issue
        /// reference, the outcome is Unknown, as for an expired or never prepared draft. The owner
        /// is resolved again inside the owner lock, and keepVariantLock is passed on to
        /// WithOwnerLock.
        /// </summary>
        public ResultIssueReceipt CreateFromResult(
            Project project,
            User user,
            int runId,
            int variantId,
            Guid requestId,
            IReadOnlyList<DefectFieldValue> fields,
            IReadOnlyList<int> attachmentIds,
            DorbevanAttachment? screenshot = null,
            string? existingIssueReference = null,
            bool keepVariantLock = true) {
            if (requestId == Guid.Empty) {
                return Invalid(DefectWorkflowCode.InvalidFields);
            }
            lock (TestResultItemService.MutationGate(project, runId)) {
            var owner = ResolveResultIssueOwner(project, user, runId, variantId);
            if (owner is null) {
                return Invalid(DefectWorkflowCode.OwnerNotFound);
            }
            // The key includes the user and the variant, so a request ID only matches the draft of
            // the same user, project and variant.
            _ = ResultIssueAttempts.TryGetValue(
                AttemptKey(project, user, variantId, requestId),
                out ResultIssueAttempt? attempt);
            if (attempt is null && string.IsNullOrWhiteSpace(existingIssueReference)) {
                return Incomplete(ResultIssueOutcome.Unknown);
            }
            return DefectLinkService.WithOwnerLock(project, user, owner, () => {
                var currentOwner = ResolveResultIssueOwner(project, user, runId, variantId);
                return currentOwner is null
                    ? Invalid(DefectWorkflowCode.OwnerNotFound)
                    : SubmitResultIssue(project, user, currentOwner, attempt, fields, attachmentIds, screenshot, existingIssueReference);
            }, keepVariantLock);
            }
        }

        /// <summary>
        /// Links a known issue, or the issue named by existingIssueReference, to the result. Any
        /// exception is logged and reported as Incomplete. The outcome is CreatedLinkPending when
        /// the issue is known and Unknown otherwise, and KnownIssue stays on the attempt for the
        /// next call.
        /// </summary>
        private ResultIssueReceipt ResumeResultIssue(
            Project project,
            User user,
            DefectLinkOwner owner,
            ResultIssueAttempt attempt,
            DefectLinkProviderContext provider,
            string? existingIssueReference) {
            try {
                if (attempt.KnownIssue is null) {
                    // The result item must be stored before PrepareLink, which takes the owner's
                    // object ID.
                    EnsureResultOwner(owner);
                    var plan = links.PrepareLink(
                        project,
                        user,
                        owner.Kind,
                        owner.Object.ID,
                        existingIssueReference);
                    // A reference that cannot be resolved or used maps the link-service code and
                    // returns Unknown without changing the attempt.
                    if (!plan.IsSuccess || plan.Issue is null) {
                        return new ResultIssueReceipt(ResultIssueOutcome.Unknown,
                            Map(plan.Code), null, null, null, false);
                    }
                    attempt.KnownIssue = new IssueAddResult {
                        IssueID = plan.Issue.IssueId,
                        AlternativeIssueID = plan.Issue.AlternativeIssueId,
                    };
                    // When PrepareLink returns a link, the attempt is marked linked and reported
                    // as succeeded without storing another link.
                    if (plan.Link is not null) {
                        attempt.Linked = true;
                        return Linked(provider, owner, attempt.KnownIssue, attempt.AttachmentsIncomplete);
                    }
                }
                // Checked under the lock, so a link added meanwhile by another request blocks a
                // second one when multiple bugs are not allowed.
                if (!CanCreateResultIssue(provider.Module, owner)) {
                    return Invalid(DefectWorkflowCode.MultipleLinksDenied);
                }
                // Advanced settings come from the provider context's owner provider, with null
                // values turned into empty strings.
                var advanced = provider.OwnerProvider.LookupBugTrackerAdvancedSettings()
                    .ToDictionary(
                        static item => item.Key,
                        static item => item.Value ?? string.Empty,
                        StringComparer.OrdinalIgnoreCase);
                var providerResult = CreateApi(project, user, owner, advanced,
                    out var api, out var effectiveAdvanced);
                return CompleteResultIssue(project, owner, attempt, providerResult,
                    api, effectiveAdvanced);
            } catch (Exception exception) {
                LogCentral.Current.Warn(
                    exception,
                    "An external issue could not yet be reconciled with the result.");
                return Incomplete(attempt.KnownIssue is null
                        ? ResultIssueOutcome.Unknown
                        : ResultIssueOutcome.CreatedLinkPending,
                    attempt.KnownIssue,
                    IssueUrl(provider, owner, attempt.KnownIssue));
            }
        }

        /// <summary>
        /// The attempt records how far an earlier submission got: a known issue or an issue
        /// reference is linked (never created again), and an issue sent without a known answer is
        /// not sent a second time, because the tracker may already hold it. Only a definite
        /// rejection by the tracker lets the same request be sent again.
        /// </summary>
        private ResultIssueReceipt SubmitResultIssue(
            Project project,
            User user,
            DefectLinkOwner owner,
            ResultIssueAttempt? attempt,
            IReadOnlyList<DefectFieldValue> fields,
            IReadOnlyList<int> attachmentIds,
            DorbevanAttachment? screenshot,
            string? existingIssueReference) {
            // The provider context is rebuilt under the lock, and its identity is compared with
            // the one recorded at draft time.
            var module = DefectLinkService.CreateModule(project, user);
            var providerCode = DefectLinkService.TryCreateProviderContext(owner, module, out var provider, out _);
            if (providerCode != DefectLinkCode.Succeeded || provider is null) {
                return Invalid(Map(providerCode));
            }
            // An attempt drafted for another tracker configuration is not continued.
            if (attempt is not null && attempt.Provider != ProviderIdentity(provider)) {
                return Invalid(DefectWorkflowCode.ExternalIssueChanged);
            }
            // A fresh attempt is only reached with an existing issue reference, and it is not put
            // into the cache.
            attempt ??= new ResultIssueAttempt(ProviderIdentity(provider));
            // An attempt that already linked its issue just reports success again, which makes
            // repeated submissions harmless.
            if (attempt.Linked && attempt.KnownIssue is not null) {
                return Linked(provider, owner, attempt.KnownIssue, attempt.AttachmentsIncomplete);
            }
            // A known issue or a supplied reference always leads to linking; no new issue is sent
            // in that case.
            if (attempt.KnownIssue is not null || !string.IsNullOrWhiteSpace(existingIssueReference)) {
                return ResumeResultIssue(project, user, owner, attempt, provider, existingIssueReference);
            }
            // Dispatched without a known issue means an earlier send got no answer; the tracker
            // may hold the issue, so nothing is sent again.
            if (attempt.Dispatched) {
                return Incomplete(ResultIssueOutcome.Unknown);
            }
            // Field and attachment validation reuses PrepareCreate, with the screenshot counted as
            // an attachment.
            var plan = PrepareCreate(project, user, owner, fields, attachmentIds, screenshot is not null);
            if (!plan.IsSuccess) {
                return Invalid(plan.Code);
            }
            if (!CanCreateResultIssue(provider.Module, owner)) {
                return Invalid(DefectWorkflowCode.MultipleLinksDenied);
            }
            var providerResult = CreateApi(project, user, owner, plan.Payload!.AdvancedSettings, out var api, out var advanced);
            DorbevanAttachment[]? attachments = ToExternalAttachments(plan.Attachments);
            if (screenshot is not null) {
                // The screenshot is appended after the selected attachments.
                attachments = [.. attachments ?? [], screenshot];
            }
            // Trackers that take no attachments on result issues get the issue without them.
            if (attachments is not null && !SupportsResultIssueAttachments(providerResult)) {
                attachments = null;
                attempt.AttachmentsIncomplete = true;
            }
            // Marked before the call, so any outcome other than a caught definite rejection keeps
            // further sends blocked.
            attempt.Dispatched = true;
            try {
                attempt.KnownIssue = api.AddIssue(BuildIssue(plan, providerResult.ProjectId, advanced, attachments));
            } catch (JiraApiException exception) when (IsDefiniteJiraRejection(exception)) {
                attempt.Dispatched = false;
                return new ResultIssueReceipt(ResultIssueOutcome.Retryable, DefectWorkflowCode.ExternalIssueInvalid) {
                    TrackerRejectionMessage = exception.Message,
                };
            } catch (BugTrackerApi.Common.AzureDevOpsApiException exception) when (exception.StatusCode is not null) {
                attempt.Dispatched = false;
                return new ResultIssueReceipt(ResultIssueOutcome.Retryable, DefectWorkflowCode.ExternalIssueInvalid) {
                    AzureDevOpsRejection = exception.StatusCode,
                };
            } catch (Exception exception) {
                LogCentral.Current.Warn(exception, "The tracker gave no answer whether the result issue was created.");
                return Incomplete(ResultIssueOutcome.Unknown);
            }
            // A linking failure after creation keeps KnownIssue, so a later submission with the
            // same request ID resumes linking instead of creating again.
            try {
                return CompleteResultIssue(project, owner, attempt, providerResult, api, advanced);
            } catch (Exception exception) {
                LogCentral.Current.Warn(exception, "The result issue was created, but could not be linked yet.");
                return Incomplete(ResultIssueOutcome.CreatedLinkPending, attempt.KnownIssue,
                    IssueUrl(providerResult, owner, attempt.KnownIssue));
            }
        }

        /// <summary>
        /// Stores the result item when needed, then runs the same linking steps as Create through
        /// CompleteCreatedIssue. Its backlink and status flags are not carried into the receipt,
        /// and Linked is set only after linking returned without throwing.
        /// </summary>
        private static ResultIssueReceipt CompleteResultIssue(
            Project project,
            DefectLinkOwner owner,
            ResultIssueAttempt attempt,
            DefectLinkProviderContext provider,
            BugTrackerApi.Common.BugTrackerApi api,
            Dictionary<string, string> advanced) {
            EnsureResultOwner(owner);
            var issue = attempt.KnownIssue!;
            CompleteCreatedIssue(project, owner, provider, api, advanced, issue);
            attempt.Linked = true;
            return Linked(provider, owner, issue, attempt.AttachmentsIncomplete);
        }

        /// <summary>
        /// Only an unsaved test result is touched: it is stored with modify user and date, then
        /// chained to its planned test case. Other owners and stored results are left unchanged.
        /// </summary>
        private static void EnsureResultOwner(DefectLinkOwner owner) {
            if (owner.Object is not PlannedTestCaseResultItem result || result.ID > 0) {
                return;
            }
            result.Store(new DBObjectStoreOptions { SetModifyUserAndDate = true });
            new ChainingManager(result.Project)
                .LinkChainElementToOtherChainElement(result, owner.Variant!.PlannedTestCase);
        }

        /// <summary>
        /// Returns the first stored link of the owner that matches the issue's numeric or
        /// alternative ID, and null for an owner that is not stored yet.
        /// </summary>
        private static BugTrackerItem? FindResultIssueLink(
            BugTrackerModule module,
            DefectLinkOwner owner,
            IssueAddResult issue) =>
            owner.Object.ID <= 0
                ? null
                : DefectLinkService.GetLinks(module, owner).FirstOrDefault(link =>
                    DefectLinkService.MatchesStoredIssue(
                        link,
                        issue.IssueID,
                        issue.AlternativeIssueID));

        /// <summary>
        /// Same display rule as CompleteCreatedIssue: the trimmed alternative ID, else the numeric
        /// ID in invariant format.
        /// </summary>
        private static string DisplayId(IssueAddResult issue) =>
            string.IsNullOrWhiteSpace(issue.AlternativeIssueID)
                ? issue.IssueID.ToString(CultureInfo.InvariantCulture)
                : issue.AlternativeIssueID.Trim();

        /// <summary>
        /// IssueUrl returns a link only when the module builds an absolute http or https URI; a
        /// null issue, any other scheme or a thrown exception gives null, and the exception is
        /// logged.
        /// </summary>
        [SuppressMessage(
            "Design",
            "CA1031:Do not catch general exception types",
            Justification = "Persisted tracker data must be turned into an ordinary invalid outcome, not a provider exception.")]
        private static string? IssueUrl(
            DefectLinkProviderContext provider,
            DefectLinkOwner owner,
            IssueAddResult? issue) {
            if (issue is null) {
                return null;
            }
            try {
                var raw = provider.Module.GetBugTicketUrl(
                    issue.IssueID,
                    issue.AlternativeIssueID,
                    owner.BugTrackerAware);
                return Uri.TryCreate(raw, UriKind.Absolute, out var uri)
                       && uri.Scheme is "https" or "http"
                    ? uri.AbsoluteUri
                    : null;
            } catch (Exception exception) {
                LogCentral.Current.Warn(exception, "Could not open a link to the known tracker issue.");
                return null;
            }
        }

        /// <summary>
        /// A successful receipt carries the display ID, the optional URL, the owner's object ID and
        /// the attachments-incomplete flag.
        /// </summary>
        private static ResultIssueReceipt Linked(
            DefectLinkProviderContext provider,
            DefectLinkOwner owner,
            IssueAddResult issue,
            bool attachmentsIncomplete) =>
            new(ResultIssueOutcome.Succeeded, DefectWorkflowCode.Succeeded,
                DisplayId(issue), IssueUrl(provider, owner, issue), owner.Object.ID,
                attachmentsIncomplete);

        private static ResultIssueReceipt Invalid(DefectWorkflowCode code) =>
            new(ResultIssueOutcome.Invalid, code, null, null);

        /// <summary>
        /// Incomplete receipts always use the ExternalIssueInvalid code, with a display ID only
        /// when the issue is known.
        /// </summary>
        private static ResultIssueReceipt Incomplete(ResultIssueOutcome outcome,
            IssueAddResult? issue = null,
            string? url = null) =>
            new(outcome, DefectWorkflowCode.ExternalIssueInvalid,
                issue is null ? null : DisplayId(issue), url);

        /// <summary>
        /// Reads the "Response status code" entry from the exception's Data. Only an HttpStatusCode
        /// of 400, 401, 403, 404 or 422 counts, so a 500 or a missing entry is not a definite
        /// rejection.
        /// </summary>
        private static bool IsDefiniteJiraRejection(JiraApiException exception) =>
            exception.Data["Response status code"] is HttpStatusCode status
            && (status is HttpStatusCode.BadRequest or HttpStatusCode.Unauthorized
                or HttpStatusCode.Forbidden or HttpStatusCode.NotFound or HttpStatusCode.UnprocessableEntity);

        /// <summary>
        /// Prepares the form for a result issue. It checks owner, lock availability, provider and
        /// the multiple-link rule, then takes the standard workflow context. Editable title and
        /// description defaults come from ResultIssueTemplate. A new attempt is registered under a
        /// fresh request ID, which the caller sends back to CreateFromResult.
        /// </summary>
        public ResultIssueDraft PrepareResultIssue(
            Project project,
            User user,
            int runId,
            int variantId,
            string? stepKind,
            int? stepIndex,
            string? observation,
            string? quickDraftJson) {
            // Every failed draft has an empty request ID, no fields or attachments and all flags
            // false.
            ResultIssueDraft Failed(DefectWorkflowCode code) => new(
                code, Guid.Empty, [], [], false, false, false);

            var owner = ResolveResultIssueOwner(
                project,
                user,
                runId,
                variantId);
            if (owner is null) {
                return Failed(DefectWorkflowCode.OwnerNotFound);
            }
            // Only tests whether the variant's lock could be taken; the lock itself is not held
            // after this method.
            if (!project.LockManager.CanAcquireLock(owner.Variant!)) {
                return Failed(DefectWorkflowCode.Denied);
            }
            var module = DefectLinkService.CreateModule(project, user);
            var providerResult = DefectLinkService.TryCreateProviderContext(
                owner,
                module,
                out var provider,
                out _);
            // Tested on the context object itself; a null context returns the mapped provider
            // code.
            if (provider is null) {
                return Failed(Map(providerResult));
            }
            if (!CanCreateResultIssue(module, owner)) {
                return Failed(DefectWorkflowCode.MultipleLinksDenied);
            }

            var context = CreateContext(project, user, owner);
            var content = ResultIssueTemplate.Resolve(project, user, owner.Variant!,
                stepKind, stepIndex, observation, quickDraftJson);
            // Read-only fields keep their configured defaults, and configured summary and
            // description fields match here because FieldTypeName maps them to the title and
            // description types.
            var fields = context.Fields.Select(field => field.ReadOnly
                ? field
                : field.Type switch {
                    DefectFieldTypes.Title => field with { DefaultValue = content.Title },
                    DefectFieldTypes.Description => field with { DefaultValue = content.Description },
                    _ => field,
                }).ToArray();
            // Attachments are offered only when the owner has a visible attachment field and the
            // tracker accepts attachments on result issues.
            var hasAttachments = context.AttachmentsConfigured && SupportsResultIssueAttachments(provider);
            var requestId = Guid.NewGuid();
            var key = AttemptKey(project, user, variantId, requestId);
            _ = ResultIssueAttempts.Set(
                key,
                new ResultIssueAttempt(ProviderIdentity(provider)),
                new MemoryCacheEntryOptions {
                    AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(30),
                    Size = 1,
                });
            // The entry is read back, because the cache may not have stored it once the size limit
            // is reached; in that case the draft fails with Denied.
            return !ResultIssueAttempts.TryGetValue(key, out _)
                ? Failed(DefectWorkflowCode.Denied)
                : new ResultIssueDraft(DefectWorkflowCode.Succeeded, requestId, fields,
                    hasAttachments ? context.Attachments : Array.Empty<DefectAttachmentOption>(),
                    hasAttachments, context.AttachmentsRequired,
                    provider.ProjectProvider.BugtrackerType == BugTrackerType.AzureDevOps);
        }

        /// <summary>
        /// Resolves the test result that owns a result issue. The user must be active, stored and
        /// belong to this project. The resolved variant must lie in the given run, and the user
        /// must be able to continue that run and view the planned test case. A variant without a
        /// result gets a new unsaved result item bound to it.
        /// </summary>
        private static DefectLinkOwner? ResolveResultIssueOwner(
            Project project,
            User user,
            int runId,
            int variantId) {
            if (user is null || user.ID <= 0 || !user.IsActive || user.Project != project) {
                return null;
            }
            var resolved = new SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic
                .PerformedTests.TestResultItemService().Resolve(project, user, variantId);
            if (resolved is null || resolved.Run.ID != runId
                || !new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
                .TestRunUserActionsController(project, user).CanContinueTestRun(resolved.Run)
                || !new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns
                .PlannedTestCases.PlannedTestCaseTreeController(project, user)
                .CanViewPlannedTestCase(resolved.Variant.PlannedTestCase)) {
                return null;
            }
            var result = resolved.Variant.ResultItem
                ?? project.TestRunManager.CreateNewPlannedTestCaseResultItem(user);
            // Only an unsaved result is bound to the variant; a stored result keeps its own
            // variant.
            if (result.ID <= 0) {
                result.PlannedTestCaseVariant = resolved.Variant;
            }
            return DefectLinkService.CreateOwner(
                DefectLinkOwnerKinds.TestResult,
                result,
                resolved.Run,
                resolved.Variant);
        }

        /// <summary>
        /// Unlike CanCreate, this applies the multiple-link rule to result owners, and an unsaved
        /// result always passes because it cannot have links yet.
        /// </summary>
        private static bool CanCreateResultIssue(BugTrackerModule module, DefectLinkOwner owner) =>
            module.AllowMultipleBugsPerTestCase
            || owner.Object.ID <= 0
            || DefectLinkService.GetLinks(module, owner).Count == 0;

        /// <summary>
        /// Azure DevOps, GitHub and GitLab issues created from results are sent without
        /// attachments.
        /// </summary>
        private static bool SupportsResultIssueAttachments(DefectLinkProviderContext provider) =>
            provider.ProjectProvider.BugtrackerType is not (
                BugTrackerType.AzureDevOps or BugTrackerType.GitHub or BugTrackerType.GitLab);

        /// <summary>
        /// Combines project, user ID and user unique ID, variant and request ID, so a leaked
        /// request ID is useless to another user or variant.
        /// </summary>
        private static (Guid ProjectId, int UserId, Guid UserUniqueId, int VariantId, Guid RequestId) AttemptKey(
            Project project,
            User user,
            int variantId,
            Guid requestId) =>
            (project.UniqueID, user.ID, user.UniqueID, variantId, requestId);

        /// <summary>
        /// The attempt is continued only while tracker type, provider project ID, Azure project ID
        /// and web service URL all stay equal; tuple equality compares the URL ordinally.
        /// </summary>
        private static (BugTrackerType Type, int ProjectId, Guid? AzureProjectId, string EndpointIdentity)
            ProviderIdentity(DefectLinkProviderContext provider) => (
                provider.ProjectProvider.BugtrackerType,
                provider.ProjectId,
                provider.AzureProjectId,
                provider.ProjectProvider.BugTrackerWebServiceUrl);
    }
}
