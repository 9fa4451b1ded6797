/*
 * Records a chain of operation tokens for each case: each entry is keyed by the token after a
 * change and points back to the token before it. CanUndo follows that chain backwards from the
 * current head.
 */
using System.Collections.Concurrent;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed class LibraryBulkUndoHistory
{
	private readonly ConcurrentDictionary<string, Entry> entries = new(StringComparer.Ordinal);

	internal void Applied(int id, string before, string after, string action)
	{
		// Archive is recorded as move, so both count as the same action. TryAdd keeps the first
		// entry stored for a token.
		entries.TryAdd(after, new Entry(id, before, action == "archive" ? "move" : action));
	}

	internal void Reverted(int id, string operation, string? head, string after, string? action)
	{
		// Reverting the head links the new token to the head's predecessor, so the reverted step
		// drops out of the chain.
		if (operation == head && entries.TryGetValue(operation, out var entry))
			entries.TryAdd(after, new Entry(id, entry.Previous, null));
		else
			entries.TryAdd(after, new Entry(id, head, action));
	}

	internal bool CanUndo(int id, string action, string operation, string? head)
	{
		// With A→B via move and B→C via attribute, undoing B from head C passes C and then stops
		// at B, so it returns true.
		while (head != operation)
		{
			if (head is null || !entries.TryGetValue(head, out var entry) ||
				entry.CaseId != id || entry.Action == action)
				return false;
			head = entry.Previous;
		}
		return true;
	}

	private sealed record Entry(int CaseId, string? Previous, string? Action);
}
