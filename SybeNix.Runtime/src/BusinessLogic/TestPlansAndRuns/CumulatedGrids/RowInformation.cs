/*
 * Holds display data for one grid row (image key, color, result item) plus an optional weak
 * double-click event.
 */
using System;
using System.Drawing;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.Sys.Events;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;

public class RowInformation
	{
		public string ImageKey { get; set; }
		public Color Color { get; set; }
		public ISimpleResultItem ResultItem { get; set; }

		private FastSmartWeakEvent<EventHandler<EventArgs>> _doubleClick;

		public bool HasDoubleClickHandler => _doubleClick != null;

		/// <summary>
		/// The event object is created on the first read of DoubleClick, so HasDoubleClickHandler
		/// turns true then, whether or not a handler is added.
		/// </summary>
		public FastSmartWeakEvent<EventHandler<EventArgs>> DoubleClick => _doubleClick
		                                                                  ?? (_doubleClick =
			                                                                  new
				                                                                  FastSmartWeakEvent<EventHandler<EventArgs
				                                                                  >>());

		public void RaiseDoubleClickEvent()
			{
			// If DoubleClick was never read, nothing is raised.
			_doubleClick?.Raise(this, EventArgs.Empty);
			}
		}
