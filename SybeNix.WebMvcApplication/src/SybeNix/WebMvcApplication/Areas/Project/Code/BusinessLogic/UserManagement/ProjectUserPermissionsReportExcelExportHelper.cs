/*
 * Copies the users and user groups tables from the report dataset into new DataTables whose column
 * names are the localized labels. Each table is imported into its own worksheet with a header row,
 * then styled, and the workbook is saved to XLSX bytes in memory. Sheet names are cleaned to fit
 * Excel's character and 31-character rules. The second sheet name is also made unique against the
 * first, because the two titles may clean to the same text.
 */
using System.Data;
using System.Globalization;
using System.Text;

using DevExpress.Spreadsheet;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement
{
    using DocumentFormat = DevExpress.Spreadsheet.DocumentFormat;

    /// <summary>
    /// Creates an Office-native user permissions workbook with separate user and group worksheets.
    /// </summary>
    public static class ProjectUserPermissionsReportExcelExportHelper
    {
        /// <summary>
        /// Creates an XLSX workbook from the permissions report.
        /// </summary>
        /// <param name="dataSet">Permissions report dataset.</param>
        /// <param name="labels">Localized export headings and sheet names.</param>
        /// <returns>Workbook bytes.</returns>
        public static byte[] CreateXlsx(DataSet dataSet, ProjectUserPermissionsReportCsvExportLabels labels)
        {
            using (Workbook workbook = new Workbook())
            {
                Worksheet usersSheet = workbook.Worksheets[0];
                // The new workbook's default first sheet is reused and renamed, so it needs no
                // uniqueness check.
                usersSheet.Name = CreateWorksheetName(labels.UsersTitle);
                ImportAndBeautify(usersSheet, CreateUsersTable(dataSet.Tables["user"], labels));

                // If both titles clean to the same name, for example two blank titles both
                // becoming "Report", this sheet is named "Report 2".
                Worksheet groupsSheet = workbook.Worksheets.Add(CreateUniqueWorksheetName(workbook, labels.UserGroupsTitle));
                ImportAndBeautify(groupsSheet, CreateUserGroupsTable(dataSet.Tables["usergroup"], labels));

                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    workbook.SaveDocument(stream, DocumentFormat.Xlsx);
                    return stream.ToArray();
                }
            }
        }

        private static DataTable CreateUsersTable(DataTable source, ProjectUserPermissionsReportCsvExportLabels labels)
        {
            DataTable table = new DataTable(labels.UsersTitle);
            // The labels become column names, so Name, IsActive, LastLogin and Groups must differ
            // from one another; DataTable rejects duplicate column names.
            table.Columns.Add(labels.Name);
            table.Columns.Add(labels.IsActive);
            table.Columns.Add(labels.LastLogin);
            table.Columns.Add(labels.Groups);

            if (source == null)
                return table;

            foreach (DataRow row in source.Rows)
                table.Rows.Add(Value(row, "Name"), Value(row, "IsActive"), Value(row, "LastLogin"), Value(row, "Groups"));

            return table;
        }

        private static DataTable CreateUserGroupsTable(DataTable source, ProjectUserPermissionsReportCsvExportLabels labels)
        {
            DataTable table = new DataTable(labels.UserGroupsTitle);
            table.Columns.Add(labels.Name);
            table.Columns.Add(labels.IsActive);
            table.Columns.Add(labels.Role);

            if (source == null)
                return table;

            foreach (DataRow row in source.Rows)
                table.Rows.Add(Value(row, "Name"), Value(row, "IsActive"), Value(row, "Role"));

            return table;
        }

        private static void ImportAndBeautify(Worksheet sheet, DataTable table)
        {
            // The DataTable column names are written as a header in row 0, and the data starts in
            // row 1.
            sheet.Import(table, true, 0, 0);

            CellRange usedRange = sheet.GetUsedRange();
            // Without a used range there are no cells to style or fit, so styling stops here.
            if (usedRange == null || usedRange.RowCount <= 0 || usedRange.ColumnCount <= 0)
                return;

            int rightColumnIndex = usedRange.RightColumnIndex;
            int bottomRowIndex = usedRange.BottomRowIndex;

            // Only row 0, the imported header, is bolded.
            for (int columnIndex = 0; columnIndex <= rightColumnIndex; columnIndex++)
                sheet.Cells[0, columnIndex].Font.Bold = true;

            // Data rows start at index 1 so the header keeps its default alignment. Wrapping is
            // set before the AutoFit calls below, so row heights account for the wrapped text.
            for (int rowIndex = 1; rowIndex <= bottomRowIndex; rowIndex++)
            {
                for (int columnIndex = 0; columnIndex <= rightColumnIndex; columnIndex++)
                {
                    Cell cell = sheet.Cells[rowIndex, columnIndex];
                    cell.Alignment.WrapText = true;
                    cell.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                    cell.Alignment.Vertical = SpreadsheetVerticalAlignment.Top;
                }
            }

            sheet.Columns.AutoFit(0, rightColumnIndex);
            sheet.Rows.AutoFit(0, bottomRowIndex);
        }

        private static string Value(DataRow row, string columnName)
        {
            if (!row.Table.Columns.Contains(columnName))
                return string.Empty;

            return row[columnName]?.ToString() ?? string.Empty;
        }

        private static string CreateUniqueWorksheetName(Workbook workbook, string value)
        {
            string baseName = CreateWorksheetName(value);
            string candidate = baseName;
            int suffix = 2;

            // Names are compared ignoring case, because Excel treats sheet names that differ only
            // in case as the same name.
            while (workbook.Worksheets.Any(sheet => sheet.Name.Equals(candidate, StringComparison.OrdinalIgnoreCase)))
            {
                string suffixText = " " + suffix.ToString(CultureInfo.InvariantCulture);
                // The base name is shortened so that base plus suffix still fits in 31 characters.
                // For example, a 31-character base with suffix " 2" is cut to 29 characters.
                int maximumBaseLength = Math.Min(baseName.Length, 31 - suffixText.Length);
                candidate = baseName.Substring(0, maximumBaseLength) + suffixText;
                suffix++;
            }

            return candidate;
        }

        private static string CreateWorksheetName(string value)
        {
            string name = string.IsNullOrWhiteSpace(value) ? "Report" : value.Trim();
            // These are the characters Excel does not allow in sheet names; each one, and any
            // control character, is replaced with a dash.
            HashSet<char> invalid = [':', '\\', '/', '?', '*', '[', ']'];
            StringBuilder builder = new StringBuilder(name);
            for (int index = 0; index < builder.Length; index++)
            {
                if (invalid.Contains(builder[index]) || char.IsControl(builder[index]))
                    builder[index] = '-';
            }

            // Spaces and dashes are trimmed from both ends, so "[Users]" becomes "-Users-" and
            // then "Users". A name made only of invalid characters falls back to "Report".
            string safeName = builder.ToString().Trim(' ', '-');
            if (string.IsNullOrWhiteSpace(safeName))
                safeName = "Report";

            // Excel limits sheet names to 31 characters, so longer names are cut there.
            if (safeName.Length > 31)
                return safeName.Substring(0, 31);

            return safeName;
        }
    }
}
