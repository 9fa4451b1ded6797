/*
 * Imports tickets from an external tracker into requirement chapters of one document, in three
 * modes: preview, apply and scheduled sync. ResolveDestination checks the user and the target
 * document. ReadOwned indexes chapters already linked to this source by ticket ID. Load fetches
 * tickets, and BuildRows sorts each ticket into new, changed, unchanged, missing, conflict or
 * denied. Expose hashes the normalized request and the rows into a fingerprint that the client
 * must send back. Apply and RunSchedule reload local state under a shared lock before Write
 * creates or updates chapters, and Apply first rejects any fingerprint that no longer matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using BugTrackerApi.Common.Objects;
using SybeNix.Runtime.Code;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Notifications;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Caching;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

internal sealed class TicketRequirementImportService
{
    /// <summary>
    /// Caps the deduplicated requested IDs, the search results, and the linked tickets reread in
    /// refresh mode.
    /// </summary>
    private const int MaximumTickets = 200;
    private const int MaximumQueryLength = 200;

    /// <summary>
    /// Projects map to one of 32 process-wide locks by the hash of their UniqueID, so a project
    /// always takes the same lock. Different projects may share one and then wait for each other.
    /// Apply and RunSchedule hold it from reloading local state through writing.
    /// </summary>
    private static readonly Lock[] applyGates = Enumerable.Range(0, 32).Select(_ => new Lock()).ToArray();

    private readonly Project project;
    private readonly User user;
    private readonly TicketRequirementImportSource source;
    private readonly RequirementStructureService structure;

    public TicketRequirementImportService(Project project, User user, TicketRequirementImportSource source)
    {
        this.project = project;
        this.user = user;
        this.source = source;
        this.structure = new RequirementStructureService();
    }

    /// <summary>
    /// Only reads data. The returned fingerprint must be passed back unchanged as
    /// request.Fingerprint for Apply or PrepareSchedule to proceed.
    /// </summary>
    public TicketRequirementImportPreview Preview(TicketRequirementImportRequest request)
    {
        var document = this.ResolveDestination(request);
        var owned = this.ReadOwned();
        var tickets = this.Load(request, document, owned);
        return this.Expose(this.BuildRows(document, owned, tickets), request);
    }

    public TicketRequirementImportResult Apply(TicketRequirementImportRequest request)
    {
        if (string.IsNullOrWhiteSpace(request.Fingerprint))
        {
            throw new TicketRequirementImportException("PreviewExpired");
        }

        var document = this.ResolveDestination(request);
        // Remote tickets are fetched before the lock is taken, so the external search does not
        // hold the lock. Local state is read again after the lock is entered.
        var tickets = this.Load(request, document, this.ReadOwned());
        using var gate = applyGates[(int)((uint)this.project.UniqueID.GetHashCode() % applyGates.Length)].EnterScope();

        // Dropping these caches makes the following reads see chapters, documents and permissions
        // as left by whichever writer held the lock before.
        this.project.DataQuerier.CacheManager.InvalidateData(["ReqChapters", "ReqDocuments", "Users", "UserMemberships",
                                                              "UserGroups", "ObjectPermissions"]);
        this.project.ObjectPermissionManager.ClearCache();
        // Resolved again because permissions or the document may have changed while waiting for
        // the lock.
        document = this.ResolveDestination(request);
        var owned = this.ReadOwned();
        var entries = this.BuildRows(document, owned, tickets);
        // The rows come from freshly fetched tickets and reloaded chapters. Any remote or local
        // change since the preview therefore alters the fingerprint and expires it.
        if (this.Expose(entries, request).Fingerprint != request.Fingerprint)
        {
            throw new TicketRequirementImportException("PreviewExpired");
        }

        return this.Write(request, document, entries);
    }

    /// <summary>
    /// Returns the existing target document, or null when a new document titled NewDocumentTitle is
    /// to be created. The user is reloaded by ID and must be active, must have the same UniqueID,
    /// and must belong to this project.
    /// </summary>
    private ReqDocument? ResolveDestination(TicketRequirementImportRequest request)
    {
        var actor = this.project.UserManager.GetUserByID(this.user.ID);
        if (actor is null || !actor.IsActive || actor.UniqueID != this.user.UniqueID || this.user.Project?.UniqueID != this.project.UniqueID)
        {
            throw new TicketRequirementImportException("NotAvailable");
        }

        if (request.DocumentId > 0)
        {
            var document = this.project.RequirementsManager.GetDocumentByID(request.DocumentId);
            if (document is null || !this.structure.CanCreateChapter(this.project, actor, document))
            {
                throw new TicketRequirementImportException("NotAvailable");
            }

            return document;
        }

        // Negative IDs are rejected. Zero means a new document, whose title must pass the same
        // validation used for chapters.
        if (request.DocumentId != 0 ||
            RequirementStructureService.ValidateAndNormalize(request.NewDocumentTitle, null, out _, out _) != RequirementStructureCode.Succeeded)
        {
            throw new TicketRequirementImportException("InvalidSelection");
        }

        if (!this.structure.CanCreateDocument(this.project, actor, null))
        {
            throw new TicketRequirementImportException("NotAvailable");
        }

        return null;
    }

    /// <summary>
    /// Chapter arrays are kept because one ticket ID can be linked to several chapters. BuildRows
    /// marks such tickets as denied instead of choosing one. Keys compare ordinally, so IDs
    /// differing only in case are separate keys.
    /// </summary>
    private Dictionary<string, ReqChapter[]> ReadOwned()
    {
        var identity = this.source.Identity;
        return this.project.RequirementsManager.GetAllReqChaptersDeepFlat()
                   .Where(item => item.ExternalTicketSource == identity && !string.IsNullOrWhiteSpace(item.ExternalTicketId))
                   .GroupBy(item => item.ExternalTicketId!, StringComparer.Ordinal)
                   .ToDictionary(group => group.Key, group => group.ToArray(), StringComparer.Ordinal);
    }

    private Dictionary<string, Ticket> Load(TicketRequirementImportRequest request, ReqDocument? document,
                                            IReadOnlyDictionary<string, ReqChapter[]> owned)
    {
        // Deduplication ignores case, so "ab-1" and "AB-1" collapse to the one listed first.
        var ids = (request.IssueIds ?? Array.Empty<string>()).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        if (ids.Length > MaximumTickets || ids.Any(id => !ValidId(id)) || !ValidQuery(request.SearchText) || !ValidQuery(request.IssueType))
        {
            throw new TicketRequirementImportException("InvalidSelection");
        }

        // Sprint, IterationPath and Label faults report InvalidFilter, unlike the ID, search and
        // type faults above.
        if (!ValidQuery(request.Sprint) || !ValidLiteral(request.IterationPath) || !ValidLiteral(request.Label))
        {
            throw new TicketRequirementImportException("InvalidFilter");
        }

        // No IDs and no filters means refresh mode: reread every ticket already linked to the
        // chosen existing document.
        if (ids.Length == 0 && string.IsNullOrWhiteSpace(request.SearchText) && string.IsNullOrWhiteSpace(request.IssueType) &&
            string.IsNullOrWhiteSpace(request.Sprint) && string.IsNullOrWhiteSpace(request.IterationPath) &&
            string.IsNullOrWhiteSpace(request.Label))
        {
            if (document is null)
            {
                throw new TicketRequirementImportException("InvalidSelection");
            }

            // A ticket qualifies only when it is linked to exactly one chapter, that chapter is in
            // this document, and the user may update it. The result is sorted ordinally.
            var existing = owned.Where(pair => pair.Value.Length == 1 && pair.Value[0].DocumentID == document.ID && this.structure.CanUpdate(this.project, this.user, pair.Value[0]))
                                .Select(pair => pair.Key)
                                .Order(StringComparer.Ordinal)
                                .ToArray();
            if (existing.Length == 0)
            {
                throw new TicketRequirementImportException("MissingFilter");
            }

            if (existing.Length > MaximumTickets)
            {
                throw new TicketRequirementImportException("InvalidSelection");
            }

            // A ticket the source no longer returns stays in the map with a null value, and
            // BuildRows reports it as missing.
            return existing.ToDictionary(id => id, id => this.source.Read(id) is { } data ? this.ProjectTicket(data) : null, StringComparer.Ordinal)!;
        }

        // Passes null instead of an empty ID list so that only the filters restrict the search.
        var issues = this.source.Search(request with { IssueIds = ids.Length == 0 ? null : ids });
        if (issues.Length > MaximumTickets)
        {
            throw new TicketRequirementImportException("InvalidSelection");
        }

        var projected = issues.Select(this.ProjectTicket).ToArray();
        // Two issues mapping to the same ID would make the dictionary ambiguous, so the whole load
        // fails.
        if (projected.Select(ticket => ticket.Id).Distinct(StringComparer.Ordinal).Count() != projected.Length)
        {
            throw new TicketRequirementImportException("NotAvailable");
        }

        return projected.ToDictionary(ticket => ticket.Id, ticket => ticket, StringComparer.Ordinal);
    }

    /// <summary>
    /// The title prefixes the summary with the alternative ID when one exists. Example: IssueID
    /// "10042", AlternativeIssueID "ABC-7" and summary "Login fails" give "ABC-7 Login fails",
    /// while Id stays "10042".
    /// </summary>
    private Ticket ProjectTicket(DorbevanIssue data)
    {
        if (!ValidId(data.IssueID))
        {
            throw new TicketRequirementImportException("NotAvailable");
        }

        var key = string.IsNullOrWhiteSpace(data.AlternativeIssueID) ? data.IssueID : data.AlternativeIssueID!;
        var title = (key + " " + data.Summary).Trim();
        var rawDescription = data.Description ?? string.Empty;
        // For the source named AzureDevOps, the description is first converted from HTML to plain
        // text.
        if (this.source.Name == "AzureDevOps")
        {
            rawDescription = SybeNixHtmlHelper.ConvertHtmlToPlainText(rawDescription);
        }

        // Line endings become LF, each line is HTML-encoded, and the lines are joined with <br>
        // inside one paragraph. Example: "a\r\nb<c" becomes "<p>a<br>b&lt;c</p>".
        var description = string.IsNullOrEmpty(rawDescription) ? string.Empty :
            "<p>" + string.Join("<br>", rawDescription.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n').Select(line => System.Text.Encodings.Web.HtmlEncoder.Default.Encode(line))) + "</p>";
        // One ticket whose title or description fails validation fails the whole request.
        if (RequirementStructureService.ValidateAndNormalize(title, description, out _, out _) != RequirementStructureCode.Succeeded)
        {
            throw new TicketRequirementImportException("InvalidSelection");
        }

        return new Ticket(data.IssueID, key, title, description, data.State, this.source.Link(data), data.UpdatedUtc?.UtcDateTime, data.ParentIssueID);
    }

    /// <summary>
    /// Rows are ordered by ticket ID ordinally, so equal inputs give equal fingerprints.
    /// </summary>
    private Entry[] BuildRows(ReqDocument? document, IReadOnlyDictionary<string, ReqChapter[]> owned, IReadOnlyDictionary<string, Ticket> tickets)
    {
        return tickets.OrderBy(pair => pair.Key, StringComparer.Ordinal).Select(pair =>
        {
            var ticket = pair.Value;
            if (ticket is not null && ticket.Id != pair.Key)
            {
                throw new TicketRequirementImportException("NotAvailable");
            }

            var matches = owned.GetValueOrDefault(pair.Key) ?? Array.Empty<ReqChapter>();
            var chapter = matches.Length == 1 ? matches[0] : null;
            // Denied when the ticket is linked to several chapters, to a chapter outside the
            // target document, or to one the user cannot update. A null document (a new one) makes
            // every already-linked ticket denied.
            if (matches.Length > 0 && (chapter is null || chapter.DocumentID != document?.ID || !this.structure.CanUpdate(this.project, this.user, chapter)))
            {
                return new Entry(new TicketRequirementImportRow(pair.Key, ticket?.Key ?? pair.Key, ticket?.Title ?? pair.Key, ticket?.Status, "denied", null, ticket?.Url), null, ticket, null);
            }

            // Uses the same title/description shape as Ticket.ContentHash, so the chapter's
            // current content compares directly with the hash recorded at the last import.
            var hash = chapter is null ? null : Hash(new { title = chapter.Title ?? string.Empty, description = chapter.DescriptionRaw ?? string.Empty });
            var localChanged = chapter is not null && hash != chapter.ExternalTicketAppliedHash;
            // Example with applied hash H0: local H1 and remote H2 give conflict, and local H1
            // with remote H1 gives changed. Local H1 with remote H0 is unchanged when the update
            // time, URL and missing flag also match. A vanished ticket is missing once, then
            // unchanged after it has been flagged.
            var change = chapter is null ? "new" : ticket is null ? (chapter.ExternalTicketMissing ? "unchanged" : "missing") :
                localChanged && ticket.ContentHash != chapter.ExternalTicketAppliedHash && hash != ticket.ContentHash ? "conflict" :
                ticket.ContentHash == chapter.ExternalTicketAppliedHash && !chapter.ExternalTicketMissing && ticket.UpdatedUtc == chapter.ExternalTicketUpdatedUtc && ticket.Url == chapter.ExternalTicketUrl ? "unchanged" : "changed";
            // The edit fingerprint is captured for the later store. An existing parent is looked
            // up only for chapters still to be created.
            return new Entry(new TicketRequirementImportRow(pair.Key, ticket?.Key ?? pair.Key, ticket?.Title ?? chapter?.Title ?? pair.Key, ticket?.Status, change, chapter?.ID, ticket?.Url ?? chapter?.ExternalTicketUrl), chapter, ticket, chapter is null ? null : RequirementStructureService.ReadBasicsEditFingerprint(chapter), chapter is null ? this.FindExistingParent(document, owned, ticket) : null);
        }).ToArray();
    }

    /// <summary>
    /// A parent is used only when the target document exists and the ticket names a parent other
    /// than itself. The parent must be linked to exactly one chapter, that chapter must be
    /// top-level in the same document, and the user must be able to create chapters under it.
    /// </summary>
    private ReqChapter? FindExistingParent(ReqDocument? document, IReadOnlyDictionary<string, ReqChapter[]> owned, Ticket? ticket)
    {
        if (document is null || ticket?.ParentId is not { } parentId || parentId == ticket.Id ||
            owned.GetValueOrDefault(parentId) is not { Length: 1 } parents)
        {
            return null;
        }

        var parent = parents[0];
        return parent.DocumentID == document.ID && parent.ParentChapter is null && this.structure.CanCreateChapter(this.project, this.user, parent) ? parent : null;
    }

    /// <summary>
    /// Filters are trimmed and IDs are deduplicated and sorted, so cosmetic differences do not
    /// change the fingerprint. Fingerprint and AcceptSourceIds are not hashed, so accepting
    /// conflicts keeps the preview valid.
    /// </summary>
    private TicketRequirementImportPreview Expose(Entry[] entries, TicketRequirementImportRequest request)
    {
        return new TicketRequirementImportPreview(Hash(new
        {
            this.source.Identity,
            request.DocumentId,
            request.NewDocumentTitle,
            Search = request.SearchText?.Trim() ?? string.Empty,
            Type = request.IssueType?.Trim() ?? string.Empty,
            Ids = (request.IssueIds ?? Array.Empty<string>()).Distinct(StringComparer.OrdinalIgnoreCase).Order(StringComparer.OrdinalIgnoreCase),
            Sprint = request.Sprint?.Trim() ?? string.Empty,
            Path = request.IterationPath?.Trim() ?? string.Empty,
            Label = request.Label?.Trim() ?? string.Empty,
            Rows = entries.Select(entry => new { entry.Row, entry.EditFingerprint, entry.Source, DestinationParent = entry.ExistingParent?.UniqueID, entry.Chapter?.ExternalTicketAppliedHash, entry.Chapter?.ExternalTicketMissing })
        }), entries.Select(entry => entry.Row).ToArray());
    }

    /// <summary>
    /// Writes new, changed and missing rows, plus conflict rows whose ID is listed in
    /// AcceptSourceIds (compared ordinally). Denied and unchanged rows are left alone.
    /// </summary>
    private TicketRequirementImportResult Write(TicketRequirementImportRequest request, ReqDocument? document, Entry[] entries, Action? checkCurrent = null)
    {
        var accept = (request.AcceptSourceIds ?? Array.Empty<string>()).ToHashSet(StringComparer.Ordinal);
        var selected = entries.Where(entry =>
            entry.Row.Change is "new" or "changed" or "missing" ||
            (entry.Row.Change is "conflict" && accept.Contains(entry.Row.Id))).ToArray();
        // With nothing to write, no new document is created and the document ID is reported as 0.
        if (selected.Length == 0)
        {
            return new TicketRequirementImportResult(document?.ID ?? 0, 0, 0, 0, entries.Length);
        }

        // A requested new document is created only once something will be written into it.
        document ??= this.structure.CreateDocument(this.project, this.user, null, request.NewDocumentTitle).Item ?? throw new TicketRequirementImportException("NotAvailable");
        var created = new Dictionary<string, ReqChapter>(StringComparer.Ordinal);
        // Holds the ticket IDs that some selected ticket names as its parent.
        var parentIds = selected.Select(entry => entry.Source?.ParentId).OfType<string>().ToHashSet(StringComparer.Ordinal);
        var createdCount = 0;
        var updatedCount = 0;
        var missingCount = 0;
        // Sorting on a boolean descending puts parent tickets first, so they are already in
        // created when their children look them up.
        foreach (var entry in selected.OrderByDescending(entry => parentIds.Contains(entry.Row.Id)))
        {
            // In scheduled runs this lets the caller stop the run between items.
            checkCurrent?.Invoke();
            if (entry.Chapter is null && entry.Source is { } ticket)
            {
                // A ticket that is itself a parent in this batch stays top-level. Otherwise it
                // goes under an existing top-level parent or one created earlier in this run, or
                // at top level when there is none.
                var localParent = parentIds.Contains(ticket.Id) || ticket.ParentId is null ? null :
                    entry.ExistingParent ?? created.GetValueOrDefault(ticket.ParentId);
                var inserted = this.structure.CreateChapter(this.project, this.user, document, localParent, ticket.Title, ticket.Description,
                                                            chapter =>
                                                            {
                                                                // Link fields and the "New" change record are set
                                                                // inside the creation callback, when the chapter is
                                                                // created.
                                                                this.Assign(chapter, ticket);
                                                                chapter.RecordExternalTicketChange("New");
                                                            });
                // A failed creation is skipped and not counted, so it ends up in the final
                // unchanged figure.
                if (inserted.Item is null)
                {
                    continue;
                }

                // Only top-level chapters are recorded as parents, which keeps nesting to a single
                // level.
                if (localParent is null)
                {
                    created[ticket.Id] = inserted.Item;
                }

                createdCount++;
                continue;
            }

            if (entry.Chapter is { } owned && this.structure.CanUpdate(this.project, this.user, owned))
            {
                using (this.project.LockManager.LockForStatelessOperation(owned))
                {
                    if (entry.Source is { } remote)
                    {
                        var lastImportedHash = Hash(new { title = owned.Title ?? string.Empty, description = owned.DescriptionRaw ?? string.Empty });
                        // Content is overwritten when the chapter was not edited locally since the
                        // last import, or when the remote content changed. An accepted conflict
                        // therefore takes the remote version, and a local edit against unchanged
                        // remote content is kept.
                        if (lastImportedHash == owned.ExternalTicketAppliedHash || remote.ContentHash != owned.ExternalTicketAppliedHash)
                        {
                            owned.Title = remote.Title;
                            owned.DescriptionRaw = remote.Description;
                        }

                        this.Assign(owned, remote);
                        updatedCount++;
                    }
                    else
                    {
                        // A vanished ticket only sets the flag and keeps the chapter's content.
                        owned.ExternalTicketMissing = true;
                        missingCount++;
                    }

                    owned.RecordExternalTicketChange(entry.Source is null ? "Missing" : "Changed");
                    // The edit fingerprint read when the rows were built is passed as the expected
                    // value for this store.
                    owned.Store(new DBObjectStoreOptions { ExpectedEditFingerprint = entry.EditFingerprint });
                }
            }
        }

        // The last figure counts every entry not created, updated or marked missing. This includes
        // denied, unchanged and unaccepted conflict rows, failed creations and updates skipped for
        // lack of rights.
        return new TicketRequirementImportResult(document.ID, createdCount, updatedCount, missingCount, entries.Length - createdCount - updatedCount - missingCount);
    }

    private void Assign(ReqChapter chapter, Ticket ticket)
    {
        chapter.ExternalTicketSystem = this.source.Name;
        chapter.ExternalTicketSource = this.source.Identity;
        chapter.ExternalTicketId = ticket.Id;
        chapter.ExternalTicketUpdatedUtc = ticket.UpdatedUtc;
        chapter.ExternalTicketAppliedHash = ticket.ContentHash;
        // URLs longer than 2048 characters are dropped rather than stored.
        chapter.ExternalTicketUrl = ticket.Url is { Length: <= 2048 } link ? link : null;
        chapter.ExternalTicketMissing = false;
    }

    /// <summary>
    /// Ticket IDs must be 1 to 128 ASCII letters, digits or hyphens. Query values may not contain
    /// control characters, double quotes, asterisks or backslashes, while literals are only checked
    /// for length and control characters.
    /// </summary>
    private static bool ValidId(string? value) => value is { Length: > 0 and <= 128 } && value.All(character => char.IsAsciiLetterOrDigit(character) || character == '-');
    private static bool ValidQuery(string? value) => value is null || value.Length <= MaximumQueryLength && value.All(character => !char.IsControl(character) && character != '"' && character != '*' && character != '\\');
    private static bool ValidLiteral(string? value) => value is null || value.Length <= MaximumQueryLength && !value.Any(char.IsControl);

    /// <summary>
    /// Produces 64 uppercase hex characters from the JSON of the value. Property names and their
    /// order are part of the hashed text.
    /// </summary>
    private static string Hash<T>(T value) => Convert.ToHexString(SHA256.HashData(JsonSerializer.SerializeToUtf8Bytes(value)));


    private sealed record Ticket(string Id, string Key, string Title, string Description, string Status, string Url, DateTime? UpdatedUtc, string? ParentId)
    {
        internal string ContentHash => Hash(new { title = this.Title, description = this.Description });
    }
    private sealed record Entry(TicketRequirementImportRow Row, ReqChapter? Chapter, Ticket? Source, string? EditFingerprint, ReqChapter? ExistingParent = null);

    /// <summary>
    /// Only existing documents can be scheduled. The fingerprint must match a fresh preview, and
    /// the source identity and destination must be unchanged afterwards. Fingerprint, accepted
    /// conflicts and new title are cleared, so scheduled runs never accept conflicts.
    /// </summary>
    internal RequirementTicketSyncDefinition PrepareSchedule(TicketRequirementImportRequest request)
    {
        if (request.DocumentId <= 0 || string.IsNullOrWhiteSpace(request.Fingerprint))
        {
            throw new TicketRequirementImportException("InvalidSelection");
        }

        var document = this.ResolveDestination(request);
        var identity = this.source.Identity;
        if (this.Preview(request).Fingerprint != request.Fingerprint || identity != this.source.Identity ||
            this.ResolveDestination(request)?.UniqueID != document!.UniqueID)
        {
            throw new TicketRequirementImportException("PreviewExpired");
        }

        return new RequirementTicketSyncDefinition(this.user.ID, this.user.UniqueID, document!.UniqueID, identity,
                                                   request with { Fingerprint = null, AcceptSourceIds = null, NewDocumentTitle = null });
    }

    /// <summary>
    /// Follows Apply's steps but skips the fingerprint check. Each conflict is published as a
    /// notification, and Write then leaves conflicts untouched because AcceptSourceIds is null.
    /// </summary>
    internal void RunSchedule(RequirementTicketSyncDefinition definition, Action checkCurrent)
    {
        var filter = definition.Filter with { AcceptSourceIds = null };
        checkCurrent();
        var document = this.RequireTarget(definition);
        var tickets = this.Load(filter, document, this.ReadOwned());
        using var gate = applyGates[(int)((uint)this.project.UniqueID.GetHashCode() % applyGates.Length)].EnterScope();
        checkCurrent();
        this.project.DataQuerier.CacheManager.InvalidateData(["ReqChapters", "ReqDocuments", "Users", "UserMemberships",
                                                              "UserGroups", "ObjectPermissions"]);
        this.project.ObjectPermissionManager.ClearCache();
        document = this.RequireTarget(definition);
        var entries = this.BuildRows(document, this.ReadOwned(), tickets);
        foreach (var entry in entries)
        {
            checkCurrent();
            if (entry.Row.Change != "conflict" || entry.Chapter is not { } owned || entry.Source is not { } remote || !this.structure.CanUpdate(this.project, this.user, owned))
            {
                continue;
            }

            // The token is derived from the source, chapter, remote content and edit fingerprint.
            // An unchanged conflict therefore gives the same notification ID on each run, taken
            // from the first 16 bytes of the hash.
            var token = Hash(new
            {
                definition.SourceIdentity,
                owned.UniqueID,
                SourceHash = remote.ContentHash,
                entry.EditFingerprint
            });
            ProjectNotificationService.PublishRequirementTicketConflict(this.project, this.user, owned, new Guid(Convert.FromHexString(token[..32])));
        }

        this.Write(filter, document, entries, checkCurrent);
    }

    /// <summary>
    /// The definition must belong to this user by ID and UniqueID and to this source.
    /// ResolveDestination re-checks permissions, and the resolved document must still have the
    /// stored UniqueID.
    /// </summary>
    private ReqDocument RequireTarget(RequirementTicketSyncDefinition definition)
    {
        var document = definition.Filter.DocumentId > 0 && definition.UserId == this.user.ID &&
                       definition.UserUniqueId == this.user.UniqueID && this.source.Identity == definition.SourceIdentity ?
            this.ResolveDestination(definition.Filter) : null;
        return document is not null && document.UniqueID == definition.DocumentUniqueId ? document :
            throw new TicketRequirementImportException("NotAvailable");
    }
}
