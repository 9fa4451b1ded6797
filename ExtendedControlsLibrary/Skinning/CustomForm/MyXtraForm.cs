using System.Runtime.CompilerServices;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.Skinning.CustomForm;

public class MyXtraForm : XtraForm
{
    private static readonly ConditionalWeakTable<Form, BarManager> OwnBarManagers = new();

    /// <summary>
    /// The bar manager that gives the editors on a form their context menus: the form's own one if it
    /// has bars, else one made once for the form. Null while the control is on no form.
    /// </summary>
    public static BarManager CheckGetMenuBarManager(Control control)
    {
        var form = control.FindForm();
        if (form == null) return null;

        var dockControl = descendants(form).OfType<BarDockControl>().FirstOrDefault(dock => dock.Manager != null);
        return dockControl?.Manager ?? OwnBarManagers.GetValue(form, owner => new BarManager { Form = owner });
    }

    private static IEnumerable<Control> descendants(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(child => descendants(child).Prepend(child));
}
