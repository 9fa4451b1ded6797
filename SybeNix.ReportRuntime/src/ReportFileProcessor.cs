/*
 * Reads and writes a data-source definition that is stored as a marked block added to a report
 * layout file. ParseDefinition and ParseAndApplyDataSource take the text between the start and end
 * markers and load it into an EvtaLioDesignerDataDefinition. The instance path then lets optional
 * callbacks change the definition before it is applied to the wrapped XtraReport.
 * AppendDataSourceToReportXmlFile goes the other way: it records whether the report has a root
 * data source, then serializes the lazily created Definition that all instance methods share.
 */
namespace SybeNix.ReportRuntime.Code
{
    #region using

    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Text;
    using DevExpress.XtraReports.UI;

    #endregion

    public sealed class ReportFileProcessor
    {
        #region private consts

        /// <summary>
        /// Writing and reading both depend on these exact strings, so files already written with
        /// other markers would no longer be parsed.
        /// </summary>
        const string InsideStart = "[[SybeNixReportDesigner-Start]]";
        const string InsideEnd = "[[SybeNixReportDesigner-End]]";

        #endregion
        #region private fields

        /// <summary>
        /// Created on first access through Definition, so every instance method loads into and
        /// saves from the same object.
        /// </summary>
        [AllowNull, MaybeNull]
        EvtaLioDesignerDataDefinition definition;

        #endregion

        #region public constructor

        /*----------------------------------------------------------------------*/
        public ReportFileProcessor(XtraReport report) => Report = report;

        #endregion
        #region public properties

        /*----------------------------------------------------------------------*/
        public XtraReport Report { get; }

        /*----------------------------------------------------------------------*/
        public EvtaLioDesignerDataDefinition Definition => definition ?? (definition = new EvtaLioDesignerDataDefinition());

        #endregion
        #region public methods

        /*----------------------------------------------------------------------*/
        public static EvtaLioDesignerDataDefinition ParseDefinition(FileInfo reportFilePath)
        {
            // Unlike the instance path, this builds a new definition on each call. A missing file
            // or missing markers passes null to LoadFromXml.
            var inside = readDesignerDefinition(reportFilePath.FullName);
            var result = new EvtaLioDesignerDataDefinition();
            result.LoadFromXml(inside);
            return result;
        }

        /*----------------------------------------------------------------------*/
        static string readDesignerDefinition(string reportFilePath)
        {
            // A null, empty or nonexistent path yields null instead of an exception.
            if (string.IsNullOrEmpty(reportFilePath) || !File.Exists(reportFilePath)) return null;

            string content;
            // FileShare.None makes the open fail while another handle has the file open, and it
            // blocks other opens during the read.
            using (var fs = new FileStream(reportFilePath, FileMode.Open, FileAccess.Read, FileShare.None)) {
                using (var sr = new StreamReader(fs)) {
                    content = sr.ReadToEnd();
                }
            }

            // Both markers are searched from the start of the text, so the first end marker is the
            // one used. With InsideStart at 100 and InsideEnd at 200, the 31-character start
            // marker gives Substring(131, 69). If the end marker comes first or is missing, null
            // is returned.
            var iStart = content.IndexOf(InsideStart, StringComparison.Ordinal);
            var iEnd = content.IndexOf(InsideEnd, StringComparison.Ordinal);
            if (iStart >= 0 && iEnd > iStart) {
                return content.Substring(iStart + InsideStart.Length, iEnd - iStart - InsideStart.Length).Trim();
            }
            return null;
        }

        /*----------------------------------------------------------------------*/
        public void ParseAndApplyDataSource(string reportFilePath, NeedConnectionCallback needConnectionCallback, NeedPrecalculateCallback needPrecalculateCallback) =>
            processAndApplyDataSourceInside(readDesignerDefinition(reportFilePath), needConnectionCallback, needPrecalculateCallback);

        /*----------------------------------------------------------------------*/
        void processAndApplyDataSourceInside(string inside, NeedConnectionCallback needConnectionCallback, NeedPrecalculateCallback needPrecalculateCallback)
        {
            // A null from readDesignerDefinition reaches LoadFromXml here as well.
            Definition.LoadFromXml(inside);

            // in case if we need to load it we can do it in the callback
            if (needConnectionCallback != null) {
                string offered;
                // Keeps calling the callback while the connection string is not valid and the
                // callback offered a different one; a callback that leaves it unchanged ends the
                // asking.
                do {
                    offered = Definition.ConnectionString;
                    needConnectionCallback(Definition);
                } while (!Definition.IsConnectionStringValid && Definition.ConnectionString != offered);
            }

            // Runs once, after any connection asking, so it sees the final connection string.
            if (needPrecalculateCallback != null) {
                needPrecalculateCallback(Definition);
            }

            // Applies whatever state the callbacks left, even if the connection string is still
            // not valid.
            Definition.ApplyToReport(Report);
        }

        #endregion
        #region public methods (appending)

        /*----------------------------------------------------------------------*/
        public void AppendDataSourceToReportXmlFile(string reportFilePath, bool omitPrivateData)
        {
            // The block is wrapped in an XML comment so the layout file stays readable as XML. The
            // markers sit inside the comment so readDesignerDefinition finds them.
            var sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendFormat("<!-- {0}", InsideStart);
            sb.AppendLine();
            sb.AppendLine();
            coreAppendDataSourceInsideToReportXmlFile(sb, omitPrivateData);
            sb.AppendLine();
            sb.AppendFormat("{0} -->", InsideEnd);
            sb.AppendLine();

            // Opens without truncating and seeks to the end, so each call appends another block.
            // readDesignerDefinition reads only from the first start marker.
            using (var fs = new FileStream(reportFilePath, FileMode.Open, FileAccess.Write, FileShare.None)) {
                using (var sw = new StreamWriter(fs)) {
                    fs.Seek(0, SeekOrigin.End);
                    sw.WriteLine(sb.ToString());
                }
            }
        }

        /*----------------------------------------------------------------------*/
        void coreAppendDataSourceInsideToReportXmlFile(StringBuilder definitions, bool omitPrivateData)
        {
            // Set just before serializing, so the saved XML reflects the report's current root
            // data source.
            Definition.IsRootDataSourceNull = Report.DataSource == null;
            definitions.AppendLine(Definition.SaveToXml(omitPrivateData));
        }

        #endregion
    } // class ReportFileProcessor
} // namespace
