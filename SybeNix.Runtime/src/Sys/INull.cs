/*
 * Lets an object report through IsNull that it is a null object.
 */
namespace SybeNix.Runtime.Code.Sys
{
	public interface INull
	{
		bool IsNull { get; }
	}
}
