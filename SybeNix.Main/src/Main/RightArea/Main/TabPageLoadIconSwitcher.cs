/*
 * Animates a spinning refresh bitmap in a tab page header while work runs, then puts back the
 * header's earlier image options. A Windows Forms timer on the UI thread drives it. After a
 * one-second delay the first tick saves the current image options, and each tick after that draws
 * a newly rotated frame. The switcher releases when finished, when the tab is disposed, or when
 * other code replaces the header image. A weak table maps each tab page to its active switcher, so
 * starting a new one releases the old one. MarkAsFinished can be called from any thread, but off
 * the UI thread it only sets a flag for the next tick.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using DevExpress.Utils;
using DevExpress.Utils.Svg;
using DevExpress.XtraTab;
using ExtendedControlsLibrary.Skinning.CustomTabControl;

namespace SybeNix.Main.Main.RightArea.Main;

    /// <summary>
/// Shows a rotating refresh icon on a tab page while its content is loading.
/// </summary>
public sealed class TabPageLoadIconSwitcher : IDisposable
{
    /// <summary>
    /// Weak keys keep this table from holding disposed tab pages alive, and each page has at most
    /// one registered switcher.
    /// </summary>
    private static readonly ConditionalWeakTable<MyXtraTabPage, TabPageLoadIconSwitcher> Owners = new();
    private readonly MyXtraTabPage _tabPage;
    private readonly OnSwitchOnDelegate? _onSwitchOnDelegate;
    private readonly System.Windows.Forms.Timer _timer;
    /// <summary>
    /// Read in the constructor, which must run on the UI thread; MarkAsFinished compares against it
    /// to decide whether it may release at once.
    /// </summary>
    private readonly int _uiThread = Environment.CurrentManagedThreadId;
    /// <summary>
    /// Ticks do nothing until one second has passed, so loads that finish sooner never show the
    /// icon.
    /// </summary>
    private readonly Stopwatch _delay = Stopwatch.StartNew();
    private XtraTabPageImageOptions? _original;
    private Image? _source;
    private Image? _frame;
    /// <summary>
    /// Rotation step from 0 to 11, at 30 degrees per step, so twelve 50 ms ticks make one full turn
    /// in about 600 ms.
    /// </summary>
    private int _phase;
    /// <summary>
    /// Integer flag so other threads can set it with Interlocked; the tick reads it with Volatile.
    /// </summary>
    private int _finished;
    private bool _released;

    public delegate void OnSwitchOnDelegate();

    /// <param name="tabPage">The tab page to decorate.</param>
    /// <param name="onSwitchOnDelegate">Called once after the first frame is shown.</param>
    public TabPageLoadIconSwitcher(MyXtraTabPage tabPage, OnSwitchOnDelegate? onSwitchOnDelegate = null)
    {
        ArgumentNullException.ThrowIfNull(tabPage);

        // A Windows Forms timer raises Tick on the thread that created it, so all later work stays
        // on the UI thread.
        if (tabPage.InvokeRequired)
            throw new InvalidOperationException("Tab loading must start on the UI thread.");

        ObjectDisposedException.ThrowIf(tabPage.IsDisposed || tabPage.Disposing, tabPage);

        _tabPage = tabPage;
        _onSwitchOnDelegate = onSwitchOnDelegate;

        // The previous switcher restores its saved options and unregisters first; otherwise
        // Owners.Add would throw for a key that already exists.
        if (Owners.TryGetValue(tabPage, out TabPageLoadIconSwitcher? previous))
            previous.release();

        Owners.Add(tabPage, this);
        _timer = new System.Windows.Forms.Timer { Interval = 50 };
        _timer.Tick += timerTick;
        _tabPage.Disposed += tabDisposed;
        _timer.Start();
    }

    /// <summary>Stops animation and restores the original icon.</summary>
    public void MarkAsFinished()
    {
        // Off the UI thread only the flag is set, and the next tick does the release.
        Interlocked.Exchange(ref _finished, 1);

        if (Environment.CurrentManagedThreadId == _uiThread)
            release();
    }

    /// <inheritdoc />
    public void Dispose()
    {
        MarkAsFinished();
    }

    private void tabDisposed(object? sender, EventArgs e)
    {
        release();
    }

    private void timerTick(object? sender, EventArgs e)
    {
        if (_released)
            return;

        if (Volatile.Read(ref _finished) != 0 || _tabPage.IsDisposed || _tabPage.Disposing)
        {
            release();
            return;
        }

        if (_delay.ElapsedMilliseconds < 1000)
            return;

        try
        {
            // The first visible tick saves the header options before the first frame overwrites
            // them.
            if (_original is null)
            {
                _original = new XtraTabPageImageOptions(null!);
                _original.Assign(_tabPage.ImageOptions);
                renderFrame();

                // The callback is skipped if finishing was signalled while the frame was being
                // drawn.
                if (Volatile.Read(ref _finished) == 0)
                    _onSwitchOnDelegate?.Invoke();
            }
            else if (ReferenceEquals(_tabPage.ImageOptions.Image, _frame) &&
                _tabPage.ImageOptions.SvgImage is null)
            {
                // Another frame is drawn only while the header still shows this instance's last
                // frame; any other image means other code took over, and the else branch releases.
                renderFrame();
            }
            else
            {
                release();
            }
        }
        catch
        {
            release();
            throw;
        }

        // The callback may have finished the work, so release now instead of one tick later.
        if (Volatile.Read(ref _finished) != 0)
            release();
    }

    private void renderFrame()
    {
        XtraTabControl? owner = _tabPage.TabControl;
        int dpi = owner?.DeviceDpi ?? _tabPage.DeviceDpi;
        Font font = owner?.AppearancePage.Header.Font ?? _tabPage.Font;
        // Example: dpi 144 and a 9 pt font give ceil(16 × 1.5 × 1) = 24 pixels. vectorSize is
        // floor(24 / √2) = 16, so the rotated square always fits.
        int iconSize = Math.Max(16,
            (int)Math.Ceiling(16 * dpi / 96d * Math.Max(1d, font.SizeInPoints / 10d)));
        int vectorSize = Math.Max(1, (int)Math.Floor(iconSize / Math.Sqrt(2d)));

        // The SVG is rendered again only when the size changes; a null source also takes this
        // branch.
        if (_source?.Width != vectorSize)
        {
            Image rendered = new SvgBitmap(ModernActionIcons.Vector("refresh", false)).Render(
                new Size(vectorSize,
                    vectorSize),
                null,
                DefaultBoolean.False,
                DefaultBoolean.False);
            _source?.Dispose();
            _source = rendered;
        }

        var bitmap = new Bitmap(iconSize, iconSize);

        try
        {
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                graphics.TranslateTransform(iconSize / 2f, iconSize / 2f);
                graphics.RotateTransform(_phase * 30);
                graphics.DrawImage(_source!, -vectorSize / 2f, -vectorSize / 2f, vectorSize, vectorSize);
            }

            // Clearing the SVG lets the bitmap show, and the identity checks in the tick and in
            // release depend on it.
            _tabPage.ImageOptions.SvgImage = null;
            _tabPage.ImageOptions.Image = bitmap;
        }
        catch
        {
            bitmap.Dispose();
            throw;
        }

        // The old frame is disposed only after the new one is assigned, so the header never shows
        // a disposed image.
        Image? previous = _frame;
        _frame = bitmap;
        _phase = (_phase + 1) % 12;
        previous?.Dispose();
    }

    private void release()
    {
        // Repeat calls do nothing, so the tick, the tab's Disposed event, MarkAsFinished and a
        // successor can all call it.
        if (_released)
            return;

        _released = true;
        Interlocked.Exchange(ref _finished, 1);
        _timer.Stop();
        _timer.Tick -= timerTick;
        _timer.Dispose();
        _tabPage.Disposed -= tabDisposed;

        // Only the registered owner restores, and only if its own frame is still showing.
        if (Owners.TryGetValue(_tabPage, out TabPageLoadIconSwitcher? owner) && ReferenceEquals(owner, this))
        {
            Owners.Remove(_tabPage);

            if (!_tabPage.IsDisposed && !_tabPage.Disposing && _original is not null &&
                ReferenceEquals(_tabPage.ImageOptions.Image, _frame) && _tabPage.ImageOptions.SvgImage is null)
            {
                _tabPage.ImageOptions.Assign(_original);
            }
        }

        _frame?.Dispose();
        _source?.Dispose();
        _frame = _source = null;
        _original = null;
    }
}
