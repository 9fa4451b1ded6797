/*
 * Shows a spinning icon in a PictureBox by drawing twelve rotated bitmaps and cycling them on a
 * WinForms timer every 75 ms. The constructor saves the designer image and size mode, then listens
 * to the picture and to every ancestor for visibility, size, handle and parent changes. `refresh`
 * renders frames for the current size and starts the timer when the control can show them;
 * `suspend` stops the timer and frees the frames. Each handler first checks that the picture still
 * shows this helper's frame; if not, the helper disposes itself. `Dispose` unhooks everything and
 * frees the frames, and restores the saved image and size mode unless another image has taken
 * over.
 */
namespace SybeNix.Main.Helper.Layout;

/// <summary>
/// Shares one retained frame cache and one UI-thread timer with a visible
/// PictureBox. Every teardown path releases pixels and returns the control to
/// its designer image and size-mode contract.
/// </summary>
internal sealed class AnimatedProgressPicture : IDisposable
{
    /// <summary>
    /// Twelve frames give 30 degrees per step; at 75 ms per tick, one full turn takes 900 ms.
    /// </summary>
    private const int FrameCount = 12;
    private readonly PictureBox _picture;
    private readonly Image? _original;
    private readonly PictureBoxSizeMode _originalSizeMode;
    private readonly System.Windows.Forms.Timer _timer = new() { Interval = 75 };
    /// <summary>
    /// Records which ancestors carry handlers, so they can be removed exactly when the parent chain
    /// changes or on dispose.
    /// </summary>
    private readonly List<Control> _ancestors = [];
    /// <summary>
    /// An empty array means no frames are rendered; `_phase` indexes into it and stays 0 while it
    /// is empty.
    /// </summary>
    private Image[] _frames = [];
    private int _phase;
    private bool _disposed;

