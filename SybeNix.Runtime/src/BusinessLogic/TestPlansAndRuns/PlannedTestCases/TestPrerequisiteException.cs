/*
 * A prerequisite failure exception; because it derives from InvalidOperationException, handlers
 * that catch that base type also catch it.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
    public sealed class TestPrerequisiteException : InvalidOperationException
    {
        public TestPrerequisiteException(string message) : base(message)
        {
        }

        public TestPrerequisiteException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
