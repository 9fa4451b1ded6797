/*
 * Flags for HTML excerpts: ReplaceLineBreaks takes the implicit value 1 and RemoveCompleteTags is
 * 2, so the two combine.
 */
using System;

namespace SybeNix.Runtime.Code.Sys
{
	[Flags()]
	public enum HtmlExcerptOptions
	{
		None,
		ReplaceLineBreaks,
		RemoveCompleteTags = 2
	}
}
