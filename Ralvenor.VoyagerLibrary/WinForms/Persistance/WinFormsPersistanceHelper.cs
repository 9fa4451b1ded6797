using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace Ralvenor.VoyagerLibrary.Core.WinForms.Persistance
{
    /// <summary>
    /// How a window or control gets its stored state back.
    /// </summary>
    public class RestoreInformation
    {
        /// <summary>
        /// Put in front of the storage keys, so one control can keep several states.
        /// </summary>
        public string AdditionalPrefix { get; set; }

        /// <summary>
        /// A splitter gets its stored position as a share of the container's size (instead of in
        /// pixels), so it fits a container of another size.
        /// </summary>
        public bool AllowSplitterPercentageRestore { get; set; } = true;

        /// <summary>
        /// Without a stored state, a form is sized to this percentage of the screen's working area
        /// (0: left as designed).
        /// </summary>
        public int SuggestZoomPercent { get; set; }

        /// <summary>
        /// The suggested size keeps the form's width to height ratio.
        /// </summary>
        public bool RespectWindowRatio { get; set; } = true;

        /// <summary>
        /// A restored window is moved and shrunk into the visible screen area.
        /// </summary>
        public bool AutoCorrectPositionAndSize { get; set; } = true;
    }

    public class RestoreResult
    {
        /// <summary>
        /// The form got a stored position, so the caller must not center it.
        /// </summary>
        public bool DidMoveForm { get; set; }
    }

    /// <summary>
    /// Saves and restores the state of windows (position, size, maximized), splitters (position)
    /// and tab controls (selected page) in PersistanceHelper.Storage, under the control's name.
    /// </summary>
    public static class WinFormsPersistanceHelper
    {
        public static void SaveState(Control control) => SaveState(control, null);

        public static void SaveState(Control control, string additionalPrefix)
        {
            if (control == null) return;
            var key = keyOf(control, additionalPrefix);
            switch (control)
            {
                case Form form:
                    var bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
                    PersistanceHelper.SaveValue(key + "Left", bounds.Left);
                    PersistanceHelper.SaveValue(key + "Top", bounds.Top);
                    PersistanceHelper.SaveValue(key + "Width", bounds.Width);
                    PersistanceHelper.SaveValue(key + "Height", bounds.Height);
                    PersistanceHelper.SaveValue(key + "WindowState",
                        (form.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : form.WindowState).ToString());
                    break;
                case SplitContainer split:
                    var size = split.Orientation == Orientation.Vertical ? split.Width : split.Height;
                    PersistanceHelper.SaveValue(key + "SplitterDistance", split.SplitterDistance);
                    if (size > 0)
                        PersistanceHelper.SaveValue(key + "SplitterPercentage", (split.SplitterDistance * 100.0 / size).ToString(CultureInfo.InvariantCulture));
                    break;
                case TabControl tab:
                    PersistanceHelper.SaveValue(key + "SelectedIndex", tab.SelectedIndex);
                    break;
            }
        }

        public static RestoreResult RestoreState(Control control) => RestoreState(control, null);

        public static RestoreResult RestoreState(Control control, RestoreInformation information)
        {
            information ??= new RestoreInformation();
            var result = new RestoreResult();
            if (control == null) return result;
            var key = keyOf(control, information.AdditionalPrefix);
            switch (control)
            {
                case Form form:
                    var width = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue(key + "Width"), 0);
                    var height = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue(key + "Height"), 0);
                    if (width > 0 && height > 0)
                    {
                        var bounds = new Rectangle(
                            ConvertHelper.ToInt32(PersistanceHelper.RestoreValue(key + "Left"), form.Left),
                            ConvertHelper.ToInt32(PersistanceHelper.RestoreValue(key + "Top"), form.Top), width, height);
                        if (information.AutoCorrectPositionAndSize) bounds = fitIntoScreen(bounds);
                        form.StartPosition = FormStartPosition.Manual;
                        form.Bounds = bounds;
                        if (ConvertHelper.ToEnum(PersistanceHelper.RestoreValue(key + "WindowState"), FormWindowState.Normal) == FormWindowState.Maximized)
                            form.WindowState = FormWindowState.Maximized;
                        result.DidMoveForm = true;
                    }
                    else if (information.SuggestZoomPercent > 0)
                    {
                        form.Size = suggestedSize(form, information);
                    }
                    break;
                case SplitContainer split:
                    var size = split.Orientation == Orientation.Vertical ? split.Width : split.Height;
                    var percentage = ConvertHelper.ToDouble(PersistanceHelper.RestoreValue(key + "SplitterPercentage"), -1d);
                    var distance = information.AllowSplitterPercentageRestore && percentage >= 0 && size > 0
                        ? (int)(size * percentage / 100)
                        : ConvertHelper.ToInt32(PersistanceHelper.RestoreValue(key + "SplitterDistance"), -1);
                    if (distance > split.Panel1MinSize && distance < size - split.Panel2MinSize)
                        split.SplitterDistance = distance;
                    break;
                case TabControl tab:
                    var index = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue(key + "SelectedIndex"), -1);
                    if (index >= 0 && index < tab.TabCount) tab.SelectedIndex = index;
                    break;
            }
            return result;
        }

        private static string keyOf(Control control, string additionalPrefix) =>
            (additionalPrefix ?? string.Empty) + (string.IsNullOrEmpty(control.Name) ? control.GetType().Name : control.Name) + ".";

        private static Size suggestedSize(Form form, RestoreInformation information)
        {
            var area = Screen.FromControl(form).WorkingArea;
            var width = area.Width * information.SuggestZoomPercent / 100;
            var height = area.Height * information.SuggestZoomPercent / 100;
            if (information.RespectWindowRatio && form.Width > 0 && form.Height > 0)
            {
                var scale = Math.Min((double)width / form.Width, (double)height / form.Height);
                return new Size((int)(form.Width * scale), (int)(form.Height * scale));
            }
            return new Size(width, height);
        }

        private static Rectangle fitIntoScreen(Rectangle bounds)
        {
            var area = Screen.FromRectangle(bounds).WorkingArea;
            var width = Math.Min(bounds.Width, area.Width);
            var height = Math.Min(bounds.Height, area.Height);
            var left = Math.Max(area.Left, Math.Min(bounds.Left, area.Right - width));
            var top = Math.Max(area.Top, Math.Min(bounds.Top, area.Bottom - height));
            return new Rectangle(left, top, width, height);
        }
    }

    /// <summary>
    /// WinFormsPersistanceHelper as extension methods of the control.
    /// </summary>
    public static class PersistanceExtensions
    {
        public static RestoreResult RestoreState(this Control control, RestoreInformation information = null) =>
            WinFormsPersistanceHelper.RestoreState(control, information);

        public static void SaveState(this Control control, string additionalPrefix = null) =>
            WinFormsPersistanceHelper.SaveState(control, additionalPrefix);
    }
}
