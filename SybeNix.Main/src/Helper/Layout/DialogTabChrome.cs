/*
 * Strips frame, padding and margins around the tab controls a form holds directly, so the tabs
 * reach the dialog edges. OwnedTabs walks the control tree and stops at each tab control. It does
 * not descend into user controls, tab pages or wizards. Apply then climbs from each tab through
 * plain wrapper containers toward the form, clearing spacing while each container holds only that
 * branch plus footers or dock bars.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using DevExpress.XtraWizard;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Specialized;

namespace SybeNix.Main.Helper.Layout;

internal static class DialogTabChrome
{
    internal static void Apply(Form form)
    {
        // ToArray finishes the lazy tree walk before any control is changed.
        foreach (var tab in OwnedTabs(form).ToArray())
        {
            MyXtraTabControl.RemovePageFrame(tab);

            Control branch = tab;
            for (var container = branch.Parent;
                container is not null && IsWrapper(container, form);
                container = container.Parent)
            {
                // The climb stops at the first container holding other content, so that container
                // keeps its own spacing.
                if (!container.Controls.Cast<Control>().All(
                    child => ReferenceEquals(child, branch) || IsFooterOrDockBar(child)))
                {
                    break;
                }

                branch.Margin = Padding.Empty;
                container.Padding = Padding.Empty;
                if (container is TablePanel containerPanel)
                {
                    containerPanel.UseSkinIndents = false;
                }

                // The form itself counts as a wrapper, and the climb ends there.
                if (ReferenceEquals(container, form))
                {
                    break;
                }

                branch = container;
            }
        }
    }

    internal static IEnumerable<MyXtraTabControl> OwnedTabs(Control root)
    {
        foreach (Control control in root.Controls)
        {
            if (control is MyXtraTabControl tab)
            {
                yield return tab;
                continue;
            }

            if (control is UserControl or XtraTabPage or WizardControl)
            {
                continue;
            }

            foreach (var owned in OwnedTabs(control))
            {
                yield return owned;
            }
        }
    }

    private static bool IsWrapper(Control control, Form form)
    {
        // Panel, PanelControl and XtraScrollableControl are matched by exact type, so their
        // subclasses are not treated as wrappers.
        return ReferenceEquals(control, form) ||
               control is TablePanel ||
               control.GetType() == typeof(Panel) ||
               control.GetType() == typeof(PanelControl) ||
               control.GetType() == typeof(XtraScrollableControl);
    }

    private static bool IsFooterOrDockBar(Control control)
    {
        return control is FormBottomPanel or BarDockControl;
    }
}
