using System;
using System.Net;

namespace SybeNix.RuntimeFrontend.Helper;

/// <summary>
/// A web client that waits longer than the default 100 seconds, since backend calls such as
/// loading a large project can take minutes, and that accepts compressed responses.
/// </summary>
internal sealed class WebClientEnhanced : WebClient
{
    public TimeSpan Timeout { get; set; } = TimeSpan.FromMinutes(10);

    protected override WebRequest GetWebRequest(Uri address)
    {
        var request = base.GetWebRequest(address);
        request.Timeout = (int)Timeout.TotalMilliseconds;
        if (request is HttpWebRequest httpRequest)
        {
            httpRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        }
        return request;
    }
}
