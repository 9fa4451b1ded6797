/*
 * Prepares a Word file for import by giving each heading a fresh XE index field. Prepare loads the
 * file, writes a timestamped copy next to it and finds headings through CoreWordPreparer. For each
 * heading it removes any XE fields already inside it before inserting a new one, then saves the
 * file in place as OpenXml content. When no heading is found the file is left untouched and the
 * copy is deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordDocumentPreparation
{
    public sealed class WordDocumentPreparationController
    {
        #region Private memberse

        private Cancelable cancelable;

        #endregion

        #region Constructor

        public WordDocumentPreparationController(
            Project project, Cancelable cancelable)
        {
            this.cancelable = cancelable;
        }

        #endregion

        #region Export

        public WordDocumentPreparationResult Prepare(
            WordDocumentPreparationInformation information)
        {
            WordDocumentPreparationResult result = new WordDocumentPreparationResult();

            using (RichEditDocumentServer server = new RichEditDocumentServer())
            {
                server.LoadDocument(information.WordDocumentFilePath);

                // The copy is taken from the file on disk before any change is saved over it.
                string backupFilePath = createBackup(information.WordDocumentFilePath);

                bool exportCompleteSuccessfully = false;

                Document document = server.Document;

                Paragraph[] headlines = CoreWordPreparer.GetAllHeadlines(server, cancelable);

                if (headlines.Length > 0)
                {
                    // Starting from the current tick count gives every heading a distinct code,
                    // for example ticks T, then T+1 and T+2 for the next headings, and a later run
                    // starts from a larger value.
                    long fieldCounter = DateTime.Now.Ticks;

                    document.BeginUpdate();

                    foreach (Paragraph headline in headlines)
                    {
                        CancelHelper.CheckThrowCancel(cancelable);

                        // Clearing old XE fields first keeps a heading from carrying several index
                        // entries after repeated runs.
                        removeExistingXeFields(document, headline);

                        document.Fields.Create(headline.Range.Start, $"XE \"{fieldCounter++}\"");

                        // Counts headings, not fields removed.
                        result.ProcessedItemCount++;
                    }

                    document.EndUpdate();

                    server.SaveDocument(information.WordDocumentFilePath, DocumentFormat.OpenXml);

                    exportCompleteSuccessfully = true;
                }

                // In this case, we have to delete the backup manually
                if (!exportCompleteSuccessfully)
                {
                    // Reached only when there were no headings; after a save the backup stays
                    // beside the file.
                    ZspSafeFileOperations.SafeDeleteFile(backupFilePath);
                }

                return result;
            }
        }

        /// <summary>
        /// Deletes XE fields lying wholly inside the paragraph. The match is a case-insensitive
        /// test on the first word of the field code, which must be "XE".
        /// </summary>
        private static void removeExistingXeFields(Document document, Paragraph paragraph)
        {
            // Matches are gathered first and deleted afterwards, so the field collection is not
            // changed while it is being enumerated.
            List<Field> fields = new List<Field>();

            foreach (Field field in document.Fields)
            {
                if (field.Range.Start >= paragraph.Range.Start && field.Range.End <= paragraph.Range.End)
                {
                    string instruction = document.GetText(field.CodeRange);
                    string[] words = instruction.Trim().Split(new[] { ' ', '\t', '"' }, 2);
                    if (words[0].Equals("XE", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        fields.Add(field);
                    }
                }
            }

            for (int i = 0; i < fields.Count; i++)               
            {
                Field field = fields[i];
                document.Delete(field.Range);
            }
        }

        /// <summary>
        /// Builds the backup name from the original's folder, name and extension. For example,
        /// spec.docx becomes spec-backup-N.docx in the same folder, where N is the current tick
        /// count.
        /// </summary>
        private static string createBackup(string wordDocumentFilePath)
        {
            string directory = ZspPathHelper.GetDirectoryPathNameFromFilePath(wordDocumentFilePath);
            string title = ZspPathHelper.GetFileNameWithoutExtension(wordDocumentFilePath);
            string extension = ZspPathHelper.GetExtension(wordDocumentFilePath);

            string add = $"-backup-{DateTime.Now.Ticks}";

            string backupWordDocumentFilePath =
                ZspPathHelper.Combine(directory, title) + add + extension;

            ZspSafeFileOperations.SafeCopyFile(wordDocumentFilePath, backupWordDocumentFilePath, true);

            return backupWordDocumentFilePath;
        }

        #endregion
    }
}
