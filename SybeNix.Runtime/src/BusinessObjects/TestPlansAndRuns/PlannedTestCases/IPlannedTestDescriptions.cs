using System;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using System.Xml.Serialization;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases
{
	/// <summary>
	/// Minimal interface needed for planned test descriptions.
	/// </summary>
	public interface IPlannedTestDescriptions: ITitle, IAttachmentAware, ISimpleAttachmentAware
	{
		#region Properties (14)

		/// <summary>
		/// Planned Test Unit visual path.
		/// </summary>
		string PlannedTestUnitVisualPath { get; }

		/// <summary>
		/// Effective description from testcases.
		/// </summary>
		string EffectiveTestCaseDescription { get;}

		/// <summary>
		/// Effective test step description from testcases.
		/// </summary>
		string EffectiveTestCaseTestStepsDescription { get; }

		/// <summary>
		/// Effective prerequisites description from testcases.
		/// </summary>
		string EffectiveTestCasePrerequisitesDescription { get; }

		/// <summary>
		/// Effective expected results from testcases.
		/// </summary>
		string EffectiveTestCaseExpectedResultsDescription { get; }

		/// <summary>
		/// Whether or not the EffectiveTestCaseDescription is empty.
		/// </summary>
		bool IsEffectiveTestCaseDescriptionEmpty { get;}

		/// <summary>
		/// Whether or not the EffectiveTestCaseTestStepsDescription is empty.
		/// </summary>
		bool IsEffectiveTestCaseTestStepsDescriptionEmpty { get; }

		/// <summary>
		/// Whether or not the EffectiveTestCasePrerequisitesDescription is empty.
		/// </summary>
		bool IsEffectiveTestCasePrerequisitesDescriptionEmpty { get; }

		/// <summary>
		/// Whether or not the EffectiveTestCaseExpectedResultsDescription is empty.
		/// </summary>
		bool IsEffectiveTestCaseExpectedResultsDescriptionEmpty { get; }


		/// <summary>
		/// Effective estimated duration from test case.
		/// </summary>
		TimeSpan EffectiveTestCaseEstimatedDuration { get; }
		#endregion Properties

		#region Methods (4)

		/// <summary>
		/// Effective description from testcases.
		/// </summary>
		/// <param name="expandImagePaths">If ture, expand image path.</param>
		/// <returns>String to set.</returns>
		string GetEffectiveTestCaseDescription(bool expandImagePaths);

		/// <summary>
		/// Effective test step description from testcases.
		/// </summary>
		/// <param name="expandImagePaths">If ture, expand image path.</param>
		/// <returns>String to set.</returns>
		string GetEffectiveTestCaseTestStepsDescription (bool expandImagePaths);

		/// <summary>
		/// Effective prerequisites description from testcases.
		/// </summary>
		/// <param name="expandImagePaths">If ture, expand image path.</param>
		/// <returns>String to set.</returns>
		string GetEffectiveTestCasePrerequisitesDescription (bool expandImagePaths);

		/// <summary>
		/// Effective expected results from testcases.
		/// </summary>
		/// <param name="expandImagePaths">If ture, expand image path.</param>
		/// <returns>String to set.</returns>
		string GetEffectiveTestCaseExpectedResultsDescription (bool expandImagePaths);
		#endregion Methods
	}
}
