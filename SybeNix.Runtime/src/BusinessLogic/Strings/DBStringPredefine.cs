/*
 * Immutable description of a built-in string. It holds the name looked up in the Strings table,
 * plus the resource key and resource type used for fallback text.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Strings;

public sealed class DBStringPredefine
{
	internal DBStringPredefine(string name, string fallbackKey, Type fallbackResource)
	{
		Name = name;
		FallbackKey = fallbackKey;
		FallbackResource = fallbackResource;
	}

	internal string Name { get; }
	internal string FallbackKey { get; }
	internal Type FallbackResource { get; }
}
