/*
 * Pairs an absolute URL with a local file path.
 */
namespace SybeNix.Main.HttpWebServer;

internal class UrlMapInfo
{
	public string AbsoluteUrl { get; set; }
	public string LocalFilePath { get; set; }
}
