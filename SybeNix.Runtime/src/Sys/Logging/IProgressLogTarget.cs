/*
 * Advanced log target that also takes progress text, holds an IProgressLogTargetUser and offers
 * CheckAsyncStopProcessing.
 */
namespace SybeNix.Runtime.Code.Sys.Logging
{
	public interface IProgressLogTarget : ILogTargetAdvanced
	{
		IProgressLogTargetUser User { get; set; }

		void CheckAsyncStopProcessing();

		void SetProgressText(string text);
		void SetCompleteProgressText(string text);
	}
}
