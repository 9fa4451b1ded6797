/*
 * Holds PlannedTestCaseVariant objects on the shared DB collection base. The constructor that
 * takes an existing sequence sorts the copied items, while the parameterless one starts empty and
 * sorts nothing.
 */
using System.Collections.Generic;
using System.Resources;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.Base;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases
{
    /// <summary>
    ///     Collection of <see cref="PlannedTestCaseVariant" />s.
    /// </summary>
    public class PlannedTestCaseVariantCollection : DBObjectCollectionBase<PlannedTestCaseVariant>
    {
        public PlannedTestCaseVariantCollection()
        {
        }

        public PlannedTestCaseVariantCollection(IEnumerable<PlannedTestCaseVariant> collection)
            : base(collection)
        {
            Sort();
        }
    }
}
