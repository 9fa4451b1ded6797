namespace SybeNix.Main.Helper.Layout;

/// <summary>The width a dialog's resources give it (its "$this.ClientSize"), in device pixels.</summary>
internal static class ResourceWidth
{
    /// <summary>
    /// Widens the form's client area to the resource width (<paramref name="fallback"/> when the resources hold
    /// none), scaled to the screen; a wider restored width and the height stay.
    /// </summary>
    internal static void Apply(Form form, Type resourceType, Size fallback)
    {
        var width = form.LogicalToDeviceUnits(DialogTableLayout.ResourceClientSize(resourceType, fallback).Width);
        if (form.ClientSize.Width < width) form.ClientSize = new Size(width, form.ClientSize.Height);
    }
}
