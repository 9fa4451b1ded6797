/*
 * Widens a DevExpress ComboBoxEdit's popup to fit its longest item text, measured in the editor's
 * font. The popup is never narrower than the editor and never wider than the working area of the
 * screen that shows it.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace SybeNix.Main.Helper.ExtendedControl;

internal static class ComboBoxLayoutHelper
{
    public static void FitPopupWidthToItems(this ComboBoxEdit editor)
    {
        int maxTextWidth = 0;
        foreach (var item in editor.Properties.Items)
        {
            // A ComboBoxItem is measured by its Value's text and any other item by ToString. A
            // null text measures as the empty string, which has width 0.
            string? itemText =
                item is DevExpress.XtraEditors.Controls.ComboBoxItem comboItem
                    ? comboItem.Value?.ToString()
                    : item?.ToString();

            maxTextWidth = Math.Max(maxTextWidth,
                                    TextRenderer.MeasureText(
                                                             itemText ?? string.Empty,
                                                             editor.GetViewInfo().Appearance.Font,
                                                             System.Drawing.Size.Empty,
                                                             TextFormatFlags.SingleLine |
                                                             TextFormatFlags.NoPrefix).Width);
        }

        // The 36 logical units of padding are scaled for DPI. Example: longest text 200, editor
        // 150, padding 36 gives 236, and on a 1920-wide screen the popup width is 236.
        int desiredWidth = maxTextWidth + editor.LogicalToDeviceUnits(36);
        int screenWidth = Screen.FromControl(editor).WorkingArea.Width;
        editor.Properties.PopupFormWidth = Math.Min(screenWidth, Math.Max(editor.Width, desiredWidth));
    }
}
