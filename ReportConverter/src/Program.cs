/*
 * Converts .repx report layouts to DevExpress XML layouts in place, for one file or for every such
 * file under a directory. Main expands the argument, collects the files through CollectRepxFiles,
 * and skips any file that already loads as XML. For each other file it makes a backup and captures
 * the text between the two designer markers. It then loads the report and saves it over the file
 * as XML. Finally it appends the captured text back inside an XML comment. Each file has its own
 * try block, so one failure is printed and the loop moves on to the next file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DevExpress.XtraReports.Configuration;
using DevExpress.XtraReports.UI;

namespace ReportConverter
{
    internal static class Program
    {
        /// <summary>
        /// These markers bound the designer block. readDesignerDefinition extracts the block from
        /// the original file, and appendDataSourceToReportXmlFile writes it back.
        /// </summary>
        private const string InsideStart = "[[SybeNixReportDesigner-Start]]";
        private const string InsideEnd = "[[SybeNixReportDesigner-End]]";

        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: ReportConverter <file-or-directory>");
                return;
            }

            // This lets LoadLayout read layouts stored as CodeDOM rather than XML, which are the
            // files this tool converts.
            Settings.Default.AllowCodeDomLayoutDeserialization = true;

            foreach (var file in CollectRepxFiles(Path.GetFullPath(replacePlaceholders(args[0]))))
            {
                try
                {
                    if (IsXmlLayout(file))
                    {
                        Console.WriteLine("skip   " + file);
                        continue;
                    }

                    // The backup and the marker text must both be taken before SaveLayoutToXml
                    // overwrites the file, because the original content is gone after that.
                    Backup(file);
                    var inside = readDesignerDefinition(file);

                    using (var report = new XtraReport())
                    {
                        report.LoadLayout(file);
                        report.SaveLayoutToXml(file);
                        // If no markers were found, inside is null, and an empty marker comment is
                        // still appended.
                        appendDataSourceToReportXmlFile(file, inside);
                        Console.WriteLine("done   " + file);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error  " + file + ": " + ex.Message);
                }
            }

            Console.WriteLine("Finished.");
        }

        private static string replacePlaceholders(string s)
        {
            if (String.IsNullOrEmpty(s))
                return string.Empty;

            s = s.Trim();
            // The token becomes the executable's folder with any trailing slash removed, so
            // "{ExecutableFolderPath}\Reports" ends up with one separator.
            s = s.Replace("{ExecutableFolderPath}", Path.GetDirectoryName(typeof(Program).Assembly.Location)?.TrimEnd('\\', '/'));
            return s;
        }

        private static string readDesignerDefinition(string reportFilePath)
        {
            string buffer;
            using (var fileStream = new FileStream(reportFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
            using (var reader = new StreamReader(fileStream))
                buffer = reader.ReadToEnd();

            var startIndex = buffer.IndexOf(InsideStart, StringComparison.Ordinal);
            var endIndex = buffer.IndexOf(InsideEnd, StringComparison.Ordinal);

            // Both markers are required, with the end marker after the start marker. For example,
            // with the start marker at index 0, the content begins at index 31, the start marker's
            // length. It runs up to the end marker's index and is then trimmed.
            if (startIndex >= 0 && endIndex > startIndex)
                return buffer.Substring(startIndex + InsideStart.Length, endIndex - (startIndex + InsideStart.Length)).Trim();
            return null;
        }

        private static void appendDataSourceToReportXmlFile(string reportFilePath, string inside)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine();
            // The block goes inside an XML comment so the appended text stays out of the saved XML
            // markup.
            stringBuilder.AppendFormat("<!-- {0}", InsideStart);
            stringBuilder.AppendLine();
            stringBuilder.AppendLine();
            stringBuilder.AppendLine(inside);
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("{0} -->", InsideEnd);
            stringBuilder.AppendLine();

            using (var fileStream = new FileStream(reportFilePath, FileMode.Open, FileAccess.Write, FileShare.None))
            using (var sw = new StreamWriter(fileStream))
            {
                // Seeking to the end turns the write into an append, because FileMode.Open
                // positions the stream at the start.
                fileStream.Seek(0, SeekOrigin.End);
                sw.WriteLine(stringBuilder.ToString());
            }
        }

        private static IEnumerable<string> CollectRepxFiles(string path)
        {
            if (File.Exists(path) && Path.GetExtension(path).Equals(".repx", StringComparison.OrdinalIgnoreCase))
                yield return Path.GetFullPath(path);
            else if (Directory.Exists(path))
            {
                foreach (var f in Directory.EnumerateFiles(path, "*.repx", SearchOption.AllDirectories))
                    if (!f.EndsWith(".backup", StringComparison.OrdinalIgnoreCase))
                        yield return f;
            }
            else
                Console.WriteLine("Pfad nicht gefunden: " + path);
        }

        private static bool IsXmlLayout(string file)
        {
            // If the file loads as XML, it is already converted. Any exception is taken to mean
            // the file still needs conversion.
            try { using (XtraReport.FromXmlFile(file, true)) { } return true; }
            catch { return false; }
        }

        private static void Backup(string file)
        {
            string backup = file + ".backup";
            // An existing backup is kept, so a rerun never overwrites the first copy of the
            // original.
            if (!File.Exists(backup)) File.Copy(file, backup);
        }
    }
}
