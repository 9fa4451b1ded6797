// Stand-in for the licence-key decoder: no key decodes, so there is never a valid licence.
namespace SybeNix.LicensingV05
{
	public sealed class LicenseKeyContent
	{
		public int MaxUsers { get; set; }
		public DateTime LicenseExpireDate { get; set; }
		public Dictionary<string, string> AdditionalValues { get; set; }
	}

	public static class LicensingManager
	{
		/// <summary>Refuses every key: the result is always null.</summary>
		public static LicenseKeyContent ExtractLicenseKey(string licenseKey, bool throwOnError) => null;

		public static bool IsLicenseKeyValid(string licenseKey) => false;
	}
}
