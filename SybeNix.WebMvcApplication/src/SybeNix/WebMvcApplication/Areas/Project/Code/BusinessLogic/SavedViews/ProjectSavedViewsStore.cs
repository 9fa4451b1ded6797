/*
 * Keeps a per-user JSON document of saved views under a single dynamic-settings key. Load reads
 * that setting and returns an empty document when it is missing, not a string, malformed or
 * outside the limits. TrySave stores only what TryNormalize accepts. TryNormalize is the shared
 * gate: it builds a fresh copy with trimmed, lowercased identifiers and deep-cloned states, and
 * rejects the whole document on the first rule it breaks.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.SavedViews;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.SavedViews;

/// <summary>
/// Stores named page snapshots of each saved view in the user's settings.
/// </summary>
public sealed partial class ProjectSavedViewsStore(ILogger<ProjectSavedViewsStore> logger)
{
    public const string SettingsKey = "WebSavedViewsV1";
    public const int DocumentVersion = 1;
    /// <summary>
    /// Limits on length compare the character count of serialized JSON strings, so this allows
    /// 262144 characters.
    /// </summary>
    public const int MaxDocumentCharacters = 256 * 1024;
    public const int MaxPages = 20;
    public const int MaxViewsPerPage = 20;
    public const int MaxTotalViews = 80;
    public const int MaxViewNameLength = 80;
    public const int MaxStatesPerView = 8;
    public const int MaxStateCharacters = 64 * 1024;

    public ProjectSavedViewsDocument Load(User user)
    {
        ArgumentNullException.ThrowIfNull(user);
        // The as cast yields null for a value that is not a string, and that value is then treated
        // the same as an absent setting.
        string? json = user.DynamicSettings[SettingsKey] as string;
        if (string.IsNullOrWhiteSpace(json))
        {
            return EmptyDocument();
        }

        try
        {
            // A stored literal null deserializes to null, which TryNormalize rejects, so Load
            // returns an empty document.
            ProjectSavedViewsDocument? parsed = JsonConvert.DeserializeObject<ProjectSavedViewsDocument>(json);
            return TryNormalize(parsed, out ProjectSavedViewsDocument normalized)
                ? normalized
                : EmptyDocument();
        }
        catch (JsonException exception)
        {
            logger.LogWarning(exception, "Ignoring invalid saved-view data for project user {ProjectUserId}.", user.ID);
            return EmptyDocument();
        }
        catch (NotSupportedException exception)
        {
            logger.LogWarning(exception, "Ignoring unsupported saved-view data for project user {ProjectUserId}.", user.ID);
            return EmptyDocument();
        }
    }

    public bool TrySave(User user, ProjectSavedViewsDocument document, out ProjectSavedViewsDocument normalized)
    {
        ArgumentNullException.ThrowIfNull(user);
        if (!TryNormalize(document, out normalized))
        {
            return false;
        }

        // Serializes the normalized copy rather than the caller's input, so the stored setting
        // holds trimmed names, lowercased ids and filled-in timestamps.
        string json = JsonConvert.SerializeObject(normalized);
        if (json.Length > MaxDocumentCharacters)
        {
            return false;
        }

        user.DynamicSettings[SettingsKey] = json;
        user.DynamicSettings.FlushSynchron();
        return true;
    }

    public static bool TryNormalize(
        ProjectSavedViewsDocument? source,
        out ProjectSavedViewsDocument normalized)
    {
        // Assigned before any check, so on a false result callers still receive a usable empty
        // document.
        normalized = EmptyDocument();
        if (source is null || source.Version != DocumentVersion || source.Pages is null)
        {
            return false;
        }

        if (source.Pages.Count > MaxPages)
        {
            return false;
        }

        int totalViews = 0;
        HashSet<string> pageIds = new(StringComparer.OrdinalIgnoreCase);
        foreach (ProjectSavedViewsPageDocument page in source.Pages)
        {
            if (page is null || page.Views is null)
            {
                return false;
            }

            // Trimmed and lowercased before matching, so " Orders " becomes "orders" and then
            // collides with any other page whose id normalizes to "orders".
            string pageId = (page.PageId ?? string.Empty).Trim().ToLowerInvariant();
            if (!IdentifierRegex().IsMatch(pageId) || !pageIds.Add(pageId))
            {
                return false;
            }

            if (page.Views.Count > MaxViewsPerPage)
            {
                return false;
            }

            ProjectSavedViewsPageDocument normalizedPage = new() { PageId = pageId };
            HashSet<Guid> viewIds = [];
            foreach (ProjectSavedViewDocument view in page.Views)
            {
                if (view is null || view.States is null)
                {
                    return false;
                }

                // Counted across all pages, so the 81st view anywhere in the document fails the
                // whole document even when each page holds 20 or fewer.
                totalViews++;
                if (totalViews > MaxTotalViews || view.Id == Guid.Empty || !viewIds.Add(view.Id))
                {
                    return false;
                }

                string name = (view.Name ?? string.Empty).Trim();
                // Names must be 1 to 80 characters after trimming, and each view needs between 1
                // and 8 states.
                if (name.Length is 0 or > MaxViewNameLength || view.States.Count is 0 or > MaxStatesPerView)
                {
                    return false;
                }

                Dictionary<string, JToken> states = new(StringComparer.OrdinalIgnoreCase);
                foreach (KeyValuePair<string, JToken> state in view.States)
                {
                    string metricId = (state.Key ?? string.Empty).Trim().ToLowerInvariant();
                    if (!IdentifierRegex().IsMatch(metricId) || state.Value is not JObject)
                    {
                        return false;
                    }

                    // Each state's size is measured on its compact serialization, without
                    // indentation.
                    if (state.Value.ToString(Formatting.None).Length > MaxStateCharacters)
                    {
                        return false;
                    }

                    // Keys such as "Sales" and "sales " normalize to the same metric id, and that
                    // duplicate rejects the document.
                    if (!states.TryAdd(metricId, state.Value.DeepClone()))
                    {
                        return false;
                    }
                }

                normalizedPage.Views.Add(new ProjectSavedViewDocument
                {
                    Id = view.Id,
                    Name = name,
                    UpdatedAtUtc = view.UpdatedAtUtc == default ? DateTimeOffset.UtcNow : view.UpdatedAtUtc,
                    States = states
                });
            }

            normalized.Pages.Add(normalizedPage);
        }

        // Per-item limits can still add up to more than the document cap, so the assembled copy is
        // measured once more.
        return JsonConvert.SerializeObject(normalized).Length <= MaxDocumentCharacters;
    }

    public static ProjectSavedViewsDocument EmptyDocument()
    {
        return new ProjectSavedViewsDocument { Version = DocumentVersion };
    }

    /// <summary>
    /// Ids are 1 to 64 characters. The first must be a lowercase letter or digit, and the rest may
    /// also be '.', '_' or '-'. An empty id never matches.
    /// </summary>
    [GeneratedRegex(@"^[a-z0-9][a-z0-9._-]{0,63}$", RegexOptions.CultureInvariant)]
    private static partial Regex IdentifierRegex();
}
