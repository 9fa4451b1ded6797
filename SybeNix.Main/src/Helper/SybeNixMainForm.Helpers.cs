/*
 * Configures the icons, tables and buttons of wizard pages built from DevExpress TablePanels.
 * Per-control helper objects are kept in ConditionalWeakTables or held by their own event
 * subscriptions. They react to font, size and DPI events by resizing or re-rendering their icon,
 * and they unhook themselves when the control is disposed. Table helpers build a single-column
 * table, optionally inside a scrollable viewport, and append rows in order, so tab order and
 * outer-margin trimming depend on the final cell positions. The success layout shrinks its picture
 * to whatever height is left after the wrapped caption.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using BugTrackerApi;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.Utils.Svg;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using Ralvenor.VoyagerLibrary.Core;
using SybeNix.Main.Properties;
using SybeNix.RuntimeClientServerShared;

namespace SybeNix.Main.Helper
{
    /// <summary>
    /// Holds the event wiring for one PictureEdit so its information icon tracks the control's font
    /// and DPI.
    /// </summary>
    internal sealed class VariantInformationPicture
    {
        /// <summary>
        /// The weak table lets the helper live exactly as long as its PictureEdit without keeping
        /// the control alive, and GetValue creates at most one helper per control, so handlers are
        /// never attached twice.
        /// </summary>
        private static readonly ConditionalWeakTable<PictureEdit, VariantInformationPicture> Pictures = new ConditionalWeakTable<PictureEdit, VariantInformationPicture>();

        private readonly PictureEdit _picture;

        private VariantInformationPicture(PictureEdit picture)
        {
            _picture = picture;
            SemanticIcons.ConfigureIndicator(picture);
            picture.FontChanged += OnMetricsChanged;
            picture.Properties.Appearance.Changed += OnMetricsChanged;
            picture.DpiChangedAfterParent += OnMetricsChanged;
            picture.Disposed += OnDisposed;
        }

        public static void Configure(PictureEdit picture)
        {
            if (picture.IsDisposed || picture.Disposing)
                return;

            // Repeated calls reuse the existing helper and only recompute its size.
            Pictures.GetValue(picture, control => new VariantInformationPicture(control)).UpdateMetrics();
        }

        private void UpdateMetrics()
        {
            // The icon is 16 logical pixels and grows with fonts above 10pt but never shrinks: 9pt
            // gives max(1, 0.9) = 1 and 16; 12.5pt gives 1.25 and 20; 15pt gives 24.
            var logicalSize = (int)Math.Ceiling(
                16f * Math.Max(1f, _picture.Font.SizeInPoints / 10f));

            // Size is set in device pixels, while the icon itself is applied with the logical
            // size.
            _picture.Size = _picture.LogicalToDeviceUnits(new Size(logicalSize, logicalSize));
            SemanticIcons.Apply(_picture, "information", logicalSize);
        }

        /// <summary>
        /// Updates at once, then posts a second update that runs after the current message, so font
        /// or DPI values that settle later in the same change are picked up.
        /// </summary>
        private void OnMetricsChanged(object sender, EventArgs e)
        {
            UpdateMetrics();
            // BeginInvoke needs a window handle, so the deferred pass is only posted once one
            // exists.
            if (_picture.IsHandleCreated)
                _picture.BeginInvoke(new Action(() =>
                {
                    // The control may have been disposed between posting and running.
                    if (!_picture.IsDisposed && !_picture.Disposing)
                        UpdateMetrics();
                }));
        }

        /// <summary>
        /// Unhooks every handler and drops the table entry, so a later Configure on the same
        /// control would build a fresh helper.
        /// </summary>
        private void OnDisposed(object sender, EventArgs e)
        {
            _picture.FontChanged -= OnMetricsChanged;
            _picture.Properties.Appearance.Changed -= OnMetricsChanged;
            _picture.DpiChangedAfterParent -= OnMetricsChanged;
            _picture.Disposed -= OnDisposed;
            Pictures.Remove(_picture);
            _picture.SvgImage = null;
        }
    }

    internal static class WizardPageLayout
    {
        /// <summary>
        /// Swaps a PictureBox's image for a warning icon rendered at the box's client size,
        /// remembering the image it replaced so Release can put it back.
        /// </summary>
        private sealed class WarningPicture
        {
            private readonly PictureBox _picture;
            private readonly Image _original;
            private Image _rendered;

            public WarningPicture(PictureBox picture)
            {
                _picture = picture;
                // Captured only when the helper is created, i.e. on the first SetWarningPicture
                // after any Release.
                _original = picture.Image;
                picture.ClientSizeChanged += OnMetricsChanged;
                picture.DpiChangedAfterParent += OnMetricsChanged;
                picture.Disposed += OnDisposed;
            }

            public void Render()
            {
                if (_picture.IsDisposed || _picture.Disposing)
                    return;

                var size = _picture.ClientSize;
                // With no usable size nothing is rendered; the next ClientSizeChanged tries again.
                if (size.Width <= 0 || size.Height <= 0)
                    return;
                // Skips rendering when the shown bitmap already matches the size and has not been
                // replaced.
                if (_rendered != null && _rendered.Size == size && _picture.Image == _rendered)
                    return;

                var renderer = new SvgBitmap(Main.ModernActionIcons.Vector("sign_warning"));
                var rendered = renderer.Render(
                    size,
                    null);
                // The new bitmap is assigned before the old one is disposed, so the box never
                // displays a disposed image.
                var previous = _rendered;
                _rendered = rendered;
                _picture.Image = rendered;
                previous?.Dispose();
            }

            private void OnMetricsChanged(object sender, EventArgs e)
            {
                // If something else has replaced the rendered image since, the helper releases
                // itself instead of painting over it; with nothing rendered yet it just renders.
                if (_rendered == null || _picture.Image == _rendered)
                    Render();
                else
                    Release();
            }

            private void OnDisposed(object sender, EventArgs e)
            {
                Release();
            }

            /// <summary>
            /// Detaches the helper and removes it from the table, so a later SetWarningPicture
            /// records the then-current image as the new original.
            /// </summary>
            public void Release()
            {
                _picture.ClientSizeChanged -= OnMetricsChanged;
                _picture.DpiChangedAfterParent -= OnMetricsChanged;
                _picture.Disposed -= OnDisposed;
                WarningPictures.Remove(_picture);
                // The original is restored only while the rendered bitmap is still shown; a
                // disposing box gets null instead.
                if (_picture.Image == _rendered)
                    _picture.Image = _picture.IsDisposed || _picture.Disposing ? null : _original;
                _rendered?.Dispose();
                _rendered = null;
            }
        }

        /// <summary>
        /// Keeps a success table sized to its viewport: the caption takes its wrapped height at the
        /// available width and the picture gets the rest, capped at 256 logical pixels. It stays
        /// alive through the table's event subscriptions.
        /// </summary>
        private sealed class SuccessPictureLayout
        {
            private readonly TablePanel _table;
            private readonly PictureBox _picture;
            private readonly LabelControl _caption;
            private readonly Control _viewport;
            /// <summary>
            /// Re-entrancy guard: the sizes set in Update raise the table's Layout event, which
            /// calls Update again.
            /// </summary>
            private bool _updating;
            /// <summary>
            /// These four fields are the key for the last caption measurement; it is redone only
            /// when text, font, width or DPI changes.
            /// </summary>
            private string _measuredText;
            private Font _measuredFont;
            private int _measuredWidth;
            private int _measuredDpi;

            public SuccessPictureLayout(TablePanel table, PictureBox picture, LabelControl caption)
            {
                _table = table;
                _picture = picture;
                _caption = caption;
                // The viewport is the table's parent when the layout is attached and is not
                // followed if the table is moved.
                _viewport = table.Parent;
                _table.Layout += OnLayout;
                _viewport.ClientSizeChanged += OnMetricsChanged;
                _caption.TextChanged += OnMetricsChanged;
                _caption.FontChanged += OnMetricsChanged;
                _table.DpiChangedAfterParent += OnMetricsChanged;
                _table.Disposed += OnDisposed;
                Update();
            }

            private void OnLayout(object sender, LayoutEventArgs e)
            {
                Update();
            }

            private void OnMetricsChanged(object sender, EventArgs e)
            {
                Update();
            }

            private void Update()
            {
                // A viewport without height has not been laid out yet, so nothing is measured.
                if (_updating || _table.IsDisposed || _viewport.ClientSize.Height <= 0)
                    return;

                _updating = true;
                try
                {
                    // With a 400-pixel viewport and 12 pixels of padding per side, the caption
                    // wraps within 376 pixels; the floor of 1 keeps the measure width positive.
                    var availableWidth = Math.Max(
                        1,
                        _viewport.ClientSize.Width - _table.Padding.Horizontal);
                    var font = _caption.Appearance.GetFont();
                    if (_measuredText != _caption.Text
                        || !Equals(_measuredFont, font)
                        || _measuredWidth != availableWidth
                        || _measuredDpi != _caption.DeviceDpi)
                    {
                        // Old constraints are cleared first so they do not clamp the preferred
                        // size being measured.
                        _caption.MinimumSize = _caption.MaximumSize = Size.Empty;
                        const int measuredWidth = 0;
                        var preferred = _caption.GetPreferredSize(new Size(availableWidth, 0));
                        // A zero width in Minimum/MaximumSize leaves width unconstrained, so only
                        // the caption's height is pinned and docking sets its width.
                        var size = new Size(measuredWidth, preferred.Height);
                        _caption.MaximumSize = _caption.MinimumSize = size;
                        _caption.Height = size.Height;
                        _measuredText = _caption.Text;
                        _measuredFont = font;
                        _measuredWidth = availableWidth;
                        _measuredDpi = _caption.DeviceDpi;
                    }

                    // Example at 96 DPI: viewport height 500, padding 24 and caption 40 leave 436;
                    // minus the 8-pixel gap gives 428, capped to 256. A 60-pixel viewport leaves
                    // 0, so the picture is hidden.
                    var captionHeight = _caption.MinimumSize.Height;
                    var availableHeight = Math.Max(
                        0,
                        _viewport.ClientSize.Height - _table.Padding.Vertical - captionHeight);
                    var gap = _picture.LogicalToDeviceUnits(8);
                    var desiredHeight = Math.Min(
                        _picture.LogicalToDeviceUnits(256),
                        Math.Max(0, availableHeight - gap));
                    // The gap below the picture exists only while the picture has height.
                    var margin = new Padding(
                        0,
                        0,
                        0,
                        desiredHeight > 0 ? gap : 0);
                    var pictureSize = new Size(0, desiredHeight);

                    // Properties are assigned only when they differ, to avoid extra layout passes.
                    if (_picture.Margin != margin)
                        _picture.Margin = margin;

                    if (_picture.MinimumSize != pictureSize
                        || _picture.MaximumSize != pictureSize)
                    {
                        _picture.MaximumSize = _picture.MinimumSize = pictureSize;
                        _picture.Height = desiredHeight;
                    }

                    // In the 500-pixel example the table becomes 24 + 40 + 256 + 8 = 328 pixels
                    // high.
                    var desiredTableHeight = _table.Padding.Vertical
                        + captionHeight
                        + desiredHeight
                        + (desiredHeight > 0 ? gap : 0);
                    if (_table.Height != desiredTableHeight)
                        _table.Height = desiredTableHeight;

                    // The picture's row is hidden together with the picture when no height is
                    // left, so it leaves no gap.
                    var row = _table.Rows[_table.GetRow(_picture)];
                    var visible = desiredHeight > 0;
                    if (row.Visible != visible)
                    {
                        row.Visible = visible;
                        _picture.Visible = visible;
                    }
                }
                finally
                {
                    _updating = false;
                }
            }

            private void OnDisposed(object sender, EventArgs e)
            {
                _table.Layout -= OnLayout;
                _viewport.ClientSizeChanged -= OnMetricsChanged;
                _caption.TextChanged -= OnMetricsChanged;
                _caption.FontChanged -= OnMetricsChanged;
                _table.DpiChangedAfterParent -= OnMetricsChanged;
                _table.Disposed -= OnDisposed;
            }
        }

        /// <summary>
        /// One WarningPicture per PictureBox, weakly keyed so the box can be collected.
        /// </summary>
        private static readonly ConditionalWeakTable<PictureBox, WarningPicture> WarningPictures = new ConditionalWeakTable<PictureBox, WarningPicture>();
        /// <summary>
        /// Both toggle images are built once and shared by every toggle button.
        /// </summary>
        private static readonly SvgImage CompactPlus = CreateCompactToggleImage(true);
        private static readonly SvgImage CompactMinus = CreateCompactToggleImage(false);

        /// <summary>
        /// Pins the toggle button to 18x18 device pixels beside a centred caption and shows a plus
        /// image while its text is "+" and a minus image for any other text.
        /// </summary>
        public static void ConfigureCompactToggle(SimpleButton button, LabelControl caption)
        {
            void ConfigureButton()
            {
                button.AutoSize = false;
                button.Dock = DockStyle.None;
                button.Anchor = AnchorStyles.Left;
                button.Padding = Padding.Empty;
                button.Margin = new Padding(0, 0, button.LogicalToDeviceUnits(8), 0);
                // The device size is recomputed from the logical size, which is why this runs
                // again on handle creation and DPI change.
                button.MinimumSize = button.MaximumSize = button.Size = button.LogicalToDeviceUnits(new Size(18, 18));
                button.ImageOptions.Location = ImageLocation.MiddleLeft;
                button.ImageOptions.SvgImageSize = new Size(10, 10);
            }

            void UpdateImage()
            {
                button.ImageOptions.SvgImage = button.Text == "+"
                    ? CompactPlus
                    : CompactMinus;
            }

            caption.Margin = Padding.Empty;
            caption.Dock = DockStyle.Fill;
            caption.Appearance.TextOptions.VAlignment = VertAlignment.Center;
            ConfigureButton();
            UpdateImage();
            button.HandleCreated += (sender, e) => ConfigureButton();
            button.DpiChangedAfterParent += (sender, e) => ConfigureButton();
            button.TextChanged += (sender, e) => UpdateImage();
        }

        private static SvgImage CreateCompactToggleImage(bool plus)
        {
            // The minus is a 10x2 horizontal bar; the plus adds a 2x10 vertical bar across its
            // middle.
            var extra = plus ? "<rect x='4' y='0' width='2' height='10'/>" : "";
            var svg = "<svg xmlns='http://www.w3.org/2000/svg' width='10' height='10' viewBox='0 0 10 10'>" +
                      "<g fill='#000000'><rect x='0' y='4' width='10' height='2'/>" + extra + "</g></svg>";
            // The stream only lives until the image has been read from it.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(svg)))
                return SvgImage.FromStream(stream);
        }

        /// <summary>As below; the tables are drawn with square corners, rounded ones being a look the panels here don't draw.</summary>
        public static TablePanel CreateTable(Control page, bool roundCorners, bool scroll = false) => CreateTable(page, scroll);

        /// <summary>As below; without growHeight the table keeps its content's height at the top of the page instead of filling it.</summary>
        public static TablePanel CreateTable(Control page, bool growHeight, bool scroll = false, bool roundCorners = false)
        {
            // Without growHeight and without scrolling, the table is top-docked and autosized; a
            // scrolling table is top-docked and autosized already.
            var table = CreateTable(page, scroll);
            if (!growHeight && !scroll)
            {
                table.Dock = DockStyle.Top;
                table.AutoSize = true;
            }
            return table;
        }

        /// <summary>
        /// Builds the one-column table. With scroll, it sits top-docked and autosizing inside a
        /// filling scrollable control, so scrollbars appear once its content outgrows the page;
        /// otherwise it fills the page.
        /// </summary>
        public static TablePanel CreateTable(Control page, bool scroll = false)
        {
            Control viewport = page;
            if (scroll)
            {
                var scrollable = new XtraScrollableControl
                {
                    Name = page.Name + "Scroll",
                    Dock = DockStyle.Fill,
                    AutoScroll = true
                };
                viewport = scrollable;
                page.Controls.Add(viewport);
                // In WinForms the front-most control is docked last, so the filling control takes
                // the space left by other docked siblings.
                viewport.BringToFront();
            }

            var table = new TablePanel
            {
                Name = page.Name + "TablePanel",
                Dock = scroll ? DockStyle.Top : DockStyle.Fill,
                AutoSize = scroll,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(12),
                Margin = Padding.Empty
            };
            // The single column takes the full width; AddRow always places controls in column 0.
            table.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            viewport.Controls.Add(table);
            table.BringToFront();
            return table;
        }

        /// <summary>As below; a growing row takes the height the table has left.</summary>
        public static void AddRow(TablePanel table, Control control, bool grow, bool fill = false) => AddRow(table, control, fill: grow || fill);

        /// <summary>
        /// Rows are appended at index Rows.Count. A fill row is Relative 100 and shares the
        /// leftover height; other rows size to content.
        /// </summary>
        public static void AddRow(TablePanel table, Control control, bool fill = false)
        {
            var row = table.Rows.Count;
            table.Rows.Add(new TablePanelRow(fill ? TablePanelEntityStyle.Relative : TablePanelEntityStyle.Auto, fill ? 100 : 1));
            PlaceControl(table, control, row, 0);
        }

        public static void PlaceControl(TablePanel table, Control control, int row, int column)
        {
            table.Controls.Add(control);
            table.SetCell(control, row, column);
            control.Dock = DockStyle.Fill;
            // Every cell gets an 8-pixel right and bottom gap; TrimOuterCellSpacing removes it on
            // the last column and row.
            control.Margin = new Padding(0, 0, 8, 8);
            control.MinimumSize = control.MaximumSize = Size.Empty;
            // Tab order follows cell order: with one column, row 3 gets 3; with two columns, row
            // 1, column 1 gets 3.
            control.TabIndex = row * table.Columns.Count + column;
            if (control is LabelControl label)
            {
                label.AutoSizeMode = LabelAutoSizeMode.Vertical;
                label.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
                label.Appearance.TextOptions.VAlignment = VertAlignment.Top;
            }
            if (control is CheckEdit check)
            {
                check.AutoSizeInLayoutControl = true;
                check.Properties.AutoWidth = false;
                check.Properties.AutoHeight = true;
                check.Properties.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
                check.Properties.Appearance.TextOptions.VAlignment = VertAlignment.Top;
                check.Properties.GlyphVerticalAlignment = VertAlignment.Top;
            }
        }

        /// <summary>
        /// Depends on the final row and column counts, so it belongs after the last AddRow or
        /// PlaceControl. A control in column 0 with span 1 in a one-column table satisfies 0 + 1
        /// &gt;= 1 and loses its right margin.
        /// </summary>
        public static void TrimOuterCellSpacing(TablePanel table)
        {
            table.UseSkinIndents = false;
            foreach (Control control in table.Controls)
            {
                var margin = control.Margin;
                if (table.GetColumn(control) + table.GetColumnSpan(control) >= table.Columns.Count)
                    margin.Right = 0;
                if (table.GetRow(control) + table.GetRowSpan(control) >= table.Rows.Count)
                    margin.Bottom = 0;
                control.Margin = margin;
            }
        }

        /// <summary>
        /// Hiding the row as well as the control removes the row's space. The row is reset to Auto,
        /// so a previously filling row stops taking leftover height.
        /// </summary>
        public static void SetAutoRowVisible(Control control, bool visible)
        {
            control.Visible = visible;
            if (control.Parent is TablePanel table)
            {
                var row = table.Rows[table.GetRow(control)];
                row.Visible = visible;
                row.Style = TablePanelEntityStyle.Auto;
                row.Height = 1f;
                table.PerformLayout();
            }
        }

        public static void ShowDisabledBack(CustomizeCommandButtonsEventArgs e)
        {
            // Makes the Back button visible; its enabled state is left unchanged.
            e.PrevButton.Visible = true;
        }

        public static void AlignActionsRight(FlowLayoutPanel actions)
        {
            // Right-to-left flow puts the first control at the right edge, and each control keeps
            // an 8-pixel gap on its left.
            actions.FlowDirection = FlowDirection.RightToLeft;
            actions.Dock = DockStyle.Right;
            foreach (Control control in actions.Controls)
                control.Margin = new Padding(8, 0, 0, 8);
        }

        public static void ConfigureButton(SimpleButton button)
        {
            button.AutoSize = true;
            button.Dock = DockStyle.Right;
            button.Anchor = AnchorStyles.Right;
            // Autosizing may widen the button for longer text, but not below 75x28 logical pixels.
            button.MinimumSize = button.LogicalToDeviceUnits(new Size(75, 28));
        }

        public static void SetWarningPicture(PictureBox picture)
        {
            if (picture.IsDisposed || picture.Disposing)
                return;

            // Creates the helper on first use and renders at once; later calls only re-render when
            // the size changed or the image was replaced.
            WarningPictures.GetValue(picture, control => new WarningPicture(control)).Render();
        }

        public static void RestorePicture(PictureBox picture)
        {
            // Does nothing for a box that never got, or already released, a warning picture.
            if (WarningPictures.TryGetValue(picture, out var state))
                state.Release();
        }

        public static void ConfigurePicture(PictureBox picture)
        {
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            picture.Dock = DockStyle.Top;
            picture.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            // Min and max are both 48x48 logical pixels, fixing the picture at that size in device
            // units.
            var size = picture.MinimumSize = picture.MaximumSize =
                picture.LogicalToDeviceUnits(new Size(48, 48));
            picture.Size = size;
        }

        /// <summary>
        /// Adds the picture row and then the caption row, both sized to content, and hands sizing
        /// over to SuccessPictureLayout.
        /// </summary>
        public static void AddSuccessContent(
            TablePanel success,
            PictureBox picture,
            LabelControl label)
        {
            AddRow(success, picture);
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            picture.Margin = new Padding(0, 0, 0, 8);

            AddRow(success, label);
            label.Margin = Padding.Empty;
            label.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            success.UseSkinIndents = false;
            // AutoSize is turned off because SuccessPictureLayout sets the table height itself.
            success.AutoSize = false;
            new SuccessPictureLayout(success, picture, label);
        }
    }
}
