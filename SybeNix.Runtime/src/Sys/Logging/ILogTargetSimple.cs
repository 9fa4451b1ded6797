/*
 * Minimal log sink for plain messages, errors and warnings.
 */
namespace SybeNix.Runtime.Code.Sys.Logging
{
	public interface ILogTargetSimple
	{
		void Log(string text);
		void LogError(string text);
		void LogWarning(string text);
	}
}
