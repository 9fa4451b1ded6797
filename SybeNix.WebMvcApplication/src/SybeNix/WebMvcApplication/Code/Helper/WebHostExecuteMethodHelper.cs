using SybeNix.RuntimeBase.UI.Abstraction;

namespace SybeNix.WebMvcApplication.Code.Helper
{
	/// <summary>
	/// Normalisiert typed Argumente für SybeNix-Web-Host-Methoden ohne Logging-Abhängigkeit.
	/// </summary>
	public static class WebHostExecuteMethodHelper
    {
		/// <summary>
		/// Normalisiert URL-Argumente und erweitert relative Target-URLs.
		/// </summary>
		/// <param name="arguments">Bisherige Methodenargumente.</param>
		/// <returns>URL für die zurückzugebende Online-Command-Instanz.</returns>
		public static string CreateOnlineCommandUrl(object[] arguments)
        {
            // A missing or non-string first argument becomes an empty string, not an exception.
            var targetUrl = GetRequiredStringArgument(arguments, 0);
            var command = OnlineCommandUrlHelper.CreateOnlineCommandUrl(targetUrl);
            return command;
        }

		/// <summary>
		/// Erstellt den typed Request für eine Texteingabe.
		/// </summary>
		/// <param name="arguments">Bisherige Methodenargumente.</param>
		/// <returns>Web-Host-Text-Box-Request.</returns>
		public static WebHostTextBoxRequest CreateTextBoxRequest(object[] arguments)
        {
            return new WebHostTextBoxRequest(GetRequiredStringArgument(arguments, 0), GetOptionalStringArgument(arguments, 1));
        }

        /// <summary>
        /// Never returns null: a short array, a null entry or a non-string value all yield an empty
        /// string.
        /// </summary>
        private static string GetRequiredStringArgument(object[] arguments, int index)
		{
			return arguments.Length > index ? arguments[index] as string ?? string.Empty : string.Empty;
		}

		/// <summary>
		/// Unlike the required variant, a missing or non-string value stays null so an absent
		/// caption is distinguishable from an empty one.
		/// </summary>
		private static string? GetOptionalStringArgument(object[] arguments, int index)
		{
			return arguments.Length > index ? arguments[index] as string : null;
		}
	}

	/// <summary>
	/// Typed Request für eine einzeilige Texteingabe im Web-Host.
	/// </summary>
	public sealed class WebHostTextBoxRequest(string text, string? caption)
	{
		/// <summary>
		/// Frage- oder Hinweistext.
		/// </summary>
		public string Text { get; } = text;

		/// <summary>
		/// Optionaler Fenstertitel.
		/// </summary>
		public string? Caption { get; } = caption;
	}
}
