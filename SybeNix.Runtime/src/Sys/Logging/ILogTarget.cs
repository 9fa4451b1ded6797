/*
 * Log targets that add LogLevel overloads and a write-only AutoBreak; ILogTargetAdvanced also adds
 * AlertWarning.
 */
namespace SybeNix.Runtime.Code.Sys.Logging
{
	public interface ILogTarget : ILogTargetSimple
	{
		bool AutoBreak { set; }

		void Log(LogLevel level, string text);
		void LogError(LogLevel level, string text);
		void LogWarning(LogLevel level, string text);
	}

	public interface ILogTargetAdvanced : ILogTarget
	{
		void AlertWarning(string text);
	}
}
