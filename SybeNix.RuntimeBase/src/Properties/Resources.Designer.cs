namespace SybeNix.RuntimeBase.Properties
{
	// Strongly typed access to Resources.resx (only the entries the code names).
	internal static class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ??= new global::System.Resources.ResourceManager("SybeNix.RuntimeBase.Properties.Resources", typeof(Resources).Assembly);

		internal static global::System.Globalization.CultureInfo Culture { get; set; }

		internal static string TriedFileOpTooOften => ResourceManager.GetString("TriedFileOpTooOften", Culture);
		internal static string PageCountFooter => ResourceManager.GetString("PageCountFooter", Culture);
		internal static string NotApplicable => ResourceManager.GetString("NotApplicable", Culture);
		internal static string FileSizeBytes => ResourceManager.GetString("FileSizeBytes", Culture);
		internal static string AgoFormat => ResourceManager.GetString("AgoFormat", Culture);
		internal static string AgoJustNow => ResourceManager.GetString("AgoJustNow", Culture);
		internal static string AgoMinutes => ResourceManager.GetString("AgoMinutes", Culture);
		internal static string AgoHours => ResourceManager.GetString("AgoHours", Culture);
		internal static string AgoDays => ResourceManager.GetString("AgoDays", Culture);
	}
}
