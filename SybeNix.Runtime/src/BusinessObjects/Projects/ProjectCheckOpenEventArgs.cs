/*
 * Carries two read-only flags fixed at construction and a writable Success property that event
 * handlers set to report the outcome.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessObjects.Projects
{
	public class ProjectCheckOpenEventArgs : EventArgs
	{
		private readonly bool _alert;
		private readonly bool _select;

		public ProjectCheckOpenEventArgs( bool alert, bool select )
		{
			_alert = alert;
			_select = select;
		}

		public bool Alert
		{
			get { return _alert; }
		}

		public bool Select
		{
			get { return _select; }
		}

		public bool Success { get; set; }
	}
}
