/*
 * Read-only flag that reports whether cancellation is wanted.
 */
namespace SybeNix.Runtime.Code.ThreadPooling
{
	public interface IAsynchronousCancel
	{
		bool WantCancel { get; }
	}
}
