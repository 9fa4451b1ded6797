using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordProcessing
{
    /// <summary>
    /// Provides helper methods for building and executing DevExpress RichEdit mail merges.
    /// </summary>
    public static class RichEditMailMergeHelper
    {
        /// <summary>
        /// Executes the specified mail merge template and exports the result to PDF.
        /// </summary>
        /// <param name="templateFilePath">The template file path.</param>
        /// <param name="mainTable">The main data table (parent).</param>
        /// <param name="detailTables">Optional detail tables used for nested merges.</param>
        /// <param name="htmlFieldProcessor">Optional callback that returns HTML content for a MERGEFIELD; if it returns <c>null</c> or empty, the field is merged normally.</param>
        /// <param name="outputFilePath">Output PDF path.</param>
        public static FileInfo ExecuteMailMergeToPdf(FileInfo templateFilePath, DataTable mainTable,
            IEnumerable<DataTable> detailTables, Func<string, string>? htmlFieldProcessor, FileInfo outputFilePath)
        {
            // The template is checked up front so a missing file surfaces as a
            // FileNotFoundException that carries the path.
            if (templateFilePath == null || !templateFilePath.Exists)
            {
                throw new FileNotFoundException("Mail merge template file not found.", templateFilePath?.FullName);
            }

            using (RichEditDocumentServer templateServer = new RichEditDocumentServer())
            {
                templateServer.LoadDocument(templateFilePath.FullName);
                // HTML fields must be replaced before the merge runs; fields that are still live
                // would otherwise be merged as plain values.
                preprocessHtmlMergeFields(templateServer.Document, htmlFieldProcessor);
                (DataSet dataSet, string dataMember, bool useDetailTables) = buildMailMergeDataSource(
                    mainTable ?? throw new ArgumentNullException(nameof(mainTable)), detailTables);

                MailMergeOptions options = templateServer.Document.CreateMailMergeOptions();
                options.DataSource = dataSet;
                options.DataMember = dataMember;
                // When detail tables are present, tables are joined for nested regions; otherwise
                // each main row is merged as a new paragraph.
                options.MergeMode = useDetailTables ? MergeMode.JoinTables : MergeMode.NewParagraph;

                using (RichEditDocumentServer mergedServer = new RichEditDocumentServer())
                {
                    // The merge writes into a separate document, so the loaded template itself
                    // stays as it was.
                    templateServer.Document.MailMerge(options, mergedServer.Document);

                    // The output folder is created when it is missing so the PDF export does not
                    // fail because of it.
                    outputFilePath.Directory?.Create();

                    mergedServer.ExportToPdf(outputFilePath.FullName);

                    return outputFilePath;
                }
            }
        }

        /// <summary>
        /// Builds a mail merge data source from the main table and optional detail tables.
        /// </summary>
        /// <param name="mainTable">The main table.</param>
        /// <param name="detailTables">The detail tables.</param>
        /// <returns>A tuple containing the <see cref="DataSet"/>, the data member to bind, and whether detail tables are used.</returns>
        private static (DataSet dataSet, string dataMember, bool useDetailTables) buildMailMergeDataSource(
            DataTable mainTable, IEnumerable<DataTable>? detailTables)
        {
            DataSet dataSet = new DataSet("MailMerge");
            // The main table is cloned first so that it keeps its own name, or "main" if it has
            // none, and so that a clash only renames a detail table.
            DataTable mainClone = cloneTable(mainTable, dataSet, "main");
            dataSet.Tables.Add(mainClone);

            int detailCount = 0;
            if (detailTables != null)
            {
                // Null entries are skipped and do not use up a detail number.
                foreach (DataTable? detailTable in detailTables)
                {
                    if (detailTable == null) continue;

                    string tableName = string.IsNullOrWhiteSpace(detailTable.TableName)
                        ? $"detail{detailCount}"
                        : detailTable.TableName;
                    DataTable clone = cloneTable(detailTable, dataSet, tableName);
                    dataSet.Tables.Add(clone);
                    detailCount++;
                }
            }

            return (dataSet, mainClone.TableName, detailCount > 0);
        }

        /// <summary>
        /// Clones a table and ensures unique naming inside the target DataSet.
        /// </summary>
        private static DataTable cloneTable(DataTable source, DataSet targetSet, string defaultName)
        {
            // Copy takes both the schema and the rows, which leaves the caller's table outside the
            // new DataSet.
            DataTable clone = source.Copy();

            if (string.IsNullOrWhiteSpace(clone.TableName))
            {
                clone.TableName = defaultName;
            }

            string uniqueName = clone.TableName;
            int index = 1;
            // Suffixes are tried until the name is free. For example, "items" taken twice gives
            // "items_1" and then "items_2".
            while (targetSet.Tables.Contains(uniqueName))
            {
                uniqueName = $"{clone.TableName}_{index++}";
            }

            clone.TableName = uniqueName;
            return clone;
        }

        /// <summary>
        /// Processes the html merge fields.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="htmlFieldProcessor">The HTML field processor.</param>
        private static void preprocessHtmlMergeFields(Document document, Func<string, string>? htmlFieldProcessor)
        {
            if (htmlFieldProcessor == null) return;

            FieldCollection fields = document.Fields;
            // The loop walks backwards because each replacement unlinks a field and changes the
            // collection and the positions after it.
            for (int i = fields.Count - 1; i >= 0; i--)
            {
                Field field = fields[i];
                string fieldName = extractMergeFieldName(document, field);
                if (string.IsNullOrEmpty(fieldName)) continue;

                string? htmlContent = htmlFieldProcessor(fieldName);
                if (string.IsNullOrEmpty(htmlContent)) continue;

                // The start position is kept so the HTML lands where the old result was.
                DocumentPosition anchor = field.ResultRange.Start;

                document.Delete(field.ResultRange);

                document.InsertHtmlText(anchor, htmlContent, InsertOptions.KeepSourceFormatting);

                // remove MERGEFIELD field markers so Mail Merge skips it
                field.Unlink();
            }
        }

        /// <summary>
        /// Extracts the merge field name from a field.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="field">The field.</param>
        private static string extractMergeFieldName(Document document, Field field)
        {
            string code = document.GetText(field.CodeRange);
            if (string.IsNullOrWhiteSpace(code)) return string.Empty;

            string trimmed = code.Trim();
            if (!trimmed.StartsWith("MERGEFIELD", StringComparison.OrdinalIgnoreCase)) return string.Empty;

            // The name is the first token after MERGEFIELD with its quotes removed. For example,
            // MERGEFIELD "Title" \* MERGEFORMAT gives Title. A quoted name that contains spaces is
            // cut at the first space.
            string[] parts = trimmed.Split([' '], StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2) return string.Empty;

            string fieldName = parts[1].Trim('"');
            return fieldName;
        }
    }
}
