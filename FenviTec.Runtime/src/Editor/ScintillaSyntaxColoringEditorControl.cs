/*
 * Wraps a ScintillaNET editor in a themed panel for viewing and editing code or markup with syntax
 * coloring. The editor is built by doInitialize, either from the parameterized constructors or
 * from Initialize after the default constructor, which leaves it unset. The editor sits in an
 * inner panel with left padding, while this panel's own padding and back color draw an optional
 * one-pixel border. Colors and font come from GarravioSkinHelper and are reapplied by
 * ApplyScintillaTheme on theme, font, DPI and handle changes. The editor's key, preprocess and
 * text events are forwarded through this control's own events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ScintillaNET;
using FenviTec.Runtime.Configuration;

namespace FenviTec.Runtime.Editor
{
    public class ScintillaSyntaxColoringEditorControl : MyThinBorderPanel
    {
        /// <summary>
        /// Null until doInitialize runs; ReadOnly, Focus and the Text and Enabled setters
        /// dereference it without a check, so they need Initialize or a parameterized constructor
        /// first.
        /// </summary>
        private MyScintilla _codeEditorControl;
        /// <summary>
        /// Kept so OnCreateControl and ApplyScintillaTheme can reapply the border padding and color
        /// after construction.
        /// </summary>
        private bool _border;
        private IContainer components;
        /// <summary>
        /// Guards BindScintillaTheme so the static ThemeChanged handler and the Disposed and
        /// HandleCreated hooks are added only once.
        /// </summary>
        private bool _themeBound;

        public event EventHandler<HandlePreProcessMessageEventArgs> HandlePreProcessMessage;
        public event EventHandler? ContentTextChanged;

        /// <summary>
        /// Leaves the editor unbuilt; callers must follow with Initialize.
        /// </summary>
        public ScintillaSyntaxColoringEditorControl()
        {
            InitializeComponent();
        }

        public ScintillaSyntaxColoringEditorControl(string language)
        {
            InitializeComponent();

            if (!DesignMode)
            {
                doInitialize(true, language);
            }
        }

        public ScintillaSyntaxColoringEditorControl(bool border, string language)
        {
            InitializeComponent();

            if (!DesignMode)
            {
                doInitialize(border, language);
            }
        }

        /// <summary>
        /// Builds the editor for controls made with the default constructor; unlike the
        /// constructors it does not check DesignMode.
        /// </summary>
        public void Initialize(bool border, string language)
        {
            doInitialize(border, language);
        }

        public Control EditorControl => _codeEditorControl;

        private void doInitialize(bool border, string language)
        {
            _border = border;

            _codeEditorControl =
                new MyScintilla
                {
                    Dock = DockStyle.Fill,
                };

            _codeEditorControl.HandlePreProcessMessage += _codeEditorControl_HandlePreProcessMessage;
            _codeEditorControl.KeyDown += _codeEditorControl_KeyDown;
            _codeEditorControl.TextChanged += _codeEditorControl_ModifiedChanged;

            // The 7-pixel left padding keeps text off the edge; ApplyScintillaTheme later gives
            // this panel the editor's background color.
            var containingPanel =
                new MyPureBorderlessPanelControl
                {
                    BackColor = GarravioSkinHelper.DialogBackgroundColor,
                    Dock = DockStyle.Fill,
                    Padding = new Padding(7, 0, 0, 0),
                };

            containingPanel.Controls.Add(_codeEditorControl);

            // With a border, this panel's back color shows only through its 1-pixel padding, which
            // draws the outline around the inner panel.
            if (border)
            {
                BackColor = GarravioSkinHelper.ControlBorderColor;

                Padding = new Padding(1);
            }
            else
            {
                BackColor = Color.White;
                Padding = new Padding(0);
            }

            Controls.Add(containingPanel);

            // The lexer must be set before theming, because ApplyScintillaTheme picks its extra
            // style colors from LexerName.
            coreInitialize(language);

            _codeEditorControl.TabWidth = 4;

            // Binding before the first apply means later theme changes and the first handle
            // creation also restyle the editor.
            BindScintillaTheme();
            ApplyScintillaFont();
        }

        /// <summary>
        /// Font name and size live in the default style, so a font change needs the full theme
        /// pass.
        /// </summary>
        private void ApplyScintillaFont()
        {
            ApplyScintillaTheme();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            ApplyScintillaFont();
        }

        /// <summary>
        /// Reapplies so the default style follows the font after a DPI change.
        /// </summary>
        protected override void OnDpiChangedAfterParent(EventArgs e)
        {
            base.OnDpiChangedAfterParent(e);
            ApplyScintillaFont();
        }

        /// <summary>
        /// Hooked to TextChanged, so ContentTextChanged fires on every text change, with this
        /// control as sender.
        /// </summary>
        private void _codeEditorControl_ModifiedChanged(object sender, EventArgs e)
        {
            ContentTextChanged?.Invoke(this, e);
        }

        public event KeyEventHandler EditorKeyDown;

        /// <summary>
        /// Passes the inner editor, not this control, as the sender.
        /// </summary>
        private void _codeEditorControl_KeyDown(object sender, KeyEventArgs e)
        {
            EditorKeyDown?.Invoke(sender, e);
        }

        /// <summary>
        /// This event handler gets eaten faster than it can be used
        /// So don't consume standard things like CTRL-S I guess...
        /// </summary>
        private void _codeEditorControl_HandlePreProcessMessage(object sender,
            HandlePreProcessMessageEventArgs e)
        {
            // Handlers get the same args object MyScintilla created, so a Result set here is what
            // its PreProcessMessage returns.
            HandlePreProcessMessage?.Invoke(sender, e);
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ReadOnly
        {
            get { return _codeEditorControl.ReadOnly; }
            set { _codeEditorControl.ReadOnly = value; }
        }

        private void coreInitialize(string language)
        {
            _codeEditorControl.BorderStyle = BorderStyle.None;
            _codeEditorControl.WrapMode = WrapMode.Word;
            // Html and Markdown both map to the hypertext lexer; any other name goes to Scintilla
            // lower-cased, so CSharp becomes csharp. A null language throws here.
            _codeEditorControl.LexerName =
                language.ToLowerInvariant() switch
                {
                    "html" or "markdown" => "hypertext",
                    _ => language.ToLowerInvariant()
                };

            // Folding is switched off and margin 1 is given zero width.
            _codeEditorControl.SetProperty("fold", "0");
            _codeEditorControl.SetProperty("fold.compact", "0");
            _codeEditorControl.Margins[1].Width = 0;

            _codeEditorControl.ModifyAttempt += _codeEditorControl_ReadOnlyModifyAttempt;
        }

        private void _codeEditorControl_ReadOnlyModifyAttempt(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Hides Control.Focus so keyboard focus ends in the inner editor rather than this panel.
        /// </summary>
        public new void Focus()
        {
            base.Focus();
            _codeEditorControl.Focus();
        }

        /// <summary>
        /// Reasserts the padding chosen in doInitialize once the control is created; with the
        /// default constructor and no Initialize, _border is false and the padding becomes 0.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            Padding = _border ? new Padding(1) : new Padding(0);
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            // Returns null in design mode or before the editor exists.
            get => DesignMode ? null : _codeEditorControl?.Text;
            set
            {
                if (DesignMode)
                {
                    return;
                }

                _codeEditorControl.Text = value;

                // The control does not colorize until needed which is bad when wanting to print. That's why:
                _codeEditorControl.Colorize(0, -1);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public new bool Enabled
        {
            // In design mode the control always reports enabled and ignores assignments; otherwise
            // this panel and the editor change together.
            get => DesignMode || base.Enabled;
            set
            {
                if (DesignMode)
                {
                    return;
                }

                base.Enabled = value;
                _codeEditorControl.Enabled = value;
            }
        }

        /// <summary>
        /// IsModified is false when no editor has been built.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsModified => _codeEditorControl?.Modified ?? false;

        /// <summary>
        /// ControlValue maps any object to Text through ToString, and null to a null Text.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object ControlValue
        {
            get => Text;
            set => Text = value?.ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ScintillaSyntaxColoringEditorControl));
            SuspendLayout();
            Name = "ScintillaSyntaxColoringEditorControl";
            ResumeLayout(false);
        }

        /// <summary>
        /// The Disposed hook removes the handler from the static ThemeChanged event, which would
        /// otherwise keep this control referenced and call into it after disposal. The
        /// HandleCreated hook applies the theme that ScintillaThemeChanged skips while no handle
        /// exists.
        /// </summary>
        private void BindScintillaTheme()
        {
            if (_themeBound)
            {
                return;
            }

            _themeBound = true;
            GarravioSkinHelper.ThemeChanged += ScintillaThemeChanged;
            Disposed += (_, _) => GarravioSkinHelper.ThemeChanged -= ScintillaThemeChanged;
            HandleCreated += (_, _) => ApplyScintillaTheme();
        }

        private void ScintillaThemeChanged(object? sender, EventArgs args)
        {
            if (IsDisposed || Disposing)
            {
                return;
            }

            // Off the UI thread the update is queued with BeginInvoke; without a handle it is
            // dropped, since BeginInvoke needs one and the HandleCreated hook applies the theme
            // later.
            if (InvokeRequired || !IsHandleCreated)
            {
                if (IsHandleCreated)
                {
                    BeginInvoke(new Action(ApplyScintillaTheme));
                }

                return;
            }

            ApplyScintillaTheme();
        }

        private void ApplyScintillaTheme()
        {
            // Returns early before doInitialize has built the editor, in design mode and during
            // disposal.
            if (DesignMode || IsDisposed || Disposing || _codeEditorControl == null)
            {
                return;
            }

            var isDark = GarravioSkinHelper.IsDarkTheme;
            var backColor = GarravioSkinHelper.DialogBackgroundColor;
            var textColor = GarravioSkinHelper.DialogTextColor;

            // Resets the outer back color on each pass, so the border color survives theme
            // changes.
            BackColor = _border ? GarravioSkinHelper.ControlBorderColor : backColor;

            // The parent is the inner panel from doInitialize; matching its color hides the
            // 7-pixel left padding.
            if (_codeEditorControl.Parent != null)
            {
                _codeEditorControl.Parent.BackColor = backColor;
            }

            _codeEditorControl.Font = Font;
            _codeEditorControl.Styles[ScintillaNET.Style.Default].Font = Font.Name;
            // Scintilla takes whole points with a floor of 8: 9.75 pt gives 10, 7.5 pt rounds to 8
            // and 6 pt is raised to 8.
            _codeEditorControl.Styles[ScintillaNET.Style.Default].Size = Math.Max(8, (int)Math.Round(Font.SizeInPoints));
            _codeEditorControl.Styles[ScintillaNET.Style.Default].BackColor = backColor;
            _codeEditorControl.Styles[ScintillaNET.Style.Default].ForeColor = textColor;
            // StyleClearAll copies the default style to every style, so it must come after the
            // default is set and before the lexer colors below, which it would otherwise erase.
            _codeEditorControl.StyleClearAll();
            _codeEditorControl.CaretForeColor = textColor;
            _codeEditorControl.SetSelectionBackColor(true, isDark ? Color.FromArgb(60, 82, 108) : Color.FromArgb(181, 215, 248));
            _codeEditorControl.SetSelectionForeColor(true, isDark ? Color.White : Color.Black);

            // Only the hypertext and xml lexers get extra colors, each with a dark and a light
            // value; styles 11 and 7 reuse the colors of 1 and 6.
            if (_codeEditorControl.LexerName is "hypertext" or "xml")
            {
                _codeEditorControl.Styles[1].ForeColor = isDark ? Color.FromArgb(109, 181, 255) : Color.FromArgb(0, 0, 180);
                _codeEditorControl.Styles[11].ForeColor = _codeEditorControl.Styles[1].ForeColor;
                _codeEditorControl.Styles[3].ForeColor = isDark ? Color.FromArgb(240, 166, 166) : Color.FromArgb(163, 21, 21);
                _codeEditorControl.Styles[6].ForeColor = isDark ? Color.FromArgb(133, 205, 248) : Color.FromArgb(43, 115, 175);
                _codeEditorControl.Styles[7].ForeColor = _codeEditorControl.Styles[6].ForeColor;
                _codeEditorControl.Styles[9].ForeColor = isDark ? Color.FromArgb(147, 200, 132) : Color.FromArgb(0, 128, 0);
                _codeEditorControl.Styles[10].ForeColor = isDark ? Color.FromArgb(218, 155, 229) : Color.FromArgb(128, 0, 128);
                _codeEditorControl.Styles[5].ForeColor = isDark ? Color.FromArgb(123, 215, 174) : Color.FromArgb(9, 134, 88);
            }

            // Restyles the whole document (end -1) so the new colors reach existing text at once.
            _codeEditorControl.Colorize(0, -1);
        }
    }
}
