using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization
{
    /// <summary>
    /// Stellt dependency-freie Zugriffe auf die generierten Test-Matrix-Ressourcen
    /// bereit.
    /// </summary>
    public static class TestDataMatrixLocalization
    {
        /// <summary>
        /// The base name must match the embedded TestDataMatrixRes resources, or every Get call
        /// throws instead of falling back.
        /// </summary>
        private static readonly ResourceManager Resources = new(
            "SybeNix.WebMvcApplication.Localization.TestDataMatrixRes",
            typeof(TestDataMatrixLocalization).Assembly);

        /// <summary>
        /// Liefert eine lokalisierte Oberflächenzeichenfolge für die aktuelle
        /// Anzeigekultur oder ersatzweise den Text für "Unknown".
        /// </summary>
        public static string Get(string key)
        {
            // A missing key falls back to the "Unknown" text; if that key is also missing, null is
            // returned.
            return Resources.GetString(key, CultureInfo.CurrentUICulture)
                ?? Resources.GetString("Unknown", CultureInfo.CurrentUICulture);
        }
    }
}
