/*
 * Persists a user's named query views as JSON strings in the user's dynamic settings, one entry
 * per view under a prefixed key that embeds the view's GUID. List scans those keys and reads each
 * one through Find. Save checks the current list under a process-wide lock before writing, so
 * duplicates and the view limit are judged against a stable list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.SavedViews;

internal static class ProjectQueryViewsStore
{
  private const string Prefix = "WebQueryViewV1.";
  private const int MaximumViews = 20;
  private static readonly Lock SaveLock = new();
  internal static IReadOnlyList<ProjectQueryView> List(User user)
  {
    // Keys with the prefix but no 32-digit GUID suffix, and entries Find cannot read, are dropped.
    // The rest are sorted by name, ignoring case.
    return user.DynamicSettings.GetAllNames()
      .Where(key => key.StartsWith(Prefix, StringComparison.Ordinal))
      .Select(key =>
      {
        Guid id;
        return Guid.TryParseExact(key[Prefix.Length..], "N", out id) ? Find(user, id) : null;
      })
      .OfType<ProjectQueryView>()
      .OrderBy(view => view.Name, StringComparer.CurrentCultureIgnoreCase)
      .ToArray();
  }

  internal static ProjectQueryView Find(User user, Guid id)
  {
    if (user.DynamicSettings[Key(id)] is not string value)
      return null;
    try
    {
      // DateParseHandling.None keeps date-like strings in the plan as strings, so the stored plan
      // is read back as written.
      using var reader = new JsonTextReader(new StringReader(value)) { DateParseHandling = DateParseHandling.None };
      var root = JObject.Load(reader);
      var name = root["name"]?.Value<string>();
      // A missing or empty name, or a plan that is not a JSON object, makes the entry count as
      // absent.
      return name?.Length > 0 && root["plan"] is JObject plan ? new ProjectQueryView(id, name, plan) : null;
    }
    catch (JsonException ex)
    {
      LogCentral.Current.LogWarn(ex);
      return null;
    }
  }

  internal static ProjectQueryView Save(User user, string name, JObject plan)
  {
    using var lockScope = SaveLock.EnterScope();
    var existing = List(user);
    // A view with the same name (compared ordinally) and a deep-equal plan is returned instead of
    // being stored twice.
    var duplicate = existing.FirstOrDefault(item => item.Name == name && JToken.DeepEquals(item.Plan, plan));
    if (duplicate is not null)
      return duplicate;
    // At 20 readable views, Save returns null and writes nothing.
    if (existing.Count >= MaximumViews)
      return null;

    var id = Guid.NewGuid();
    var root = new JObject
    {
      ["name"] = name,
      ["plan"] = plan.DeepClone(),
    };
    user.DynamicSettings[Key(id)] = root.ToString(Formatting.None);
    user.DynamicSettings.FlushSynchron();
    return new ProjectQueryView(id, name, plan);
  }

  internal static bool Delete(User user, Guid id)
  {
    // Entries that Find cannot read also return false and are left in place.
    if (Find(user, id) is null)
      return false;
    user.DynamicSettings.DeleteValue(Key(id));
    return true;
  }

  /// <summary>
  /// The "N" format gives 32 hex digits without hyphens, which is the format List parses back.
  /// </summary>
  private static string Key(Guid id) => Prefix + id.ToString("N");
}
