using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;

namespace SybeNix.Main.Helper.Layout;

/// <summary>
/// The shared page layout of the import and export wizards: a progress page, an error page, a
/// success page and the form's sizing around the wizard.
/// </summary>
internal static class TransferWizardLayout
{
    internal static TablePanel Progress(Control page, Control progress, LabelControl status)
    {
        var table = WizardPageLayout.CreateTable(page, true);
        WizardPageLayout.AddRow(table, progress);
        WizardPageLayout.AddRow(table, status);
        return table;
    }

    internal static TablePanel Error(Control page, MemoEdit errorText, SimpleButton options)
    {
        var table = WizardPageLayout.CreateTable(page);
        WizardPageLayout.AddRow(table, errorText, true);
        errorText.Properties.ReadOnly = true;
        WizardPageLayout.AddRow(table, options);
        WizardPageLayout.ConfigureButton(options);
        return table;
    }

    /// <summary>Puts the picture at row 0, column 0 and the summary beside it at column 1.</summary>
    internal static TablePanel Success(Control page, PictureBox picture, LabelControl summary)
    {
        var table = WizardPageLayout.CreateTable(page, true);
        table.Columns.Insert(0, new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
        table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
        WizardPageLayout.PlaceControl(table, picture, 0, 0);
        WizardPageLayout.ConfigurePicture(picture);
        WizardPageLayout.PlaceControl(table, summary, 0, 1);
        return table;
    }

    /// <summary>
    /// Docks the wizard into the form, keeps the path field at least
    /// <paramref name="fieldCharacters"/> average characters wide and the form at least its
    /// resource size, with room for <paramref name="fieldLines"/> lines of text beside the pages.
    /// </summary>
    internal static void Initialize(Form form, Control panel, WizardControl wizard, Control field,
        Type resourceType, Size resourceClient, int fieldCharacters, int fieldLines)
    {
        panel.Dock = wizard.Dock = DockStyle.Fill;
        form.FormBorderStyle = FormBorderStyle.Sizable;
        foreach (BaseWizardPage page in wizard.Pages)
            page.Padding = Padding.Empty;

        void Refit()
        {
            if (form.IsDisposed || form.Disposing)
                return;
            var average = TextRenderer.MeasureText("x", form.Font).Width;
            field.MinimumSize = new Size(average * fieldCharacters, 0);
            var content = DialogTableLayout.ResourceClientDevice(form, resourceType, resourceClient);
            var height = Math.Max(content.Height, form.Font.Height * (8 + fieldLines) + form.LogicalToDeviceUnits(170));
            form.MinimumSize = new Size(content.Width, height) + (form.Size - form.ClientSize);
        }

        form.FontChanged += (_, _) => Refit();
        form.DpiChanged += (_, _) => Refit();
        form.Shown += (_, _) => Refit();
    }
}

/// <summary>Restores a wizard's saved size, falling back to its resource size.</summary>
internal static class WizardOriginalSize
{
    internal static void Load(Form form, Type resourceType, Size fallback, Action restoreState) =>
        DialogTableLayout.LoadWithOriginalSize(form, resourceType, fallback, restoreState);

    /// <summary>As above, for the forms' own <c>RestoreState</c>, whose result (a state was found) is not needed here.</summary>
    internal static void Load(Form form, Type resourceType, Size fallback, Func<bool> restoreState) =>
        DialogTableLayout.LoadWithOriginalSize(form, resourceType, fallback, () => restoreState());
}
