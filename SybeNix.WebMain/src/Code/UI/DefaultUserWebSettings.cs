namespace SybeNix.WebMain.Code.UI
{
    using Ralvenor.VoyagerLibrary.Core.Common;

    /// <summary>
    /// Web-Setting "Bekannten" Keys.
    /// </summary>
    public static class KnownUserWebSettingKeys
    {
        /// <summary>
        /// Gets the elements per page.
        /// </summary>
        /// <value>
        /// The elements per page.
        /// </value>
        public static string ElementsPerPage { get { return "ElementsPerPage"; } }

        /// <summary>
        /// Gets a value indicating whether [enable grid customizing].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enable grid customizing]; otherwise, <c>false</c>.
        /// </value>
        public static string EnableGridCustomizing { get { return "EnableGridCustomizing"; } }

        /// <summary>
        /// Gets a value indicating whether [show grid filter row].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show grid filter row]; otherwise, <c>false</c>.
        /// </value>
        public static string ShowGridFilterRow { get { return "ShowGridFilterRow"; } }
    }

    /// <summary>
    /// Defaults für "Bekannten" user Web-Settings Werten.
    /// </summary>
    public static class DefaultKnownUserSettingValues
    {
        /// <summary>
        /// Gets the elements per page.
        /// </summary>
        /// <value>
        /// The elements per page.
        /// </value>
        public static int ElementsPerPage
        {
            get
            {
                return 15;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [enable grid customizing].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enable grid customizing]; otherwise, <c>false</c>.
        /// </value>
        public static bool EnableGridCustomizing
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [show grid filter row].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show grid filter row]; otherwise, <c>false</c>.
        /// </value>
        public static bool ShowGridFilterRow
        {
            get
            {
                return false;
            }
        }

    }
}
