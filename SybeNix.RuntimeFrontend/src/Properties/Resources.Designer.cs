namespace SybeNix.RuntimeFrontend.Properties
{
	// Strongly typed access to Resources.resx (only the entries the code names).
	internal static class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ??= new global::System.Resources.ResourceManager("SybeNix.RuntimeFrontend.Properties.Resources", typeof(Resources).Assembly);

		internal static global::System.Globalization.CultureInfo Culture { get; set; }

		internal static string ErrorCallingBackend => ResourceManager.GetString("ErrorCallingBackend", Culture);
	}
}
