/*
 * Creates a requirement document and chapter, then drives the chapter's modal editor to set a
 * title and a description and press OK. It reloads the chapter by ID to check the title. The Word
 * export wizard then writes the chapter to a temporary .docx, with a timer pressing its buttons.
 * The file is read back with the Open XML SDK and checked for a heading paragraph and the
 * description paragraph, and is deleted in finally.
 */
extern alias desktop;

using System.IO;
using System.Windows.Forms;
using desktop::SybeNix.Main.Requirements.Chapter;
using desktop::SybeNix.Main.Requirements.WordExporting;
using DevExpress.XtraEditors;
using FenviTec.Runtime.Editor;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using ExtendedControlsLibrary.Skinning.CustomButton;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// A requirement chapter edited in its editor and exported by the Word export wizard, on the project the host opened.
/// </summary>
[Collection("Desktop host")]
public sealed class RequirementWordExportTests(DesktopBackend backend) : IClassFixture<DesktopBackend>
{
    [UiFact]
    public void ARequirementChapterEditedAndExportedToDocx()
    {
        backend.EnsureLoaded();
        var host = backend.Host;
        host.SetCurrentUser(host.CurrentProject.UserManager.GetUserBySamName("admin"));
        var requirements = host.CurrentProject.RequirementsManager;
        var document = requirements.CreateNewReqDocument();
        document.Title = "Specification";
        document.Store();
        var chapter = requirements.CreateNewReqChapter();
        chapter.Document = document;
        // The GUID keeps the name unique per run; "N" formats it without hyphens.
        var file = Path.Combine(Path.GetTempPath(), "chapter-" + Guid.NewGuid().ToString("N") + ".docx");

        using (var editor = new ReqChapterEditForm { ReqChapter = chapter })
        {
            // Shown fires once the form's controls exist, inside ShowDialog. Clicking OK ends the
            // dialog with DialogResult.OK.
            editor.Shown += (_, _) =>
            {
                editor.Controls.Find("titleTextBox", true)[0].Text = "Log-in";
                editor.Controls.Find("descriptionControl", true)[0].Controls.OfType<MyRichEditWithoutAnyToolbarUserControl>().Single()
                    .SetDocumentText("<p>The user signs in with a password.</p>", null, null, false);
                ((MySimpleButton)editor.Controls.Find("buttonOK", true)[0]).PerformClick();
            };
            Assert.Equal(DialogResult.OK, editor.ShowDialog());
        }
        // Reloaded so the assertion reads what the manager returns, not the object the editor was
        // given.
        chapter = requirements.GetChapterByID(chapter.ID);
        Assert.Equal("Log-in", chapter.Title);

        try
        {
            using (var wizard = new ExportWordDocumentWizardForm())
            {
                wizard.Initialize(null, chapter);
                wizard.Shown += (_, _) => wizard.Controls.Find("destinationFileTextEdit", true)[0].Text = file;
                // Start (the Next button on the destination page) exports; Close (the Cancel button) ends the success page.
                using var timer = new System.Windows.Forms.Timer { Interval = 300 };
                // Only visible, enabled buttons titled Start or Close count, so each tick clicks
                // whichever of them the current page offers, or nothing.
                timer.Tick += (_, _) => wizard.Controls.Find("wizardControl", true)[0].Controls.OfType<Control>()
                    .SelectMany(panel => panel.Controls.OfType<SimpleButton>())
                    .FirstOrDefault(button => button.Visible && button.Enabled && button.Text is "Start" or "Close")?.PerformClick();
                timer.Start();
                wizard.ShowDialog();
            }

            // Opened read-only after the wizard has been disposed.
            using var word = WordprocessingDocument.Open(file, false);
            var paragraphs = word.MainDocumentPart!.Document.Body!.Elements<W.Paragraph>().ToList();
            // A paragraph's shown text: its text runs, without field codes such as the heading's index marker.
            static string text(W.Paragraph p) => string.Concat(p.Descendants<W.Text>().Select(t => t.Text));
            var heading = paragraphs.Single(p => text(p) == "Log-in");
            // Styles such as "Heading1" pass. If the paragraph has no properties, the
            // null-conditional chain gives null and the check fails.
            Assert.StartsWith("Heading", heading.ParagraphProperties?.ParagraphStyleId?.Val?.Value);
            Assert.Contains(paragraphs, p => text(p) == "The user signs in with a password.");
        }
        finally
        {
            // File.Delete does not throw for a missing file, so a failed export still reports its
            // own assertion.
            File.Delete(file);
        }
    }
}
