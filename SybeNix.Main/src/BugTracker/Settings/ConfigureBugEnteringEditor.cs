/*
 * Opens ConfigureBugEnteringFieldInfosForm as a modal dialog from the property grid, loaded with
 * the current field collection. It returns the edited collection on OK and the unchanged value
 * otherwise.
 */
using System.ComponentModel;
using System.Drawing.Design;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;

namespace SybeNix.Main.BugTracker.Settings;

/// <summary>Edits the fields asked for when a bug is entered, in <see cref="ConfigureBugEnteringFieldInfosForm"/>.</summary>
public class ConfigureBugEnteringEditor : UITypeEditor
{
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        var fieldInfos = (ConfigureBugEnteringFieldInfoCollection)value;
        using var form = new ConfigureBugEnteringFieldInfosForm();
        form.SetFieldInfos(fieldInfos);
        // Returning the incoming value on Cancel leaves the grid property as it was.
        return form.ShowDialog(Form.ActiveForm) == DialogResult.OK ? form.GetFieldInfos() : value;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.Modal;

    /// <summary>
    /// The grid paints no preview next to the value.
    /// </summary>
    public override bool GetPaintValueSupported(ITypeDescriptorContext context) => false;
}
