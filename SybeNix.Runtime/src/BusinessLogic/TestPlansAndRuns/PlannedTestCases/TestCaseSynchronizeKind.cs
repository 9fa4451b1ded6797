using System;
using SybeNix.Runtime.Code.Localization;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
    /// <summary>
    /// Beschreibt einen Synchronisationstyp (d.h. was soll synchronisiert werden?)
    /// </summary>
    public enum TestCaseSynchronizeKind
    {
        /// <summary>
        /// Es werden nur die Attribute synchronisiert, nicht aber die Testdurchläufe
        /// </summary>
        [LocalizableDescription("SR_TestCaseSynchronizeKind_OnlyTemplate", typeof(SybeNix.Runtime.Properties.Resources))]
        OnlyTemplate,
        /// <summary>
        /// Es werden nur die Testdurchläufe synchronisiert, nicht aber die Attribute
        /// </summary>
        [LocalizableDescription("SR_TestCaseSynchronizeKind_OnlyTestRuns", typeof(SybeNix.Runtime.Properties.Resources))]
        OnlyTestRuns,
        /// <summary>
        /// Es werden alle Attribute und auch alle Testdruchläufe synchronisiert
        /// </summary>
        [LocalizableDescription("SR_TestCaseSynchronizeKind_All", typeof(SybeNix.Runtime.Properties.Resources))]
        All
    }
}
