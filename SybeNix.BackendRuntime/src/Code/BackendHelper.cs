using System;
using System.Linq;
using System.Configuration;


namespace SybeNix.BackendRuntime.Code {
	static public class BackendHelper {

		/// <summary>
		/// Placeholder and URL rewriting both fall back to this address when the
		/// alternativeBackendBaseUrl app setting is missing or empty.
		/// </summary>
		private const string DefaultBackendBaseUrl = "https://www.backend-modules.example/modules/4.0/Backend";

		/// <summary>
		/// Es wird der Platzhalter "{DispatchUrl}" expandiert.
		/// Weiter der Platzhalter {BackendBaseUrl}
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static string ExpandDispatchUrlPlaceholder(string text) {
			if (!string.IsNullOrEmpty(text)) {
				// {DispatchUrl} is replaced first, so its expansion, which already holds the base
				// URL, is never scanned again for {BackendBaseUrl}.
				return text.Replace("{DispatchUrl}", dispatchUrl).Replace("{BackendBaseUrl}", BaseUrl);
			}
			return text;
		}

		public static string ReplaceDefaultBackendUrl(string url) {

			//Aktuell wird nur die URL des Default Backend ersetzt. Falls also mehrerer Backends
			//konfiguriert werden sollen, muss hier noch eine Menge dazu entwickelt werden. Ein entsprechendes Mapping wäre
			//hier noch das "Beste", welches dann (assoziativ) auch den DataSets dienlich ist.
			if (string.IsNullOrEmpty(url) || !url.Contains(BackendHelper.DefaultBackendBaseUrl)) {
				// Null or empty input goes through unchanged, and so does any URL that does not
				// contain the default base address.
				return coreReplaceRegEx(url);
			}

			// Every occurrence of the default base address is swapped for the configured one,
			// which has no trailing slash.
			return coreReplaceRegEx( url.Replace(BackendHelper.DefaultBackendBaseUrl, BaseUrl) );
		}

		private static string coreReplaceRegEx(string url) {
			return url;
		}


		public static string BaseUrl {
			get {
				var backendUrl = ConfigurationManager.AppSettings["alternativeBackendBaseUrl"];
				// The setting is read on every access, and trailing slashes are trimmed so callers
				// can append "/Dispatch.aspx" without doubling the slash.
				return (string.IsNullOrEmpty(backendUrl) ? DefaultBackendBaseUrl : backendUrl ).TrimEnd('/');
			}
		}

		/// <summary>
		/// Gibt die Url für den Dispatch zurück
		/// </summary>
		/// <returns></returns>
		private static string dispatchUrl {
			get { 
				return BaseUrl + @"/Dispatch.aspx";
			}
		}
	}
}
