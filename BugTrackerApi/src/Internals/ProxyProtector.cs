using BugTrackerApi.Common;

namespace BugTrackerApi.Internals;

internal static class ProxyProtector
{
	/// <summary>
	/// Runs the call inside the caller's DoProxyProtect wrapper when one is set (it may e.g. retry
	/// after asking for proxy credentials), else runs it directly.
	/// </summary>
	public static T DoProxyProtect<T>(BugTrackerHttpProxyProtector? protector, Func<T> func)
	{
		if (protector?.DoProxyProtect == null) return func();

		T result = default!;
		protector.DoProxyProtect(() => result = func());
		return result;
	}
}
