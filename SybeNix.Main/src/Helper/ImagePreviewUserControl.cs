/*
 * Shows an image preview inside a bordered panel, or a centered error text in its place.
 * DisplayFile, DisplayImage and the Image setter swap the picture through setPreviewImage, which
 * disposes only images this control loaded itself, while HideImage and showError clear it.
 * UpdateImageSizeMode chooses between centering and zooming whenever an image is set or the
 * picture box resizes. The control takes on its parent's font, and font, DPI, size or handle
 * changes re-measure the error label. Once a handle exists, repeated triggers are folded into a
 * single queued BeginInvoke.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Imaging;

namespace SybeNix.Main.Helper;

public class ImagePreviewUserControl : Base.ExtendedUserControlBase
{
    #region Attributes

    /// <summary>
    /// Guards the one-time layout setup in CheckDoInitialize.
    /// </summary>
    private readonly Lock _thisLock = new Lock();
    /// <summary>
    /// Set while CheckDoInitialize changes docking, so the picture box's SizeChanged handler skips
    /// UpdateImageSizeMode during setup.
    /// </summary>
    private bool _ignoreSizeChanged;
    /// <summary>
    /// True only while an image was shown successfully; UpdateImageSizeMode returns early
    /// otherwise.
    /// </summary>
    private bool _imageLoaded;
    private bool _initialized;
    /// <summary>
    /// Image to dispose on the next swap or on Dispose; it holds only images loaded from file here,
    /// never images passed in by callers.
    /// </summary>
    private Image _ownedPreviewImage;
    /// <summary>
    /// Parent whose FontChanged event this control is subscribed to, kept so the handler can be
    /// removed when the parent changes or the control is disposed.
    /// </summary>
    private Control _previewFontParent;
    /// <summary>
    /// True while a measurement is queued through BeginInvoke, so further triggers do not queue
    /// another one.
    /// </summary>
    private bool _previewMetricsQueued;
    #endregion

    #region Constructors, Initialization

    public ImagePreviewUserControl()

    {
        InitializeComponent();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Set this to null for clearing image (will be done automatically)
    /// </summary>
    public Image Image
    {
        get => pictureBox.Image;
        set
        {
            if (value == null)
            {
                HideImage();
                return;
            }

            DisplayImage(value);
        }
    }

    #endregion

    #region Operations

    /// <summary>
    /// Clears current displayed image (sets to null and hide preview).
    /// </summary>
    public void HideImage()
    {
        errorLabel.Visible = false;
        pictureBox.Visible = true;
        setPreviewImage(null);
        _imageLoaded = false;

        infoToolTip.RemoveAll();
    }

    /// <summary>
    /// HideImage also hides the error label and removes the tooltips, which is all a reset needs.
    /// </summary>
    public void ResetError()
    {
        HideImage();
    }


    public Size DisplayFile(FileInfo filePath)
    {
        CheckDoInitialize();

        // A missing file shows the not-found message and returns Size.Empty instead of throwing.
        if (filePath.Exists)
        {
            errorLabel.Visible = false;
            pictureBox.Visible = true;

            try
            {
                // Load image using ImageHelper
                Image image = ImageHelper.LoadImage(
                    filePath.FullName, 
                    false,  // cacheResult
                    null);  // renderInformation (null = use defaults)
                
                // Marked as owned because the image was created here, so the next swap or Dispose
                // releases it.
                setPreviewImage(image, true);

                _imageLoaded = true;
                UpdateImageSizeMode();
                return image.Size;
            }
            catch (Exception x)
            {
                // Log it
                LogCentral.Current.LogError("Error during displaying image '" + filePath.FullName + "'.", x);

                showError(x);
                return Size.Empty;
            }
        }

        showError(Properties.Resources.SR_ImagePreviewUserControl_DisplayFile_ImageFileNotFound);
        return Size.Empty;
    }

    /// <summary>
    /// Zeigt das angegebene Bild an.
    /// </summary>
    /// <param name="image">Anzuzeigendes Bild</param>
    /// <returns>Bildgröße des dargestellten Bildes</returns>
    public Size DisplayImage(Image image)
    {
        CheckDoInitialize();

        errorLabel.Visible = false;
        pictureBox.Visible = true;

        // Checked after the visibility reset, so a null image ends in the cleared state with the
        // picture box visible.
        if (image == null)
        {
            HideImage();
            return Size.Empty;
        }

        try
        {
            // Not owned, so disposing the caller's image stays with the caller.
            setPreviewImage(image);
            _imageLoaded = true;

            UpdateImageSizeMode();
            return image.Size;
        }
        catch (Exception x)
        {
            // Log it
            LogCentral.Current.LogError("Error during displaying in-memory image.", x);

            showError(x);
            return Size.Empty;
        }
    }

    private void showError(string errorMessage)
    {
        errorLabel.Visible = true;
        pictureBox.Visible = false;
        setPreviewImage(null);
        _imageLoaded = false;

        infoToolTip.RemoveAll();
        errorLabel.Text = errorMessage;
        measurePreviewError();
    }

    private void showError(Exception x)
    {
        // The message-based overload removes all tooltips first, so the exception text has to be
        // attached afterwards.
        showError(Properties.Resources.SR_ImagePreviewUserControl_ShowError_CannotBeDisplayed);
        infoToolTip.SetToolTip(errorLabel, x.Message);
    }

    #endregion

    #region Event Handling

    private void ImagePreviewUserControl_Load(object sender, EventArgs e)
    {
        CheckDoInitialize();
    }

    private void pictureBox_SizeChanged(object sender, EventArgs e)
    {
        if (!_ignoreSizeChanged)
        {
            UpdateImageSizeMode();
        }
    }

    private void UpdateImageSizeMode()
    {
        if (!_imageLoaded)
        {
            return;
        }

        if (pictureBox?.Image == null)
        {
            return;
        }

        // Centers only when the image is smaller in both dimensions: a 200×100 image in a 300×150
        // box is centered, while a 400×100 image is zoomed to fit.
        if (pictureBox.Image.Width < pictureBox.Width && pictureBox.Image.Height < pictureBox.Height)
        {
            pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
        }
        else
        {
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
        }
    }

    private void CheckDoInitialize()
    {
        if (!_initialized)
        {
            // Set before taking the lock, so any later call skips the setup at once.
            _initialized = true;

            lock (_thisLock)
            {
                _ignoreSizeChanged = true;
                try
                {
                    // Form initialisieren
                    pictureBox.Dock = DockStyle.Fill;
                    pictureBox.Visible = true;
                    errorLabel.Visible = false;
                }
                finally
                {
                    _ignoreSizeChanged = false;
                }
            }
        }
    }

    /// <summary>
    /// Releases the owned preview image before the designer components and the base control.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            disposePreviewImage();
        }

        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    ///     Required method for Designer support - do not modify
    ///     the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImagePreviewUserControl));
        panel1 = new System.Windows.Forms.Panel();
        panel2 = new System.Windows.Forms.Panel();
        errorLabel = new System.Windows.Forms.Label();
        pictureBox = new System.Windows.Forms.PictureBox();
        infoToolTip = new System.Windows.Forms.ToolTip(components);
        panel1.SuspendLayout();
        panel2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)pictureBox).BeginInit();
        SuspendLayout();
        // 
        // panel1
        // 
        panel1.AccessibleDescription = null;
        panel1.AccessibleName = null;
        resources.ApplyResources(panel1, "panel1");
        panel1.BackColor = System.Drawing.Color.FromArgb(127, 157, 185);
        panel1.BackgroundImage = null;
        panel1.Controls.Add(panel2);
        panel1.Font = null;
        panel1.Name = "panel1";
        infoToolTip.SetToolTip(panel1, resources.GetString("panel1.ToolTip"));
        // 
        // panel2
        // 
        panel2.AccessibleDescription = null;
        panel2.AccessibleName = null;
        resources.ApplyResources(panel2, "panel2");
        panel2.BackColor = System.Drawing.SystemColors.Window;
        panel2.BackgroundImage = null;
        panel2.Controls.Add(errorLabel);
        panel2.Controls.Add(pictureBox);
        panel2.Font = null;
        panel2.Name = "panel2";
        infoToolTip.SetToolTip(panel2, resources.GetString("panel2.ToolTip"));
        // 
        // errorLabel
        // 
        errorLabel.AccessibleDescription = null;
        errorLabel.AccessibleName = null;
        resources.ApplyResources(errorLabel, "errorLabel");
        errorLabel.BackColor = System.Drawing.SystemColors.Window;
        errorLabel.ForeColor = System.Drawing.SystemColors.ControlText;
        errorLabel.Font = null;
        errorLabel.Name = "errorLabel";
        infoToolTip.SetToolTip(errorLabel, resources.GetString("errorLabel.ToolTip"));
        // 
        // pictureBox
        // 
        pictureBox.AccessibleDescription = null;
        pictureBox.AccessibleName = null;
        resources.ApplyResources(pictureBox, "pictureBox");
        pictureBox.BackgroundImage = null;
        pictureBox.Font = null;
        pictureBox.ImageLocation = null;
        pictureBox.Name = "pictureBox";
        pictureBox.TabStop = false;
        infoToolTip.SetToolTip(pictureBox, resources.GetString("pictureBox.ToolTip"));
        pictureBox.SizeChanged += new System.EventHandler(pictureBox_SizeChanged);
        // 
        // infoToolTip
        // 
        infoToolTip.IsBalloon = true;
        // 
        // ImagePreviewUserControl
        // 
        AccessibleDescription = null;
        AccessibleName = null;
        resources.ApplyResources(this, "$this");
        AutoScaleDimensions = new SizeF(7F, 17F);
        AutoScaleMode = AutoScaleMode.Font;
        BackgroundImage = null;
        Controls.Add(panel1);
        Font = null;
        Name = "ImagePreviewUserControl";
        infoToolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
        Load += new System.EventHandler(ImagePreviewUserControl_Load);
        panel1.ResumeLayout(false);
        panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)pictureBox).EndInit();
        ResumeLayout(false);
        initializePreviewLayout();
    }

    #endregion

    private IContainer components;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.PictureBox pictureBox;
    private System.Windows.Forms.Label errorLabel;
    private System.Windows.Forms.ToolTip infoToolTip;

    private void setPreviewImage(Image image, bool owned = false)
    {
        // Returning early on the same image keeps it from being disposed below while it is still
        // displayed.
        if (pictureBox.Image == image)
        {
            return;
        }

        // The old owned image is disposed only after the picture box has switched away from it.
        Image previous = _ownedPreviewImage;
        pictureBox.Image = image;
        _ownedPreviewImage = owned ? image : null;
        previous?.Dispose();
    }

    private void disposePreviewImage()
    {
        _ownedPreviewImage?.Dispose();
        _ownedPreviewImage = null;
    }

    /// <summary>
    /// Moves the FontChanged subscription from the old parent to the new one, then applies the new
    /// parent's font at once.
    /// </summary>
    protected override void OnParentChanged(EventArgs e)
    {
        if (_previewFontParent != null)
        {
            _previewFontParent.FontChanged -= followPreviewParentFont;
        }

        base.OnParentChanged(e);
        _previewFontParent = Parent;
        if (_previewFontParent != null)
        {
            _previewFontParent.FontChanged += followPreviewParentFont;
        }

        followPreviewParentFont(this, EventArgs.Empty);
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        followPreviewParentFont(this, EventArgs.Empty);
    }

    /// <summary>
    /// Copies the parent's font, then re-measures the error label because the wrapped text height
    /// depends on the font.
    /// </summary>
    private void followPreviewParentFont(object sender, EventArgs e)
    {
        if (_previewFontParent != null)
        {
            Font = _previewFontParent.Font;
        }

        queuePreviewErrorMetrics();
    }

    private void initializePreviewLayout()
    {
        // Unsubscribes on disposal so the parent no longer holds a handler pointing at this
        // control.
        Disposed += (_, _) =>
        {
            if (_previewFontParent != null)
            {
                _previewFontParent.FontChanged -= followPreviewParentFont;
            }

            _previewFontParent = null;
        };
        panel2.Padding = Padding.Empty;
        panel2.AutoScroll = true;
        errorLabel.Margin = Padding.Empty;
        // The label is sized and placed by hand in measurePreviewError rather than docked, so it
        // can grow taller than the auto-scrolling panel.
        errorLabel.Dock = DockStyle.None;
        errorLabel.AutoSize = false;
        errorLabel.AutoEllipsis = false;
        errorLabel.TextAlign = ContentAlignment.MiddleCenter;
        panel2.SizeChanged += (_, _) => queuePreviewErrorMetrics();
        FontChanged += (_, _) => queuePreviewErrorMetrics();
        DpiChangedAfterParent += (_, _) => queuePreviewErrorMetrics();
        HandleCreated += (_, _) => queuePreviewErrorMetrics();
        queuePreviewErrorMetrics();
    }

    private void queuePreviewErrorMetrics()
    {
        // Without a handle, BeginInvoke cannot be used, so the measurement runs at once.
        if (!IsHandleCreated)
        {
            measurePreviewError();
            return;
        }

        if (_previewMetricsQueued || IsDisposed || Disposing)
        {
            return;
        }

        _previewMetricsQueued = true;
        BeginInvoke(new Action(() =>
        {
            // Cleared before measuring so that triggers raised later can queue a new pass.
            _previewMetricsQueued = false;
            if (!IsDisposed && !Disposing)
            {
                measurePreviewError();
            }
        }));
    }

    private void measurePreviewError()
    {
        if (errorLabel == null || panel2 == null)
        {
            return;
        }

        errorLabel.Font = Font;
        // Eight logical pixels scaled to the current DPI, for example 16 device pixels at 200
        // percent.
        var padding = LogicalToDeviceUnits(8);
        errorLabel.Padding = new Padding(padding);
        var width = Math.Max(1, panel2.ClientSize.Width);
        // Wraps the text to the panel width minus padding on both sides, with unbounded height: a
        // panel 300 wide with padding 8 gives a 284-wide area.
        var textSize = TextRenderer.MeasureText(errorLabel.Text, Font,
            new Size(Math.Max(1, width - padding * 2), int.MaxValue),
            TextFormatFlags.Left | TextFormatFlags.Top | TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);
        // The label is at least as tall as the panel; taller text makes the panel scroll, for
        // example text 400 high with padding 8 in a 300-high panel gives 416.
        errorLabel.Size = new Size(width,
            Math.Max(panel2.ClientSize.Height, textSize.Height + padding * 2));
        // Placed at the panel's scroll offset so the label's top follows the scrolled content.
        errorLabel.Location = panel2.AutoScrollPosition;
    }

    #endregion
}
