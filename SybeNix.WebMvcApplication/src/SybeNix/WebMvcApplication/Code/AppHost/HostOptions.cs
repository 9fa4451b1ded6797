/*
 * Web host options that add nothing to the base and only pass the host on.
 */
using SybeNix.Runtime.Code.AppHost;

namespace SybeNix.WebMvcApplication.Code.AppHost
{
    public class HostOptions : Runtime.Code.AppHost.HostOptions
    {
        public HostOptions(Runtime.Code.AppHost.Host host) : base(host)
        {
        }
    }
}
