/*
 * Stateless helpers for editing a project's environment list: they trim and check names, detect
 * duplicate names, and pick the environment that a reorder move lands on. Move targets come from
 * sorting by SortOrder and then by Id, so equal SortOrder values still give a fixed order.
 * TryGetMoveTargetId relies on TryGetMoveTargetIndex using exactly that same ordering.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

public static class ProjectEnvironmentBasicsHelper
{
    public static string NormalizeName(string? name) => (name ?? string.Empty).Trim();

    public static bool HasName(string? name) => NormalizeName(name).Length > 0;

    /// <summary>
    /// Null or whitespace names are never available. The entry whose Id equals currentId is
    /// skipped, so an environment can keep its own name. With the default 0, no entry is skipped as
    /// long as stored ids are positive. Names are compared after trimming and ignoring case, so "
    /// Prod " clashes with "prod".
    /// </summary>
    public static bool IsNameAvailable(string? name, IEnumerable<(int Id, string Name)> existingEnvironments, int currentId = 0)
    {
        var normalizedName = NormalizeName(name);
        if (normalizedName.Length <= 0)
            return false;

        return !existingEnvironments.Any(environment =>
            environment.Id != currentId &&
            NormalizeName(environment.Name).Equals(normalizedName, StringComparison.OrdinalIgnoreCase));
    }

    public static bool IsPersistedEnvironmentId(int id)
        => id > 0;

    public static bool TryGetMoveTargetId(
        int id,
        bool moveUp,
        IEnumerable<(int Id, int SortOrder)> existingEnvironments,
        out int targetId)
        => TryGetMoveTargetId(id, moveUp ? "up" : "down", existingEnvironments, out targetId);

    public static bool TryGetMoveTargetId(
        int id,
        string direction,
        IEnumerable<(int Id, int SortOrder)> existingEnvironments,
        out int targetId)
    {
        targetId = 0;
        if (!TryGetMoveTargetIndex(id, direction, existingEnvironments, out var targetIndex))
            return false;

        // Re-sorts with the identical keys so that targetIndex points at the same position
        // TryGetMoveTargetIndex computed. The input is enumerated twice, so it must yield the same
        // items both times.
        var orderedEnvironments = existingEnvironments
            .OrderBy(environment => environment.SortOrder)
            .ThenBy(environment => environment.Id)
            .ToList();

        targetId = orderedEnvironments[targetIndex].Id;
        return true;
    }

    public static bool TryGetMoveTargetIndex(
        int id,
        string direction,
        IEnumerable<(int Id, int SortOrder)> existingEnvironments,
        out int targetIndex)
    {
        targetIndex = 0;

        var orderedEnvironments = existingEnvironments
            .OrderBy(environment => environment.SortOrder)
            .ThenBy(environment => environment.Id)
            .ToList();

        var currentIndex = orderedEnvironments.FindIndex(environment => environment.Id == id);
        if (currentIndex < 0)
            return false;

        var normalizedDirection = (direction ?? string.Empty).Trim().ToLowerInvariant();
        // Direction is trimmed and matched case-insensitively. An unrecognised value keeps
        // currentIndex and is therefore rejected below. Example: with sorted ids [5, 3, 9] and id
        // 3, "up" gives index 0 (id 5) and "down" gives index 2 (id 9).
        var candidateIndex = normalizedDirection switch
        {
            "first" => 0,
            "last" => orderedEnvironments.Count - 1,
            "up" => currentIndex - 1,
            "down" => currentIndex + 1,
            _ => currentIndex
        };

        targetIndex = candidateIndex;
        // Stepping past either end fails; for example, "down" on the last item gives index Count.
        if (targetIndex < 0 || targetIndex >= orderedEnvironments.Count)
            return false;

        // Landing where the item already is counts as no move, for example "first" on the first
        // item or "last" on the last.
        if (targetIndex == currentIndex)
            return false;

        return true;
    }
}
