// Stand-in for the licence-key decoder: no key decodes, so no application is ever licensed.
namespace SybeNix.LicensingV04.Code.Licensing
{
	public enum ApplicationID
	{
		SybeNixWebServer,
		SybeNixTfsClientPlugin,
		SybeNixWindowsClient,
	}

	public sealed class LicenseKeyer
	{
		public void Initialize(string licenseName, string licenseKey)
		{
		}

		public int NumericValue => 0;

		public bool ApplicationIsLicensed(ApplicationID application) => false;
	}
}
