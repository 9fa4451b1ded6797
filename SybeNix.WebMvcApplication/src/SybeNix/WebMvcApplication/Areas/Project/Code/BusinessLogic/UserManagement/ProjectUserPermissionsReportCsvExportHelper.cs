/*
 * Builds the CSV text for the permissions report in one StringBuilder and hands it to
 * CsvExportHelper.ToUtf8WithBom for encoding. The users section comes first, then a blank line,
 * then the user groups section. Each section always writes its title row and label header row.
 * Data rows read their source columns by fixed name through Value, so a missing column or null
 * cell becomes an empty field rather than an error.
 */
using System.Data;
using System.Text;

using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement
{
    /// <summary>
    /// Produces the user permissions report as a compact spreadsheet-friendly CSV document.
    /// </summary>
    public static class ProjectUserPermissionsReportCsvExportHelper
    {
        /// <summary>
        /// Creates UTF-8 CSV bytes containing both user summary tables.
        /// </summary>
        /// <param name="dataSet">Permissions report dataset.</param>
        /// <param name="labels">Localized export headings.</param>
        /// <returns>UTF-8 CSV bytes with BOM for spreadsheet compatibility.</returns>
        public static byte[] CreateCsv(DataSet dataSet, ProjectUserPermissionsReportCsvExportLabels labels)
        {
            StringBuilder builder = new StringBuilder();
            AppendUsers(builder, dataSet.Tables["user"], labels);
            // The empty line keeps the two sections apart, so spreadsheet tools show them as
            // separate blocks.
            builder.AppendLine();
            AppendUserGroups(builder, dataSet.Tables["usergroup"], labels);
            return CsvExportHelper.ToUtf8WithBom(builder.ToString());
        }

        private static void AppendUsers(StringBuilder builder, DataTable table, ProjectUserPermissionsReportCsvExportLabels labels)
        {
            CsvExportHelper.AppendRow(builder, labels.UsersTitle);
            CsvExportHelper.AppendRow(builder, labels.Name, labels.IsActive, labels.LastLogin, labels.Groups);
            // When the dataset has no such table, the section still gets its title and header rows
            // but no data rows.
            if (table == null)
                return;

            foreach (DataRow row in table.Rows)
                CsvExportHelper.AppendRow(builder, Value(row, "Name"), Value(row, "IsActive"), Value(row, "LastLogin"), Value(row, "Groups"));
        }

        private static void AppendUserGroups(StringBuilder builder, DataTable table, ProjectUserPermissionsReportCsvExportLabels labels)
        {
            CsvExportHelper.AppendRow(builder, labels.UserGroupsTitle);
            CsvExportHelper.AppendRow(builder, labels.Name, labels.IsActive, labels.Role);
            if (table == null)
                return;

            foreach (DataRow row in table.Rows)
                CsvExportHelper.AppendRow(builder, Value(row, "Name"), Value(row, "IsActive"), Value(row, "Role"));
        }

        private static string Value(DataRow row, string columnName)
        {
            if (!row.Table.Columns.Contains(columnName))
                return string.Empty;

            // A DBNull cell converts to empty text through ToString, so database nulls and missing
            // columns give the same empty field.
            return row[columnName]?.ToString() ?? string.Empty;
        }
    }
}
