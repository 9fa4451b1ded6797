/*
 * Borderless startup form that shows a logo next to the product name and major version, centred on
 * its screen. InitializeSplashContent builds the controls once and loads the logo as an SVG from
 * an embedded resource. UpdateSplashContent then recomputes fonts, the logo bitmap, margins and
 * client size from the current form font, DPI and screen working area, and it runs again on handle
 * creation, font change, DPI change and first show. OnLayout keeps the content block centred, and
 * Dispose releases the fonts and the bitmap that the form creates itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Svg;
using SybeNix.AppVersion;

namespace SybeNix.Main.Tools.Splash
{
    public class SplashScreenForm : DevExpress.XtraEditors.XtraForm
    {
        private TableLayoutPanel _splashContent;
        private PictureBox _splashLogo;
        private Label _splashTitle;
        private Label _splashVersion;
        /// <summary>
        /// The vector source is kept so the logo can be rendered again at each new pixel size.
        /// </summary>
        private SvgImage _splashVector;
        /// <summary>
        /// These fonts are created and owned by the form, and each one is replaced and disposed on
        /// every update.
        /// </summary>
        private Font _splashTitleFont;
        private Font _splashVersionFont;

        private IContainer components;

        private void InitializeSplashContent()
        {
            Text = AppVersionInfo.AppName;
            var resources = new ComponentResourceManager(typeof(SplashScreenForm));
            _splashTitle = new Label
            {
                Name = "splashTitle",
                Text = AppVersionInfo.AppNameCore,
                AutoSize = true,
                ForeColor = Color.White,
                Margin = Padding.Empty
            };

            _splashVersion = new Label
            {
                Name = "splashVersion",
                Text = string.Format(resources.GetString("VersionFormat"), AppVersionInfo.VersionMajor),
                AutoSize = true,
                ForeColor = Color.White,
                Margin = Padding.Empty
            };

            AccessibleName = Text;

            _splashLogo = new PictureBox { Name = "splashLogo", TabStop = false, AccessibleName = AppVersionInfo.AppNameCore, SizeMode = PictureBoxSizeMode.Normal };
            // A missing embedded logo makes the constructor throw instead of showing an empty
            // splash.
            using var logoVector = typeof(SplashScreenForm).Assembly.GetManifestResourceStream("SybeNix.Main.Branding.splash-logo.svg")
                ?? throw new InvalidOperationException("The embedded splash vector logo is missing.");
            _splashVector = SvgImage.FromStream(logoVector);
            var textColumn = new TableLayoutPanel
            {
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                ColumnCount = 1, RowCount = 2, Margin = Padding.Empty, Anchor = AnchorStyles.None
            };
            textColumn.ColumnStyles.Add(new ColumnStyle());
            textColumn.RowStyles.Add(new RowStyle());
            textColumn.RowStyles.Add(new RowStyle());
            textColumn.Controls.Add(_splashTitle, 0, 0);
            textColumn.Controls.Add(_splashVersion, 0, 1);
            _splashContent = new TableLayoutPanel
            {
                Name = "splashContent",
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                ColumnCount = 2,
                RowCount = 1,
                Margin = Padding.Empty
            };
            _splashContent.ColumnStyles.Add(new ColumnStyle());
            _splashContent.ColumnStyles.Add(new ColumnStyle());
            _splashContent.RowStyles.Add(new RowStyle());
            _splashContent.Controls.Add(_splashLogo, 0, 0);
            _splashContent.Controls.Add(textColumn, 1, 0);
            Controls.Add(_splashContent);
            UpdateSplashContent();
        }

        private void UpdateSplashContent()
        {
            // InitializeComponent sets Font before these fields exist, which raises OnFontChanged
            // early, so this guard turns that call into a no-op.
            if (_splashContent == null || _splashLogo == null || _splashVector == null) return;
            SuspendLayout();
            _splashContent.SuspendLayout();
            // The old fonts are disposed only after the labels point to the new ones, so no label
            // ever refers to a disposed font.
            var oldTitleFont = _splashTitleFont;
            var oldVersionFont = _splashVersionFont;
            // Sizes follow the form font, e.g. 10 pt gives a 22 pt title and a 12 pt version line.
            _splashTitleFont = new Font("Segoe UI Light", Font.SizeInPoints * 2.2f, FontStyle.Regular, GraphicsUnit.Point);
            _splashVersionFont = new Font("Segoe UI", Font.SizeInPoints * 1.2f, FontStyle.Regular, GraphicsUnit.Point);
            _splashTitle.Font = _splashTitleFont;
            _splashVersion.Font = _splashVersionFont;
            oldTitleFont?.Dispose();
            oldVersionFont?.Dispose();
            // 96 logical pixels become 144 device pixels at 144 DPI.
            _splashLogo.Size = LogicalToDeviceUnits(new Size(96, 96));
            _splashLogo.Margin = new Padding(0, 0, LogicalToDeviceUnits(16), 0);
            _splashVersion.Margin = new Padding(0, LogicalToDeviceUnits(6), 0, 0);
            var oldImage = _splashLogo.Image;
            // A fresh bitmap is rendered at the logo's current size, and the previous one is
            // disposed after the swap.
            _splashLogo.Image = new SvgBitmap(_splashVector).Render(_splashLogo.Size);
            oldImage?.Dispose();
            var workingArea = Screen.FromControl(this).WorkingArea;
            // The margin is 48 logical pixels, capped at an eighth of the shorter working-area
            // side; e.g. at 96 DPI on a 1366×728 area, min(48, 91) = 48.
            var preferredMargin = Math.Min(LogicalToDeviceUnits(48), Math.Min(workingArea.Width, workingArea.Height) / 8);
            var preferredLogicalSize = new Size(630, 345);
            var contentMaximumSize = new Size(Math.Max(1, workingArea.Width - LogicalToDeviceUnits(16)), Math.Max(1, workingArea.Height - LogicalToDeviceUnits(16)));
            // Text width is what remains beside the logo and margins; e.g. 1904 − 96 − 16 − 96 =
            // 1696 on a 1920-wide area at 96 DPI, never below 1.
            var textMaximumWidth = Math.Max(1, contentMaximumSize.Width - _splashLogo.Width - _splashLogo.Margin.Right - preferredMargin * 2);
            // A height of 0 leaves the height unlimited, so long text wraps at this width.
            _splashVersion.MaximumSize = _splashTitle.MaximumSize = new Size(textMaximumWidth, 0);
            _splashContent.ResumeLayout(true);
            var preferredContent = _splashContent.GetPreferredSize(Size.Empty);
            var preferredClient = LogicalToDeviceUnits(preferredLogicalSize);
            // The client area is at least 630×345 scaled, grows to fit the content plus margins,
            // and is capped at the content maximum.
            ClientSize = new Size(
                Math.Min(contentMaximumSize.Width, Math.Max(preferredClient.Width, preferredContent.Width + preferredMargin * 2)),
                Math.Min(contentMaximumSize.Height, Math.Max(preferredClient.Height, preferredContent.Height + preferredMargin * 2)));
            ResumeLayout(true);
            // Once visible, the form is clamped into the working area, and Math.Max keeps the
            // clamp range valid when the form is larger than the area.
            if (Visible) Location = new Point(
                Math.Clamp(Left, workingArea.Left, Math.Max(workingArea.Left, workingArea.Right - Width)),
                Math.Clamp(Top, workingArea.Top, Math.Max(workingArea.Top, workingArea.Bottom - Height)));
        }

        private void DisposeSplashContent()
        {
            if (_splashLogo != null)
            {
                _splashLogo.Image?.Dispose();
                _splashLogo.Image = null;
            }

            _splashTitleFont?.Dispose();
            _splashTitleFont = null;
            _splashVersionFont?.Dispose();
            _splashVersionFont = null;
        }

        public SplashScreenForm()
        {
            InitializeComponent();
            DoubleBuffered = true;
            InitializeSplashContent();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            UpdateSplashContent();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateSplashContent();
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            UpdateSplashContent();
        }

        /// <summary>
        /// Centring runs after the final resize so it uses the real size.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            UpdateSplashContent();
            CenterToScreen();
        }

        /// <summary>
        /// The content is placed in the middle of the client area, and the offset goes negative if
        /// the content is larger.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (_splashContent != null)
                _splashContent.Location = new Point((ClientSize.Width - _splashContent.Width) / 2, (ClientSize.Height - _splashContent.Height) / 2);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeSplashContent();
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// With AutoScaleMode set to None, no automatic scaling happens, and all DPI scaling comes
        /// from LogicalToDeviceUnits in UpdateSplashContent.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.FromArgb(62, 155, 213);
            Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
            ClientSize = new Size(630, 345);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SplashScreenForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
        }
    }
}
