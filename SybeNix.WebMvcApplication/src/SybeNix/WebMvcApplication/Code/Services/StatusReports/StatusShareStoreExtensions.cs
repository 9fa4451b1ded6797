using Microsoft.Extensions.Logging.Abstractions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.Configuration;

namespace SybeNix.WebMvcApplication.Code.Services.StatusReports;

/// <summary>
/// A link made by the share dialog: its token (shown once), expiry and id, the schedule revision the
/// dialog starts from, and the report settings the link implies.
/// </summary>
public sealed record StatusShareLink(string Token, DateTime ExpiresAtUtc, long Revision, Guid Id, StatusReportInput Input);

/// <summary>
/// A live link's target and the last instant (UTC ticks) at which it still opens.
/// </summary>
public sealed record StatusShareOptions(string TargetId, long ActiveUntilInclusiveUtcTicks);

/// <summary>
/// The share dialog's forms of <see cref="StatusShareStore"/>. The target "schedule" stands for the
/// target of the user's latest live link of the kind.
/// </summary>
public static class StatusShareStoreExtensions
{
    /// <summary>
    /// Creates a link valid for <paramref name="days"/> and, when <paramref name="deliver"/> is set,
    /// mails it to <paramref name="email"/>; null when the store refuses it.
    /// </summary>
    public static StatusShareLink? Create(this StatusShareStore store, Project project, User user, string kind, string id,
        int days, Guid requestId, bool includeErrors, bool includeFindings, bool deliver, long revision, string? email)
    {
        var targetId = id == "schedule" ? store.Options(project, user, kind, id)?.TargetId : id;
        if (targetId is null) { return null; }
        StatusShareCreated created;
        try
        {
            created = store.Create(project, user, kind, targetId, includeErrors, includeFindings, email,
                DateTime.UtcNow.AddDays(days), requestId);
        }
        catch (Exception ex) when (ex is UnauthorizedAccessException or ReleaseReviewConflictException or
            ProjectSchemaUpgradeRequiredException)
        {
            return null;
        }
        var summary = created.Summary;
        if (deliver && summary.RecipientEmail.Length > 0)
        {
            StatusShareDelivery.TrySend(project, summary.RecipientEmail, $"/shared-status/{project.UniqueID:D}/{summary.Id:D}",
                NullLogger.Instance);
        }
        return new(created.Token, summary.ExpiresUtc, revision, summary.Id, new StatusReportInput
        {
            Recipients = summary.RecipientEmail, IncludeErrors = includeErrors, IncludeFindings = includeFindings
        });
    }

    /// <summary>
    /// The user's latest live link to the target; null without one.
    /// </summary>
    public static StatusShareOptions? Options(this StatusShareStore store, Project project, User user, string kind, string id)
        => store.List(project, user)
            .Where(link => link.CreatedById == user.ID && link.TargetKind == kind && (id == "schedule" || link.TargetId == id)
                && link.RevokedUtc is null && link.ExpiresUtc > DateTime.UtcNow)
            .Select(link => new StatusShareOptions(link.TargetId, link.ExpiresUtc.Ticks - 1))
            .FirstOrDefault();
}

public static class StatusShare
{
    /// <summary>
    /// The report offered with a new link: the user's saved report settings, showing what the link shows.
    /// </summary>
    public static StatusReportInput CreateDefaultReport(Project project, User user, Guid linkId)
    {
        var input = RalvenorConfigurationOptions.LoadStatusReportInput(UserExtensions.GetUserConfiguration(project, user));
        var link = new StatusShareStore().List(project, user).FirstOrDefault(item => item.Id == linkId);
        input.IncludeErrors = link?.IncludeErrors ?? false;
        input.IncludeFindings = link?.IncludeFindings ?? false;
        return input;
    }
}

/// <summary>
/// Who receives a status report: a standing report names one of <see cref="Choices"/>, a report made
/// with a new link names the link's id and goes to the link's recipient.
/// </summary>
public static class RalvenorStatusReportRecipientPolicy
{
    public static IReadOnlyList<string> Choices { get; } = ["self", "administrators"];

    /// <summary>
    /// The recipients' addresses joined by ';', empty when none has one.
    /// </summary>
    internal static string Resolve(Project project, User user, string recipient)
    {
        IEnumerable<User> users = recipient switch
        {
            "self" => [user],
            "administrators" => project.UserManager.GetUsersByRole(UserRole.Administrator).Where(item => item.IsActive),
            _ => []
        };
        var addresses = users.Select(item => item.EMail).ToList();
        if (Guid.TryParse(recipient, out var linkId))
        {
            addresses.Add(new StatusShareStore().List(project, user).FirstOrDefault(item => item.Id == linkId)?.RecipientEmail);
        }
        return string.Join(';', addresses.Where(address => !string.IsNullOrWhiteSpace(address)));
    }
}
