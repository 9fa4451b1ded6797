/*
 * Gets the system web proxy and retries once when the call throws NullReferenceException or
 * DllNotFoundException.
 */
using System;
using System.Net;

namespace SybeNix.Runtime.Code.Http;

public static class WebProxyHelper
{
    public static IWebProxy SafeGetSystemWebProxy()
    {
        try
        {
            return WebRequest.GetSystemWebProxy();
        }
        catch (NullReferenceException)
        {
            // A second failure of either kind returns null, so callers must accept a null proxy;
            // any other exception type propagates.
            try
            {
                return WebRequest.GetSystemWebProxy();
            }
            catch (NullReferenceException)
            {
                return null;
            }
            catch (DllNotFoundException)
            {
                return null;
            }
        }
        catch (DllNotFoundException)
        {
            try
            {
                return WebRequest.GetSystemWebProxy();
            }
            catch (NullReferenceException)
            {
                return null;
            }
            catch (DllNotFoundException)
            {
                return null;
            }
        }
    }
}
