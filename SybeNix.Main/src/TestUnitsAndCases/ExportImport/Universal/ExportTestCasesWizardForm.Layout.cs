/*
 * Arranges the wizard pages into DevExpress table panels once the designer has created and
 * positioned the controls, so InitializeExportLayout must run after InitializeComponent. The
 * column page gets the checked list above a row of select-all, select-none and invert buttons. The
 * format page stacks the four format options. The destination page stacks a label, the path box, a
 * row holding the hint label with the browse and auto-name buttons, and the two open-after
 * options. Shared helpers lay out the progress, error and success pages and set up the form size.
 * The column list's font, glyph size and item height are then kept in step with the form font.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Universal;

partial class ExportTestCasesWizardForm
{
    private TablePanel exportColumnsTablePanel;

    private void InitializeExportLayout()
    {
        exportColumnsTablePanel = WizardPageLayout.CreateTable(columnSelectWizardPage);
        WizardPageLayout.AddRow(exportColumnsTablePanel, columnsToExportCheckListBox, spacingBelow: true);
        WizardPageLayout.AddRow(
            exportColumnsTablePanel,
            PresetLayout.SelectionActions(
                "exportColumnActions",
                selectAllLanguagesToExportButton,
                selectNoLanguagesToExportButton,
                invertLanguagesToExportButton));
        // Lets each item grow to fit its text so long column descriptions wrap instead of being
        // cut off.
        columnsToExportCheckListBox.ItemAutoHeight = true;
        columnsToExportCheckListBox.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
        columnsToExportCheckListBox.Appearance.Options.UseTextOptions = true;
        CheckedListVectorGlyphs.Apply(columnsToExportCheckListBox);

        var exportFormatTable = WizardPageLayout.CreateTable(exportFormatWizardPage, choiceTable: true);
        WizardPageLayout.AddRow(exportFormatTable, exportFormatXlsxCheckEdit);
        WizardPageLayout.AddRow(exportFormatTable, exportFormatCsvCheckEdit);
        WizardPageLayout.AddRow(exportFormatTable, exportFormatXlsCheckEdit);
        WizardPageLayout.AddRow(exportFormatTable, exportFormatXmlCheckEdit);
        // Leaves a 20-pixel gap below the Xls row, separating it from the Xml row that follows.
        exportFormatXlsCheckEdit.Margin = new Padding(0, 0, 8, 20);

        var destinationTable = WizardPageLayout.CreateTable(destinationFileWizardPage, choiceTable: true);
        WizardPageLayout.AddRow(destinationTable, labelControl1);
        WizardPageLayout.AddRow(destinationTable, destinationFileTextEdit);
        // This nested row has two columns: a relative column that gives the hint label all the
        // spare width, and an auto-size column that is only as wide as the two buttons.
        var destinationActionRow = new TablePanel
        {
            Name = "caseExportDestinationHintRow",
            AutoSize = true,
            Dock = DockStyle.Top,
            Padding = Padding.Empty,
        };
        destinationActionRow.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
        destinationActionRow.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
        destinationActionRow.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        var destinationActions = PresetLayout.Actions(
            "caseExportDestinationActions",
            buttonBrowse,
            buttonDecorateSimpleAutomatically);
        WizardPageLayout.PlaceControl(destinationActionRow, labelControl6, left: 0);
        WizardPageLayout.PlaceControl(destinationActionRow, destinationActions, left: 1);
        WizardPageLayout.AlignActionsRight(destinationActions);
        WizardPageLayout.AddRow(destinationTable, destinationActionRow);
        WizardPageLayout.AddRow(destinationTable, openFileAfterGeneratingCheckEdit);
        WizardPageLayout.AddRow(destinationTable, openFolderAfterGeneratingCheckEdit);

        TransferWizardLayout.Progress(progressWizardPage, progressBarMarquee, statusLabel);
        TransferWizardLayout.Error(errorOccurredWizardPage, errorTextMemoEdit, optionsButton);

        // The success table gets one more auto-size row so the please-wait label can sit in row 1,
        // column 1, under the success content.
        var successTable = TransferWizardLayout.Success(successWizardPage, pictureBox2, labelSuccessCount);
        successTable.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        WizardPageLayout.PlaceControl(successTable, pleaseWaitFinishLabel, top: 1, left: 1);

        TransferWizardLayout.Initialize(
            this,
            panelControl1,
            wizardControl,
            destinationFileTextEdit,
            typeof(ExportTestCasesWizardForm),
            new Size(583, 442),
            40,
            2);
        // The metrics are recomputed on font and DPI changes, and again on Shown, because the form
        // font can still change between construction and first display.
        FontChanged += (_, _) => UpdateExportColumnsMetrics();
        DpiChanged += (_, _) => UpdateExportColumnsMetrics();
        Shown += (_, _) => UpdateExportColumnsMetrics();
    }

    private void UpdateExportColumnsMetrics()
    {
        // These handlers can still fire while the form is closing, so nothing is touched once the
        // list is disposed.
        if (columnsToExportCheckListBox.IsDisposed) return;
        columnsToExportCheckListBox.Font = Font;
        columnsToExportCheckListBox.Appearance.Font = Font;
        columnsToExportCheckListBox.Appearance.Options.UseFont = true;
        // The glyph size is 1.5 times the font size in points, rounded up, and never less than 18.
        // For example, 9 pt gives 13.5, which rounds to 14 and is raised to 18; 14 pt gives 21.
        var imageSize = Math.Max(18, (int)Math.Ceiling(Font.SizeInPoints * 1.5));
        columnsToExportCheckListBox.ImageOptions.SvgImageSize = new Size(imageSize, imageSize);
        // Each row is as tall as the larger of the font height and the glyph scaled to device
        // pixels, plus 2 logical pixels. At 200% scaling, an 18-pixel glyph becomes 36 device
        // pixels, and the padding becomes 4.
        columnsToExportCheckListBox.ItemHeight = Math.Max(Font.Height, LogicalToDeviceUnits(imageSize)) + LogicalToDeviceUnits(2);
    }
}
