/*
 * Holds the settings a package copy reads: the clone mode, which defaults to copying only failed
 * test cases, optional run dates and a new name.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers {

	public class TestContainerPackageCopyOptions {

		public TestContainerPackageCopyOptions() {
			this.CloneMode = TestRuns.TestRunCloneMode.CloneOnlyFailedTestCases;
		}

		public TestRuns.TestRunCloneMode CloneMode { get; set; }

		public DateTime? StartDate { get; set; }

		public DateTime? EndDate { get; set; }

		public string NewElementName { get; set; }

	}

}
