/*
 * Stores host-level user options through PersistanceHelper under keys prefixed with
 * "HostOptions.". Each get reads the stored value and each set writes it, so the object itself
 * keeps only its host. PropertyGridProvider wraps this instance in a new
 * HostOptionsPropertyGridProvider on each access, and that wrapper's properties forward here.
 */
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.Runtime.Code.AppHost.SettingProperties;

namespace SybeNix.Runtime.Code.AppHost
{
    public abstract class RuntimeAppBaseHostOptions
    {
        protected RuntimeAppBaseHostOptions(RuntimeAppBaseHost host)
        {
            Host = host;
        }

        public RuntimeAppBaseHost Host { get; }
        public HostOptionsPropertyGridProvider PropertyGridProvider => new HostOptionsPropertyGridProvider(this);

        #region Prefix
        /// <summary>
        /// Both option keys are built from this prefix, so changing it leaves values saved under
        /// the old keys unread.
        /// </summary>
        private const string Prefix = "HostOptions.";
        #endregion

        #region OpenExportDocumentsAfterExporting
        public bool OpenExportDocumentsAfterExporting
        {
            get
            {
                return ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue(Prefix + "OpenExportDocumentsAfterExporting"), true);
            }

            set
            {
                PersistanceHelper.SaveValue(Prefix + "OpenExportDocumentsAfterExporting", value);
            }
        }
        #endregion

        #region StartupBehaviour
        public StartupBehaviour StartupBehaviour
        {
            get
            {
                // The fallback is the app-settings entry under the same key, or ShowStartupCenter
                // (2) if there is none; that fallback then also serves as the default for the
                // restored value.
                var defaultValue = ConvertHelper.ToInt32(SybeNix.RuntimeBase.Code.Config.FlexibleConfigurationManager.AppSettings[Prefix + "StartupBehaviour"],
                    (int)StartupBehaviour.ShowStartupCenter);
                return (StartupBehaviour)ConvertHelper.ToInt32(PersistanceHelper.RestoreValue(Prefix + "StartupBehaviour", defaultValue), defaultValue);
            }

            set
            {
                PersistanceHelper.SaveValue(Prefix + "StartupBehaviour", (int)value);
            }
        }
        #endregion
    }
}
