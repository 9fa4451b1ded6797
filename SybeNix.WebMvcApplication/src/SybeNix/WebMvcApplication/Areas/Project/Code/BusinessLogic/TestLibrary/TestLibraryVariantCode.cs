/*
 * Result codes for test library variant operations: permission and feature checks, limits and
 * uniqueness of variants and value combinations, references, and a group for quick rows, fields
 * and style.
 */
using Microsoft.AspNetCore.Localization;
using System.Linq.Expressions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    public enum TestLibraryVariantCode
    {
        Succeeded,
        Denied,
        VariantsDisabled,
        TooManyVariants,
        MultiplePrimaryVariants,
        DuplicateVariantId,
        VariantNotFound,
        ValueNotFound,
        MultipleValuesPerGroup,
        DuplicateCombination,
        Referenced,
        NotQuick,
        QuickStyleMissing,
        QuickRowNotFound,
        QuickFieldNotFound,
        DuplicateQuickRowId,
        DuplicateQuickFieldId,
        TooManyQuickRows,
        /// <summary>
        /// Success is an alias for Succeeded at value 0, not a separate code.
        /// </summary>
        Success = Succeeded
    }
}
