/*
 * Static helpers that validate and order test variants and their values in project settings. Names
 * and values are trimmed and compared without regard to case. Value text is split into one value
 * per line. A combination key is built from value ids sorted by their owning variant and then by
 * id, so the same set always gives the same string. The move helpers sort variants by order
 * position and then id, and pick the neighbouring index.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

public static class ProjectTestVariantBasicsHelper
{
	public static string NormalizeName(string name)
	{
		return (name ?? string.Empty).Trim();
	}

	public static bool HasName(string name)
	{
		return NormalizeName(name).Length > 0;
	}

	public static bool IsNameAvailable(
		string name,
		IEnumerable<(int Id, string Name)> existingVariants,
		int currentId = 0)
	{
		string normalizedName = NormalizeName(name);
		// A blank or whitespace-only name is never available, whatever the existing list holds.
		if (normalizedName.Length <= 0)
		{
			return false;
		}

		// currentId leaves out the variant being edited, so it can keep its own name in different
		// casing. The default of 0 checks against every variant.
		return !existingVariants.Any(variant =>
			variant.Id != currentId &&
			NormalizeName(variant.Name).Equals(normalizedName, StringComparison.OrdinalIgnoreCase));
	}

	public static IReadOnlyList<string> NormalizeValueLines(string? valuesText)
	{
		// CRLF is replaced first so it doesn't become two breaks. Blank lines are then dropped,
		// e.g. "a\r\n\r\n b \r" gives ["a","b"].
		return (valuesText ?? string.Empty)
			.Replace("\r\n", "\n", StringComparison.Ordinal)
			.Replace('\r', '\n')
			.Split('\n', StringSplitOptions.RemoveEmptyEntries)
			.Select(value => value.Trim())
			.Where(value => value.Length > 0)
			.ToList();
	}

	public static bool HasValues(IEnumerable<string>? values)
	{
		return values != null && values.Any(value => !string.IsNullOrWhiteSpace(value));
	}

	public static bool HasDuplicateValues(IEnumerable<string>? values)
	{
		// Values are lowercased before the ordinal distinct, so " A" and "a" count as duplicates.
		// Blank entries are ignored.
		List<string> normalizedValues = (values ?? Array.Empty<string>())
			.Select(value => value.Trim())
			.Where(value => value.Length > 0)
			.Select(value => value.ToLowerInvariant())
			.ToList();

		return normalizedValues.Count != normalizedValues.Distinct(StringComparer.Ordinal).Count();
	}

	public static string JoinValueLines(IEnumerable<string>? values)
	{
		return string.Join(Environment.NewLine, values ?? Array.Empty<string>());
	}

	public static string CreateCombinationKey(
		IEnumerable<int>? valueIds,
		IReadOnlyDictionary<int, int> variantIdByValueId)
	{
		// Example: ids [7,3,3,0] with map 7→1 and 3→2 drop the 0 and the repeated 3, then sort 7
		// before 3, giving "7,3". Ids with no variant sort last.
		List<int> orderedValueIds = (valueIds ?? Array.Empty<int>())
			.Where(id => id > 0)
			.Distinct()
			.OrderBy(id => variantIdByValueId.TryGetValue(id, out int variantId) ? variantId : int.MaxValue)
			.ThenBy(id => id)
			.ToList();

		return orderedValueIds.Count > 0 ? string.Join(",", orderedValueIds) : string.Empty;
	}

	public static bool HasDuplicateCombinationKeys(IEnumerable<string>? combinationKeys)
	{
		List<string> normalizedKeys = (combinationKeys ?? Array.Empty<string>())
			.Select(key => key.Trim())
			.ToList();

		// Keys are trimmed but not case-folded, so two empty keys also count as duplicates.
		return normalizedKeys.Count != normalizedKeys.Distinct(StringComparer.Ordinal).Count();
	}

	public static bool HasMoreThanOneValuePerVariant(
		IEnumerable<int>? valueIds,
		IReadOnlyDictionary<int, int> variantIdByValueId)
	{
		// Ids missing from the map become 0 and are filtered out, so they never count as a clash.
		List<int> variantIds = (valueIds ?? Array.Empty<int>())
			.Where(id => id > 0)
			.Select(id => variantIdByValueId.TryGetValue(id, out int variantId) ? variantId : 0)
			.Where(id => id > 0)
			.ToList();

		return variantIds.Count != variantIds.Distinct().Count();
	}

	public static bool IsPersistedVariantId(int id)
	{
		return id > 0;
	}

	public static int GetNextOrderPosition(IEnumerable<int> existingOrderPositions)
	{
		List<int> orderPositions = existingOrderPositions.ToList();
		// An empty list gives 0; otherwise one past the maximum, e.g. [0,2,5] gives 6. Gaps are
		// kept.
		return orderPositions.Count > 0 ? orderPositions.Max() + 1 : 0;
	}

	public static bool TryGetMoveTargetId(
		int id,
		bool moveUp,
		IEnumerable<(int Id, int OrderPosition)> existingVariants,
		out int targetId)
	{
		return TryGetMoveTargetId(id, moveUp ? "up" : "down", existingVariants, out targetId);
	}

	public static bool TryGetMoveTargetId(
		int id,
		string direction,
		IEnumerable<(int Id, int OrderPosition)> existingVariants,
		out int targetId)
	{
		targetId = 0;
		// The index comes from the same ordering rebuilt below, so it points at the same variant.
		if (!TryGetMoveTargetIndex(id, direction, existingVariants, out int targetIndex))
		{
			return false;
		}

		List<(int Id, int OrderPosition)> orderedVariants = existingVariants
			.OrderBy(variant => variant.OrderPosition)
			.ThenBy(variant => variant.Id)
			.ToList();

		targetId = orderedVariants[targetIndex].Id;
		return true;
	}

	public static bool TryGetMoveTargetIndex(
		int id,
		string direction,
		IEnumerable<(int Id, int OrderPosition)> existingVariants,
		out int targetIndex)
	{
		targetIndex = 0;
		List<(int Id, int OrderPosition)> orderedVariants = existingVariants
			.OrderBy(variant => variant.OrderPosition)
			.ThenBy(variant => variant.Id)
			.ToList();

		// Ties on OrderPosition are broken by Id, so the order is stable.
		int currentIndex = orderedVariants.FindIndex(variant => variant.Id == id);
		if (currentIndex < 0)
		{
			return false;
		}

		string normalizedDirection = (direction ?? string.Empty).Trim().ToLowerInvariant();
		// An unknown direction maps to currentIndex and so returns false below.
		targetIndex = normalizedDirection switch
		{
			"first" => 0,
			"last" => orderedVariants.Count - 1,
			"up" => currentIndex - 1,
			"down" => currentIndex + 1,
			_ => currentIndex
		};

		if (targetIndex < 0 || targetIndex >= orderedVariants.Count)
		{
			return false;
		}

		// "first" or "last" on a variant already in that place returns false, since nothing would
		// move.
		return targetIndex != currentIndex;
	}
}
