/*
 * Tells whether the output window stays open at the end.
 */
namespace SybeNix.Runtime.Code.Sys.Logging
{
	public interface IProgressLogTargetUser
	{
		bool KeepOutputWindowOpenAtEnd { get; }
	}
}
