/*
 * Helpers that keep the licensing dialogs DPI-aware. P builds a Padding whose four sides are
 * converted from logical to device pixels for a form. KeepOriginalClient ties the form's
 * MinimumSize to a size derived from the form's resource type, and reapplies it after loading,
 * showing, DPI or font changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using SybeNix.Main.Helper.Layout;

namespace SybeNix.Main.Licensing;

internal static class LicensingLayout
{
    /// <summary>
    /// Example: at 150% scaling, P(form, 10, 0, 10, 4) gives a padding of 15, 0, 15, 6.
    /// </summary>
    internal static Padding P(Form form, int left, int top, int right, int bottom)
    {
        return new Padding(form.LogicalToDeviceUnits(left), form.LogicalToDeviceUnits(top),
            form.LogicalToDeviceUnits(right), form.LogicalToDeviceUnits(bottom));
    }

    internal static void KeepOriginalClient(Form form, Type resourceType)
    {
        form.Load += (sender, e) => ApplyMinimum();
        form.Shown += (sender, e) => ApplyMinimum();
        form.DpiChanged += (sender, e) => ApplyMinimum();
        form.FontChanged += (sender, e) => ApplyMinimum();
        return;

        void ApplyMinimum()
        {
            // The events can fire before the handle exists or after disposal, so the update is
            // skipped in those cases. The size is assigned only when it differs, which avoids
            // triggering a resize and layout pass for nothing.
            if (!form.IsHandleCreated || form.IsDisposed)
            {
                return;
            }

            var desired = DialogTableLayout.ResourceMinimumOuter(form, resourceType, Size.Empty);
            if (form.MinimumSize != desired)
            {
                form.MinimumSize = desired;
            }
        }
    }
}
