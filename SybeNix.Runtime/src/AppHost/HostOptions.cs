/*
 * Abstract base for host settings, tied to one Host, that reads options from two stores.
 * Support-option display comes only from application settings. The export-opening flag is a
 * persisted user value, with true passed as its fallback. Startup behaviour is a persisted integer
 * whose fallback is itself read from application settings.
 */
using SybeNix.RuntimeBase.Code.Config;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using SybeNix.Runtime.Code.AppHost.SettingProperties;

namespace SybeNix.Runtime.Code.AppHost {
	public abstract class HostOptions {
		private const string Prefix = "HostOptions.";
		
		protected HostOptions(Host host) {
			Host = host;
		}

		public Host Host {
			get; private set;
		}

		public virtual HostOptionsPropertyGridProvider PropertyGridProvider {
			get {
				// A new provider wrapping this instance is built on every read, so callers share
				// no provider state.
				return new HostOptionsPropertyGridProvider(this);
			}
		}

		public bool WantDisplaySupportOptionsOnForms {
			get {
				return Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(
					FlexibleConfigurationManager.AppSettings["enableSupportOptionsOnForms"], true);
			}
		}

		public bool OpenExportDocumentsAfterExporting {
			get {
				return Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(
					Ralvenor.VoyagerLibrary.Tools.Storage.PersistanceHelper.RestoreValue("HostOptions.OpenExportDocumentsAfterExporting"), true);
			}
			set {
				Ralvenor.VoyagerLibrary.Tools.Storage.PersistanceHelper.SaveValue("HostOptions.OpenExportDocumentsAfterExporting", value);
			}
		}

		public StartupBehaviour StartupBehaviour {
			get {
				// A persisted value wins. Otherwise the configured value is used, and 2 if that is
				// also absent or unconvertible.
				int @default = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToInt32(
					FlexibleConfigurationManager.AppSettings["HostOptions.StartupBehaviour"], 2);
				return ((StartupBehaviour)
					(Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("HostOptions.StartupBehaviour", @default), @default)
					));
			}
			set {
				// The value is stored as an int so that the getter's ToInt32 can read it back.
				PersistanceHelper.SaveValue("HostOptions.StartupBehaviour", ((int)(value)));
			}
		}
	}
}
