/*
 * Converts a result status filter to and from a short text form, and picks which case to move to
 * in a test run. Encode and TryParse share one format: "x:" for an invalid selection, otherwise a
 * 0 or 1 no-result flag, a colon and sorted comma-separated IDs. NextOpen and SelectIndex take IDs
 * already in display order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRun
{
    using NavigationDirection = SybeNix.WebMvcApplication.ViewModels.TestRun.NavigationDirection;

    public static class TestRunResultStatusSelection
    {
        /// <summary>
        /// For example, no-result on with IDs 5, 3, 5 encodes as "1:3,5".
        /// </summary>
        public static string Encode(ResultStatusFilter filter) =>
            filter.HasInvalidSelection ? "x:" :
            $"{(filter.IncludeNoResult ? 1 : 0)}:{string.Join(",",
            filter.ResultDefinitionIds.Order().Distinct())}";

        public static bool TryParse(string value,
            out ResultStatusFilter filter)
        {
            // Every false return leaves this empty default filter in place.
            filter = new ResultStatusFilter();

            if (value == "x:")
            {
                filter = new ResultStatusFilter
                {
                    HasInvalidSelection = true
                };
                return true;
            }

            // Length and token count are capped before any number is parsed. The prefix must be 0
            // or 1 followed by a colon.
            if (value is null ||
                value.Length > 1410 ||
                value.Length < 2 ||
                value[1] != ':' ||
                value[0] is not ('0' or '1'))
            {
                return false;
            }

            // "0:" or "1:" alone means no IDs. A trailing comma yields an empty token, which fails
            // parsing below.
            var tokens = value.Length == 2
                ? Array.Empty<string>()
                : value[2..].Split(',');

            if (tokens.Length > 128)
            {
                return false;
            }

            var ids = new HashSet<int>();

            foreach (var token in tokens)
            {
                // NumberStyles.None rejects signs, spaces and separators, and zero is refused, so
                // only plain positive digits pass.
                if (!int.TryParse(token,
                    NumberStyles.None,
                    CultureInfo.InvariantCulture,
                    out var id) || id <= 0)
                {
                    return false;
                }

                // Duplicates collapse here, and the IDs are sorted below to match Encode's output.
                ids.Add(id);
            }

            filter = new ResultStatusFilter
            {
                IncludeNoResult = value[0] == '1',
                ResultDefinitionIds = ids.Order().ToArray()
            };

            return true;
        }

        public static int? NextOpen(
            int[] orderedIds,
            int? currentId,
            Func<int, bool> canEditOpenCase)
        {
            // If the current ID is not in the array, the offset is -1 and the walk starts at index
            // 0.
            var offset = Array.IndexOf(orderedIds,
                currentId.GetValueOrDefault());

            // Walks once around the array, skipping the current ID. With [4, 8, 9] and current 8,
            // it checks 9, then 4, then 8. An empty array returns null.
            for (var step = 1; step <= orderedIds.Length; step++)
            {
                var id = orderedIds[(offset + step) % orderedIds.Length];
                if (id != currentId && canEditOpenCase(id))
                {
                    return id;
                }
            }

            return null;
        }

        public static int SelectIndex(
            IReadOnlyList<int> orderedIds,
            IReadOnlyList<int> filteredIds,
            int? currentId,
            NavigationDirection direction)
        {
            if (direction is not (NavigationDirection.Current or
                NavigationDirection.Prev or NavigationDirection.Next))
            {
                throw new ArgumentOutOfRangeException(nameof(direction));
            }

            // Returns -1 only when nothing passes the filter. Otherwise the result is an index
            // into filteredIds.
            if (filteredIds.Count == 0)
            {
                return -1;
            }

            var filteredPosition = -1;
            for (var i = 0; i < filteredIds.Count; i++)
            {
                if (filteredIds[i] == currentId)
                {
                    filteredPosition = i;
                }
            }

            // Next and Prev move one step and stop at the ends instead of wrapping.
            if (filteredPosition >= 0)
            {
                return direction switch
                {
                    NavigationDirection.Next => Math.Min(
                        filteredPosition + 1,
                        filteredIds.Count - 1),
                    NavigationDirection.Prev => Math.Max(
                        filteredPosition - 1,
                        0),
                    _ => filteredPosition
                };
            }

            var orderedPosition = -1;
            for (var i = 0; i < orderedIds.Count; i++)
            {
                if (orderedIds[i] == currentId)
                {
                    orderedPosition = i;
                }
            }

            // An unknown or null current ID goes to the first filtered entry.
            if (orderedPosition < 0)
            {
                return 0;
            }

            var orderedRank = orderedIds
                .Select((id, index) => (id, index))
                .ToDictionary(x => x.id, x => x.index);

            // A filtered-out case uses its neighbours in the full order. With ordered [5, 7, 9,
            // 11], filtered [5, 11] and current 9, Prev gives 0, and Next or Current gives 1.
            if (direction == NavigationDirection.Prev)
            {
                for (var i = filteredIds.Count - 1; i >= 0; i--)
                {
                    if (orderedRank[filteredIds[i]] < orderedPosition)
                    {
                        return i;
                    }
                }

                return 0;
            }

            for (var i = 0; i < filteredIds.Count; i++)
            {
                if (orderedRank[filteredIds[i]] > orderedPosition)
                {
                    return i;
                }
            }

            // No filtered case comes after the current one, so the last is chosen.
            return filteredIds.Count - 1;
        }
    }
}
