/*
 * A list of tag strings. GetUserReadable joins them with a comma and a space, so ["a","b"] gives
 * "a, b", and an empty list gives the empty string.
 */
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Tags;

public class TagCollection : List<string>
{
	public TagCollection()
	{
	}

	public TagCollection(int capacity)
		: base(capacity)
	{
	}

	public TagCollection(IEnumerable<string> collection)
		: base(collection)
	{
	}

	public string GetUserReadable()
	{
		if (Count > 0)
		{
			return string.Join(", ", ToArray());
		}

		return string.Empty;
	}
}
