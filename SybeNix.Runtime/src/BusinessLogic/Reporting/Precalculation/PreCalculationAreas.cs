/*
 * Flags that name the areas precalculation covers. Each area has its own bit, so areas combine
 * with |.
 */
using System;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation
{
    [Flags]
    public enum PreCalculationAreas
    {
        None = 0,

        [LocalizableDescription("SR_PreCalculationArea_Quantities", typeof(Resources))]
        Quantities = 1 << 0,

        [LocalizableDescription("SR_PreCalculationArea_HierarchyPath", typeof(Resources))]
        HierarchyPath = 1 << 1,

        /// <summary>
        /// GeneralPurpose has no localized description, unlike the other areas.
        /// </summary>
        GeneralPurpose = 1 << 2,

        [LocalizableDescription("SR_PreCalculationArea_Items", typeof(Resources))]
        Items = 1 << 3,

        /// <summary>
        /// For example, Quantities | Items is 1 | 8 = 9. None is 0, which HasFlag reports as set
        /// for any value.
        /// </summary>
        [LocalizableDescription("SR_PreCalculationArea_QuickTestCaseResults", typeof(Resources))]
        QuickTestCases = 1 << 4,
    }
}
