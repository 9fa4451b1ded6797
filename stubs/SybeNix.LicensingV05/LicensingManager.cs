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

		/// <summary>
		/// This machine's identifier: a hash of the machine name, the same on every start.
		/// </summary>
		public static string GetPcid()
		{
			using var sha = System.Security.Cryptography.SHA256.Create();
			var hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName.ToUpperInvariant()));
			return BitConverter.ToString(hash, 0, 8).Replace("-", string.Empty);
		}
	}
}
