using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.RuntimeBase.Code.Config;

namespace SybeNix.Runtime.Code.Helper
{
    public static class LegacyTfsSettingsHelper
    {
		/// <summary>
		/// A missing or unparseable legacyTfs.enabled setting yields false.
		/// </summary>
		public static bool IsEnabled
		{
			get { return ConvertHelper.ToBoolean(FlexibleConfigurationManager.AppSettings["legacyTfs.enabled"], false); }
		}
	}
}
