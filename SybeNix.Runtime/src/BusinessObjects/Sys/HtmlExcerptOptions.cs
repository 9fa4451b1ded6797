using System;

namespace SybeNix.Runtime.Code.BusinessObjects.Sys
{
	/// <summary>
	/// Options used for HTML excerpts.
	/// </summary>
	[Flags]
	public enum HtmlExcerptOptions
	{
		/// <summary>
		/// No options.
		/// </summary>
		None = 0,

		/// <summary>
		/// Replace Linebreaks with ' '.
		/// </summary>
		ReplaceLineBreaks = 1
	}
}
