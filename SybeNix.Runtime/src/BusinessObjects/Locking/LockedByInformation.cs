/*
 * Records who holds an item lock: its state, the user, a computer identifier and when it was
 * taken. The two shorter constructors stamp the current local time and, inside a web request with
 * a session, store the session ID instead of the machine name.
 */
using System;
using System.Web;

namespace SybeNix.Runtime.Code.BusinessObjects.Locking {
	#region LockedByInformation
	public class LockedByInformation {
		public LockedByInformation() {
			ComputerName = GetMachineNameOrSessionID();
			LockTime = DateTime.Now;
		}

		public LockedByInformation(ItemLockState lockState, string userName) {
			LockState = lockState;
			UserName = userName;
			ComputerName = GetMachineNameOrSessionID();
			LockTime = DateTime.Now;
		}

		/// <summary>
		/// Takes every value as given, with nothing derived from the current request or clock.
		/// </summary>
		public LockedByInformation(ItemLockState lockState, string computerName, string userName, DateTime lockTime) {
			LockState = lockState;
			ComputerName = computerName;
			UserName = userName;
			LockTime = lockTime;
		}

		public ItemLockState LockState { get; private set; }
		public string ComputerName { get; private set; }
		public string UserName { get; private set; }
		public DateTime LockTime { get; private set; }

		private string GetMachineNameOrSessionID() {
			return ((HttpContext.Current != null) && (HttpContext.Current.Session != null) ? HttpContext.Current.Session.SessionID : Environment.MachineName);
		}
	}
	#endregion
}
