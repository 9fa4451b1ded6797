/*
 * Serializable holder of environment details. When an instance is constructed, its field
 * initializers capture the OS version, the runtime version and the current culture and UI culture
 * LCIDs. All other properties start at their defaults until a caller sets them, and setters let
 * captured values be overwritten.
 */
using System;
using System.Globalization;

using SybeNix.BackendRuntime;

namespace SybeNix.BackendRuntime.Code {
	[Serializable]
	public class SafeApplicationEnvironmentInformation {
		/// <summary>
		/// These values come from the thread that constructs the instance, at the time it is
		/// constructed.
		/// </summary>
		private string _os = Environment.OSVersion.VersionString;
		private string _netVersion = Environment.Version.ToString();
		private int _currentCultureLCID = CultureInfo.CurrentCulture.LCID;
		private int _currentUICultureLCID = CultureInfo.CurrentUICulture.LCID;

		public string NetVersion {
			get { return _netVersion; }
			set { _netVersion = value; }
		}

		public string OS {
			get { return _os; }
			set { _os = value; }
		}

		public string UsedUILanguage3 {
			get;
			set;
		}

		public DateTime VersionDate {
			get;
			set;
		}

		public string VersionNo {
			get;
			set;
		}

		public string LicenseKey {
			get;
			set;
		}
		public string LicenseName {
			get;
			set;
		}
		public string PCID {
			get;
			set;
		}

		public int CurrentCultureLCID {
			get { return _currentCultureLCID; }
			set { _currentCultureLCID = value; }
		}

		public int CurrentUICultureLCID {
			get { return _currentUICultureLCID; }
			set { _currentUICultureLCID = value; }
		}
	}
}