    internal AnimatedProgressPicture(PictureBox picture)
    {
        ArgumentNullException.ThrowIfNull(picture);
        // The constructor also refuses to run off the UI thread, because every handler, the timer
        // and the Image swaps run on that thread.
        ObjectDisposedException.ThrowIf(picture.IsDisposed || picture.Disposing, picture);
        if (picture.InvokeRequired)
        {
            throw new InvalidOperationException("Progress images must be installed on the UI thread.");
        }
        _picture = picture;
        _original = picture.Image;
        _originalSizeMode = picture.SizeMode;
        // Clears the designer image so `retainOwnership` sees null, which is what it expects while
        // no frames exist.
        picture.Image = null;
        picture.SizeMode = PictureBoxSizeMode.CenterImage;
        picture.VisibleChanged += refresh;
        picture.SizeChanged += refresh;
        picture.HandleCreated += refresh;
        picture.HandleDestroyed += suspend;
        picture.Disposed += pictureDisposed;
        picture.ParentChanged += parentChanged;
        _timer.Tick += advance;
        try
        {
            // Hooks the ancestors and may render the first frames. If that throws, `Dispose`
            // removes the handlers just added and restores the saved image and size mode.
            parentChanged(this, EventArgs.Empty);
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    private void parentChanged(object? sender, EventArgs e)
    {
        if (_disposed)
        {
            return;
        }
        // Old handlers are removed first, so walking the chain again never subscribes one ancestor
        // twice.
        detachAncestors();
        // Walks up to the top-level control. A hidden ancestor makes the picture invisible, and
        // re-parenting higher up changes the chain, so both events lead back here or to `refresh`.
        for (var parent = _picture.Parent; parent != null; parent = parent.Parent)
        {
            _ancestors.Add(parent);
            parent.VisibleChanged += refresh;
            parent.ParentChanged += parentChanged;
        }
        refresh(sender, e);
    }

    private void detachAncestors()
    {
        foreach (var ancestor in _ancestors)
        {
            ancestor.VisibleChanged -= refresh;
            ancestor.ParentChanged -= parentChanged;
        }
        _ancestors.Clear();
    }

    private bool CanAnimate => !_disposed && !_picture.IsDisposed && !_picture.Disposing
        && _picture.IsHandleCreated && _picture.Visible
        && _picture.ClientSize.Width > 0 && _picture.ClientSize.Height > 0;

    private bool retainOwnership()
    {
        if (_disposed)
        {
            return false;
        }
        // The picture should show the current frame, or nothing when no frames exist. Any other
        // image means something else replaced it, so the helper gives up; `Dispose` then leaves
        // that image in place.
        if (!ReferenceEquals(_picture.Image, _frames.Length == 0 ? null : _frames[_phase]))
        {
            Dispose();
            return false;
        }
        return true;
    }

    private void refresh(object? sender, EventArgs e)
    {
        if (!retainOwnership())
        {
            return;
        }
        if (!CanAnimate)
        {
            suspend(sender, e);
            return;
        }
        try
        {
            // The frames are square and sized to the smaller client side; for example, 40x30 gives
            // 30.
            var diameter = Math.Min(_picture.ClientSize.Width, _picture.ClientSize.Height);
            // Frames are only re-rendered when none exist or the smaller side changed, so a resize
            // from 40x30 to 50x30 keeps the frames and the phase.
            if (_frames.Length == 0 || _frames[0].Width != diameter)
            {
                // The new set is built before the old one is freed. The first new frame is then
                // shown, so the next ownership check matches.
                var replacement = renderCycle(diameter);
                releaseFrames();
                _frames = replacement;
                _phase = 0;
                _picture.Image = _frames[_phase];
            }
            _timer.Start();
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    private static Image[] renderCycle(int pixels)
    {
        var frames = new Image[FrameCount];
        try
        {
            var mark = new DevExpress.Utils.Svg.SvgBitmap(SybeNix.Main.Main.ModernActionIcons.Vector("refresh", false));
            // Fit before rotating. The square render bounds are sqrt(2) times
            // the artwork's side, so rotation cannot clip it.
            var actual = Math.Max(1, (int)Math.Floor(pixels / Math.Sqrt(2)));
            // The artwork is rendered once per cycle and reused by every frame; `using` frees it
            // when the method returns.
            using var artwork = mark.Render(new Size(actual, actual), null, DevExpress.Utils.DefaultBoolean.False, DevExpress.Utils.DefaultBoolean.False);
            for (var frame = 0; frame < frames.Length; frame++)
            {
                var bitmap = new Bitmap(pixels, pixels);
                frames[frame] = bitmap;
                using var graphics = Graphics.FromImage(bitmap);
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                // Moving the origin to the centre makes the rotation turn the artwork about its
                // middle. It is then drawn centred on that origin.
                graphics.TranslateTransform(pixels / 2f, pixels / 2f);
                // Frame 3, for example, is rotated 90 degrees.
                graphics.RotateTransform(frame * 360f / FrameCount);
                graphics.DrawImage(artwork, -actual / 2f, -actual / 2f, actual, actual);
            }
            return frames;
        }
        catch
        {
            // Slots after a failed bitmap are still null, hence the `?.`.
            foreach (var frame in frames) frame?.Dispose();
            throw;
        }
    }

    private void advance(object? sender, EventArgs e)
    {
        if (!retainOwnership())
        {
            return;
        }
        if (!CanAnimate)
        {
            suspend(sender, e);
            return;
        }
        if (_frames.Length == 0)
        {
            return;
        }
        // Wraps from the last phase back to 0; for example, 11 becomes 0.
        _phase = (_phase + 1) % _frames.Length;
        _picture.Image = _frames[_phase];
    }

    private void suspend(object? sender, EventArgs e)
    {
        if (!retainOwnership())
        {
            return;
        }
        _timer.Stop();
        // A hidden control or destroyed handle holds no bitmaps. The next `refresh` re-renders
        // because `_frames` is empty.
        releaseFrames();
    }

    private void releaseFrames()
    {
        // Detaches the image only if it is one of these frames, so the control never keeps a
        // disposed bitmap, and a foreign image is left alone.
        if (_frames.Any(frame => ReferenceEquals(frame, _picture.Image)))
        {
            _picture.Image = null;
        }
        foreach (var frame in _frames)
        {
            frame.Dispose();
        }
        _frames = [];
        _phase = 0;
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }
        // Set first, so a re-entrant call, such as one from the picture's `Disposed` event,
        // returns at once.
        _disposed = true;
        _timer.Stop();
        _timer.Tick -= advance;
        _timer.Dispose();
        _picture.VisibleChanged -= refresh;
        _picture.SizeChanged -= refresh;
        _picture.HandleCreated -= refresh;
        _picture.HandleDestroyed -= suspend;
        _picture.Disposed -= pictureDisposed;
        _picture.ParentChanged -= parentChanged;
        detachAncestors();
        // Worked out before `releaseFrames`, which would null the Image and make every case look
        // owned.
        var ownsFrame = _picture.Image == null || _frames.Any(frame => ReferenceEquals(frame, _picture.Image));
        releaseFrames();
        // Restoring is skipped when the picture is being torn down or showed someone else's image.
        if (ownsFrame && !_picture.IsDisposed && !_picture.Disposing)
        {
            _picture.SizeMode = _originalSizeMode;
            _picture.Image = _original;
        }
    }

    private void pictureDisposed(object? sender, EventArgs e)
    {
        // Runs when the picture itself is disposed, so the timer and ancestor handlers are
        // released with it.
        Dispose();
    }
}
