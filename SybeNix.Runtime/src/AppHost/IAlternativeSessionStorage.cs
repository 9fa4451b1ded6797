/*
 * Contract for getting and setting the RuntimeAppBaseHost of the current session.
 */
namespace SybeNix.Runtime.Code.AppHost
{
    public interface IAlternativeSessionStorage
    {
        RuntimeAppBaseHost GetHostInstance();
        void SetHostInstance(RuntimeAppBaseHost host);
    }
}
