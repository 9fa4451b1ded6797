/*
 * Private enum nested in the static partial reader, choosing which vendor's row metadata applies,
 * if any.
 */
using DevExpress.Spreadsheet;
using Gherkin;
using System.Text.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationPackageReader
{
    private enum RowMetadata
    {
        /// <summary>
        /// First member, so it is the enum's default (zero) value.
        /// </summary>
        None,

        TestRail,

        Jira,

        Qase,
    }
}
