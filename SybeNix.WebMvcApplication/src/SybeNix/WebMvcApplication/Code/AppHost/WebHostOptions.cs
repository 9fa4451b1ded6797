/*
 * Host options for the web host, bound to the host passed in.
 */
using Ralvenor.VoyagerLibrary.Logging;
using SybeNix.Runtime.Code.AppHost;

namespace SybeNix.WebMvcApplication.Code.AppHost
{
    public class WebHostOptions : RuntimeAppBaseHostOptions
    {
        public WebHostOptions(RuntimeAppBaseHost host) : base(host)
        {
        }
    }
}
