/*
 * Signature for handlers told of an exception, given its sender and arguments.
 */
namespace SybeNix.Runtime.Code.App
{
    public delegate void ExceptionOccurredEventHandler(object sender, ExceptionOccurredEventArgs args);
}
