/*
 * Runs an HTML generator delegate behind a progress dialog, stores the URL it returns and
 * navigates a browser to it. It also opens the preview form modally and keeps the save folder and
 * time-based file names that the form uses.
 */
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.EmbeddedBrowser;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Properties;

namespace SybeNix.Main.Print
{
    public sealed class HtmlFileGeneratorResult
    {
        /// <summary>
        /// The URL to the generated document.
        /// </summary>
        public Uri? Url { get; set; }
    }

    public class PrintInformation
    {
        /// <summary>
        /// Can only be set from outside; GenerateDocument reads it through the private getter.
        /// </summary>
        public HtmlFileGenerator Generator
        {
            private get;
            set;
        }

        /// <summary>
        /// Gets the path were the document has been generated.
        /// </summary>
        public Uri? UrlToPrint { get; private set; }

        /// <summary>
        /// Does nothing when no generator has been set; otherwise the worker runs the generator and
        /// stores the URL that it returns.
        /// </summary>
        public void GenerateDocument(IEmbeddedBrowserHost webBrowser)
        {
            if (Generator != null)
            {
                BackgroundWorkerLongProgressGuiParameters par = new()
                {
                    ShowIfWorksLongerThan = BackgroundWorkerLongProgressGuiParameters.DefaultShowDelay,
                    Worker = delegate
                    {
                        HtmlFileGeneratorResult res = Generator();

                        UrlToPrint = res.Url;
                    },
                    Text = Resources.SR_PrintPreviewForm_GenerateDocument_GeneratingPrintPreview,
                    CancellationMode = ProgressCancellationMode.NotCancelable
                };
                using (new BackgroundWorkerLongProgressGui(par))
                {
                    // Do nothing, just run
                }

                // A generator that returns no URL ends in an exception instead of a navigation.
                if (UrlToPrint != null)
                {
                    webBrowser.SafeNavigateToUrl(UrlToPrint);
                }
                else
                {
                    throw new Exception("Unknown way to generate HTML document.");
                }
            }
        }
    }

    public static class PrintingHelper
    {
        /// <summary>
        /// Shows the print preview for the document created by the generator.
        /// </summary>
        /// <param name="generator"></param>
        public static void PrintHtmlText(HtmlFileGenerator generator)
        {
            using (PrintPreviewForm ppf = new())
            {
                ppf.SetGenerator(generator);
                ppf.ShowDialog(MainHost.GetIntelligentActiveForm());
            }
        }

        /// <summary>
        /// Stored under a fixed key with Documents as the default; the cast yields null if the
        /// stored value is not a string.
        /// </summary>
        internal static string? InitialStoreFolderPath
        {
            get => PersistanceHelper.RestoreValue("SybeNix.Main.Print.PrintPreviewForm.InitialFolderPath", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)) as string;
            set => PersistanceHelper.SaveValue("SybeNix.Main.Print.PrintPreviewForm.InitialFolderPath", value);
        }

        /// <summary>
        /// Produces year-month-day_hour-minute-second using only dashes and an underscore, so the
        /// name contains no colons and is valid in file names; for example, 9:07:05 in the evening
        /// becomes 21-07-05.
        /// </summary>
        internal static string CurrentDateAsFileName
            => string.Format("{0:yyyy}-{0:MM}-{0:dd}_{0:HH}-{0:mm}-{0:ss}", DateTime.Now);
    }
}
