/*
 * Keeps a host control padded by 16 logical units, scaled to its DPI, while its direct child table
 * keeps zero padding and skin indents off. One local handler does the work. It is hooked to handle
 * creation, DPI change and padding change on both controls, and it runs once at bind time.
 */
using System;
using System.Windows.Forms;
using DevExpress.Utils.Layout;

namespace SybeNix.Main.Helper.Layout;

internal static class DialogContentInset
{
    internal static void Bind(Control boundary, TablePanel table)
    {
        // Host padding only insets the table when the table sits directly inside the host, so any
        // other parent is rejected.
        if (table.Parent != boundary)
        {
            throw new ArgumentException("The content table must be a direct child of its inset host.", nameof(table));
        }

        table.UseSkinIndents = false;
        // Blocks re-entry, because setting Padding below raises PaddingChanged, which calls Update
        // again on the same thread.
        var updating = false;
        void Update(object? sender, EventArgs e)
        {
            if (updating || boundary.IsDisposed || boundary.Disposing || table.IsDisposed)
            {
                return;
            }

            updating = true;
            try
            {
                // For example, at 144 DPI the 16 logical units become 24 device pixels.
                var expected = new Padding(boundary.LogicalToDeviceUnits(16));
                if (boundary.Padding != expected)
                {
                    boundary.Padding = expected;
                }

                if (table.Padding != Padding.Empty)
                {
                    table.Padding = Padding.Empty;
                }
            }
            finally
            {
                updating = false;
            }
        }

        boundary.HandleCreated += Update;
        boundary.DpiChangedAfterParent += Update;
        table.HandleCreated += Update;
        table.DpiChangedAfterParent += Update;
        boundary.PaddingChanged += Update;
        table.PaddingChanged += Update;
        Update(null, EventArgs.Empty);
    }
}
