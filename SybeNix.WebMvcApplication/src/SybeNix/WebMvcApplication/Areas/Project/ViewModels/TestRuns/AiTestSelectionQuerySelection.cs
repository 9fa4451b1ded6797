/*
 * Turns a comma-separated query value into distinct positive integer IDs, in their given order. It
 * keeps an absent parameter (null), an empty one (empty list) and a filled one apart.
 */
using System.Globalization;
using RuntimeWebMain.AI.TestSelection;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;

public static class AiTestSelectionQuerySelection
{
        public static IReadOnlyList<int>? Parse(bool supplied, string? value)
        {
                if (!supplied)
                {
                        return null;
                }

                if (string.IsNullOrEmpty(value))
                {
                        return [];
                }

                var tokens = value.Split(',');
                // The cap of 200 tokens bounds the list size and the linear Contains checks.
                if (tokens.Length > 200)
                {
                        throw new ProjectAiTestSelectionException("InvalidSelection");
                }

                var ids = new List<int>(tokens.Length);
                foreach (var token in tokens)
                {
                        // NumberStyles.None rejects signs and spaces. So "3,7" gives [3, 7], while
                        // "3, 7", "-3", "3," (its last token is empty), "0", "3,3" or a value that
                        // overflows int each throw.
                        if (!int.TryParse(
                                token,
                                NumberStyles.None,
                                CultureInfo.InvariantCulture,
                                out var id)
                            || id <= 0
                            || ids.Contains(id))
                        {
                                throw new ProjectAiTestSelectionException("InvalidSelection");
                        }

                        ids.Add(id);
                }

                return ids;
        }
}
