/*
 * Five log levels in increasing order, from Lowest 0 to Highest 4.
 */
namespace SybeNix.Runtime.Code.Sys.Logging
{
	public enum LogLevel : int
	{
		Lowest = 0,
		BelowNormal = 1,
		Normal = 2,
		AboveNormal = 3,
		Highest = 4
	}
}
