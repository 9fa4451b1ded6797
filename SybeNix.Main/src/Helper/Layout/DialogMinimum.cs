/*
 * Computes dialog minimum sizes from the resource-designed client size plus the window frame. On
 * tabbed dialogs it also grows the height to fit the tallest visible page panel above the footer.
 * Per-form state in a weak table keeps the smallest frame and spare height seen at the current
 * DPI, and it resets when the DPI changes. Track hooks layout events to post one deferred update.
 * Update counts rapid MinimumSize changes, and during a burst it only lets the minimum grow, then
 * schedules a recheck once the burst is over.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraTab;
using ExtendedControlsLibrary.Specialized;
using Timer = System.Windows.Forms.Timer;

namespace SybeNix.Main.Helper.Layout;

internal static class DialogMinimum
{
    /// <summary>
    /// Keyed weakly so each form's state goes away with the form, without any explicit removal.
    /// </summary>
    private static readonly ConditionalWeakTable<Form, FrameInfo> Frames = new();

    private sealed class FrameInfo
    {
        /// <summary>
        /// MaxValue means "not measured yet"; FrameOf and Update only lower these values, through
        /// Math.Min.
        /// </summary>
        public Size Frame = new(int.MaxValue, int.MaxValue);
        public int Extra = int.MaxValue;
        public int Dpi;
        /// <summary>
        /// Changes and BurstStart count MinimumSize changes within the current 400 ms window.
        /// </summary>
        public int Changes;
        public long BurstStart;
        /// <summary>
        /// Recheck is the pending timer, and Rechecking is set while its callback runs, so the
        /// recheck cannot queue another timer.
        /// </summary>
        public Timer? Recheck;
        public bool Rechecking;
    }

    /// <summary>As below, with the page panels listed one by one.</summary>
    internal static void Update(Form form, Type resourceType, Size originalClient, XtraTabControl tabs, FormBottomPanel footer, params TablePanel[] pagePanels) =>
        Update(form, resourceType, originalClient, tabs, footer, (IReadOnlyList<TablePanel>)pagePanels);

    internal static void Update(Form form, Type resourceType, Size originalClient, XtraTabControl tabs, FormBottomPanel footer, IReadOnlyList<TablePanel> pagePanels)
    {
        if (!form.IsHandleCreated || form.IsDisposed || form.Disposing || tabs.IsDisposed || footer.IsDisposed)
        {
            return;
        }

        var frame = Frame(form);
        var client = DialogTableLayout.ResourceClientDevice(form, resourceType, originalClient);
        var clientRequestedSavedFrame = new Size(client.Width + frame.Width, client.Height + frame.Height);
        var panels = pagePanels
            .Where(panel => !panel.IsDisposed && panel.Visible);
        var content = panels
            .Select(ContentExtent)
            .DefaultIfEmpty()
            .Max();
        // Converts the tallest page content height into the tab control height needed to show it;
        // only the height of the result is read.
        var tabHeight = tabs.CalcSizeByPageClient(new Size(1, content)).Height;
        var info = FrameOf(form);
        // This is the client height left over beside the footer and the tabs, for example 500 - 40
        // - 400 = 60. The smallest non-negative value seen at this DPI is kept as extra space.
        var available = form.ClientSize.Height - footer.Height - tabs.Height;
        if (available >= 0)
        {
            info.Extra = Math.Min(info.Extra, available);
        }

        var extra = info.Extra == int.MaxValue ? 0 : info.Extra;
        // Example: client 400x300, frame 16x39, tab height 280, footer 40, extra 10 give width 416
        // and height max(339, 280+40+39+10=369) = 369.
        var tabSaved = new Size(clientRequestedSavedFrame.Width, Math.Max(clientRequestedSavedFrame.Height, tabHeight + footer.Height + frame.Height + extra));
        if (form.MinimumSize == tabSaved)
        {
            return;
        }

        var now = Environment.TickCount64;
        if (now - info.BurstStart > 400)
        {
            info.BurstStart = now;
            info.Changes = 0;
        }

        // The seventh change within 400 ms counts as a burst. From then on, the new minimum is
        // raised to at least the current one, and a recheck retries later without that clamp.
        if (++info.Changes > 6)
        {
            var settled = new Size(Math.Max(tabSaved.Width, form.MinimumSize.Width), Math.Max(tabSaved.Height, form.MinimumSize.Height));
            if (settled != tabSaved)
            {
                tabSaved = settled;
                QueueRecheck(form, info, () => Update(form, resourceType, originalClient, tabs, footer, pagePanels));
            }
        }

        if (form.MinimumSize != tabSaved)
        {
            form.MinimumSize = tabSaved;
        }
    }

    private static void QueueRecheck(Form form, FrameInfo info, Action update)
    {
        if (info.Recheck is not null || info.Rechecking)
        {
            return;
        }

        // 401 ms is just past the 400 ms burst window.
        var timer = new Timer { Interval = 401 };
        info.Recheck = timer;
        // Unsubscribed in Stop; if the form is disposed first, the handler stops and disposes the
        // timer.
        form.Disposed += Dispose;
        timer.Tick += Tick;
        timer.Start();

        void Dispose(object? sender, EventArgs e)
        {
            Stop();
        }

        void Tick(object? sender, EventArgs e)
        {
            Stop();
            if (!form.IsHandleCreated || form.IsDisposed || form.Disposing)
            {
                return;
            }

            // Resetting the counter lets this update run without the growth-only clamp, and
            // Rechecking stops it from queuing another timer.
            info.BurstStart = Environment.TickCount64;
            info.Changes = 0;
            info.Rechecking = true;
            try
            {
                update();
            }
            finally
            {
                info.Rechecking = false;
            }
        }

        void Stop()
        {
            timer.Stop();
            timer.Dispose();
            form.Disposed -= Dispose;
            info.Recheck = null;
        }
    }

    private static Size Frame(Form form)
    {
        return FrameOf(form).Frame;
    }

    private static FrameInfo FrameOf(Form form)
    {
        var info = Frames.GetOrCreateValue(form);
        // The cached frame and extra space are in device pixels, so a DPI change discards both
        // values.
        if (info.Dpi != form.DeviceDpi)
        {
            info.Dpi = form.DeviceDpi;
            info.Frame = new Size(int.MaxValue, int.MaxValue);
            info.Extra = int.MaxValue;
        }

        // The frame is the window size minus the client size, and the smallest frame measured at
        // this DPI is the one kept.
        info.Frame = new Size(
            Math.Min(info.Frame.Width, form.Width - form.ClientSize.Width),
            Math.Min(info.Frame.Height, form.Height - form.ClientSize.Height));
        return info;
    }

    private static int ContentExtent(TablePanel panel)
    {
        // This is the panel's bottom edge plus its parent's vertical padding, which is the page
        // client height the panel needs.
        return panel.Top + panel.Height + (panel.Parent?.Padding.Vertical ?? 0);
    }

    /// <summary>As below, with the page panels listed one by one.</summary>
    internal static void Track(Form form, Action update, XtraTabControl tabs, FormBottomPanel footer, params TablePanel[] pagePanels) =>
        Track(form, update, tabs, footer, (IReadOnlyList<TablePanel>)pagePanels);

    internal static void Track(Form form, Action update, XtraTabControl tabs, FormBottomPanel footer, IReadOnlyList<TablePanel> pagePanels)
    {
        // Stays true until the posted callback runs, so any number of events before then lead to a
        // single update call.
        var queued = false;
        void QueueUpdate(object? sender, EventArgs e)
        {
            if (queued || !form.IsHandleCreated || form.IsDisposed || form.Disposing)
            {
                return;
            }

            queued = true;
            form.BeginInvoke(new Action(() =>
            {
                queued = false;
                if (!form.IsHandleCreated || form.IsDisposed || form.Disposing || tabs.IsDisposed || footer.IsDisposed)
                {
                    return;
                }

                update();
            }));
        }

        foreach (var panel in pagePanels)
        {
            panel.SizeChanged += QueueUpdate;
            panel.FontChanged += QueueUpdate;
            panel.VisibleChanged += QueueUpdate;
        }

        tabs.SelectedPageChanged += delegate { QueueUpdate(null, EventArgs.Empty); };
        footer.SizeChanged += QueueUpdate;
        form.FontChanged += QueueUpdate;
        form.Shown += QueueUpdate;
    }

    internal static void Fit(Form form, Type resourceType, Size originalClient) => Fit(form, resourceType, originalClient, 0);

    /// <summary>
    /// Sets the minimum to the scaled design client size, raised to any required client width or
    /// height, plus the cached frame. Zero requirements leave the design size as it is.
    /// </summary>
    internal static void Fit(Form form, Type resourceType, Size originalClient, int requiredClientHeight, int requiredClientWidth = 0)
    {
        if (!form.IsHandleCreated || form.IsDisposed || form.Disposing)
        {
            return;
        }

        var frame = Frame(form);
        var client = DialogTableLayout.ResourceClientDevice(form, resourceType, originalClient);
        var fitted = new Size(
            Math.Max(client.Width, requiredClientWidth) + frame.Width,
            Math.Max(client.Height, requiredClientHeight) + frame.Height);
        if (form.MinimumSize != fitted)
        {
            form.MinimumSize = fitted;
        }
    }
}
