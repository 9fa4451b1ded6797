using System;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases
{
	/// <summary>
	/// Defines properties common to simple result items.
	/// </summary>
	public interface ISimpleResultItem
	{
		#region Properties (12)

		/// <summary>
		/// ID.
		/// </summary>
		int ID { get; }

		/// <summary>
		/// Description.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// TestResultID.
		/// </summary>
		int TestResultID { get; }

		/// <summary>
		/// TestResult.
		/// </summary>
		TestResult TestResult { get; }


		/// <summary>
		/// Duration
		/// </summary>
		TimeSpan Duration { get; }

		/// <summary>
		/// The date at which this result was finished.
		/// </summary>
		DateTime DateFinished { get; }

		/// <summary>
		/// Start date.
		/// </summary>
		DateTime DateStarted { get; }


		/// <summary>
		/// Used to get the user. May be null, e.g. in case of errors
		/// or removed users.
		/// </summary>
		User UserModified { get; }


		/// <summary>
		/// Get's the "real" resultitem. In case of an imported object, this will return
		/// the native source item the import was calculated from. Will never be null.
		/// </summary>
		PlannedTestCaseResultItem RealResultItem { get; }


		/// <summary>
		/// Gets the planned test case's testcase ID.
		/// </summary>
		int TestCaseID { get; }

		/// <summary>
		/// Gets the planned test case's testcase's variant ID.
		/// </summary>
		int TestCaseVariantID { get; }

		/// <summary>
		/// Gets the date that should be relevant while cumulating with another dataset, preferably a run.
		/// </summary>
		/// <remarks>
		/// Uses: Latest testcase by user via runs or plans.
		/// </remarks>
		DateTime CumulationRelevantDate { get; }
		#endregion Properties


	}
}
