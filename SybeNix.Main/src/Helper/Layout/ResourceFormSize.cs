using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SybeNix.Main.Helper.Layout;

/// <summary>
/// A dialog's start and minimum size, read from its resources ($this.ClientSize, $this.MinimumSize) in logical
/// units and scaled to the form's DPI; the given logical sizes stand where the resources hold none.
/// </summary>
internal static class ResourceFormSize
{
    /// <summary>The minimum outer size of the form.</summary>
    internal static Size Minimum(Form form, Type resourceType, Size logicalFallback)
    {
        var value = new ComponentResourceManager(resourceType).GetObject("$this.MinimumSize");
        return form.LogicalToDeviceUnits(value is Size size && !size.IsEmpty ? size : logicalFallback);
    }

    /// <summary>The client size the form starts with.</summary>
    internal static Size StartClient(Form form, Type resourceType, Size logicalFallback) =>
        form.LogicalToDeviceUnits(DialogTableLayout.ResourceClientSize(resourceType, logicalFallback));

    /// <summary>
    /// Sets the minimum and the start size, then restores the stored window state, which may replace the start size
    /// but not make the form smaller than its minimum.
    /// </summary>
    internal static void ApplyStartAndMinimum(Form form, Type resourceType, Size logicalStartClient, Size logicalMinimum, Action restoreState)
    {
        form.MinimumSize = Minimum(form, resourceType, logicalMinimum);
        form.ClientSize = StartClient(form, resourceType, logicalStartClient);
        restoreState();
        form.Size = new Size(Math.Max(form.Width, form.MinimumSize.Width), Math.Max(form.Height, form.MinimumSize.Height));
    }
}
