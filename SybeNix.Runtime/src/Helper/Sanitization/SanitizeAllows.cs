/*
 * What sanitizing may keep; Default is Anchors | Images, value 3.
 */
using System;

namespace SybeNix.Runtime.Code.Helper.Sanitization
{
	[Flags]
	public enum SanitizeAllows
	{
		None = 0,
		Anchors = 1,
		Images = 2,
		Default = Anchors | Images
	}
}
