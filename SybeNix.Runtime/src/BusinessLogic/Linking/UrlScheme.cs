namespace SybeNix.Runtime.Code.BusinessLogic.Linking
{
    /// <summary>
    /// The URL scheme of links to project elements that the desktop client opens; the web server
    /// redirects to such links from "~/garravio/…".
    /// </summary>
    public static class UrlScheme
    {
        public const string Scheme = "garravio://";
    }
}
