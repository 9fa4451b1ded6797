/*
 * A read-only rich text log view that takes plain, error, warning and colored messages and renders
 * them with theme-dependent colors. Each message from the Log*, LogError, LogWarning and
 * LogColored entry points goes through DoLog, which updates the counters and forwards the text to
 * LogCentral. DoLog also stores the item and appends a timestamped line to an in-memory buffer.
 * Only items at or above MinimumLogLevel are shown: their text is split into plain and hyperlink
 * fragments, appended at the end, and each fragment's range is remembered. When the skin theme
 * changes, ApplyLogTheme recolors those remembered ranges, and clicked links are resolved back to
 * their URLs through a token map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys.Logging;
using LogLevel = SybeNix.Runtime.Code.Sys.Logging.LogLevel;

namespace SybeNix.Main.Helper
{
    public class LoggingRichEditControl : 
      ExtendedRichTextBox, 
      ILogTarget, 
      ILogTargetSimple
    {
        /// <summary>
        /// One logged message or one fragment of it. Clone copies every field, so each fragment
        /// keeps the timestamp, level and color of the message it came from.
        /// </summary>
        private class LogItem : ICloneable
        {
            public DateTime TimeStamp = DateTime.Now;
            public LogLevel Level;
            public LoggingRichEditControl.LogType Type;
            public string Text;
            public string Url;
            public Color ExplicitTextColor;

            #region ICloneable Members

            /// <summary>
            ///     Creates a new object that is a copy of the current instance.
            /// </summary>
            /// <returns>
            ///     A new object that is a copy of this instance.
            /// </returns>
            public object Clone()
            {
                return new LoggingRichEditControl.LogItem
                  {
                      TimeStamp = this.TimeStamp,
                      Level = this.Level,
                      Type = this.Type,
                      Text = this.Text,
                      Url = this.Url,
                      ExplicitTextColor = this.ExplicitTextColor
                  };
            }// Clone

            #endregion
    }// LogItem

        /// <summary>
        /// The character range of one rendered fragment, with its type and explicit color, so
        /// ApplyLogTheme can recolor it when the theme changes.
        /// </summary>
        private sealed record RenderedThemeSpan(
            int Start,
            int Length,
            LogType Type,
            Color ExplicitColor);

        private enum LogType
        {
            Normal,
            Error,
            Warning,
            HyperLink,
            Colored
        }// LogType

        /// <summary>
        /// Every logged item, including those below MinimumLogLevel, which are never displayed.
        /// </summary>
        private readonly List<LogItem> _items = new List<LogItem>();
        private readonly StringBuilder _logToWriteToDisk = new StringBuilder();
        /// <summary>
        /// Maps the random token embedded in each inserted link to its real URL; GetUrls resolves
        /// the text after the last '#' through this map.
        /// </summary>
        private readonly Dictionary<string, string> _urlMap = new Dictionary<string, string>();
        /// <summary>
        /// One entry per displayed fragment, in insertion order; cleared only by ClearLog.
        /// </summary>
        private readonly List<RenderedThemeSpan> _renderedThemeSpans = new List<RenderedThemeSpan>();
        private readonly string _buildInformationString;
        /// <summary>
        /// Last mouse position over the control, updated by the MouseMove handler and passed along
        /// with link clicks.
        /// </summary>
        private Point _mouseLocation;
        private bool _wasInitialized;
        private IContainer components;
        
        private const UInt32 WM_USER = 0x400;
        private const UInt32 EM_AUTOURLDETECT = WM_USER + 91;
        /// <summary>
        /// RichEdit scroll position messages, used by ApplyLogTheme to keep the view from jumping
        /// while it reselects text to recolor it.
        /// </summary>
        private const UInt32 EM_GETSCROLLPOS = WM_USER + 221;
        private const UInt32 EM_SETSCROLLPOS = WM_USER + 222;

        private const string ErrorPrefix = "!!!";
        private const string WarningPrefix = "***";

        /// <summary>
        /// Overload with integer parameters, used by AutoUrlDetect.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(
            IntPtr hWnd, // handle to destination window 
            UInt32 msg, // message 
            int countOfChars, // first message parameter 
            int notUsed // second message parameter 
            );

        /// <summary>
        /// Overload passing a Point by reference, used to read and restore the scroll position.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(
            IntPtr handle, // handle to destination window 
            UInt32 message, // message 
            IntPtr wParam, // first message parameter 
            ref Point point // second message parameter 
            );
              
        public LogLevel MinimumLogLevel { get; set; } = LogLevel.Info;

        [DefaultValue(true)]
        public bool AutoBreak { get; set; } = true;

       
        public LoggingRichEditControl()
        {
            InitializeComponent();

            // Subscribes to theme changes and sets the initial colors before any handle exists.
            InitializeLogTheme();

            // The build information is read only at run time; in design mode
            // _buildInformationString stays unset.
            if (
                !(DesignMode 
                || AppHost.MainHost.IsDesignMode))
            {
                string buildVersion = AppHost.MainHost.Current.ApplicationBuildVersion.ToString();
                string buildDateString = AppHost.MainHost.Current.ApplicationBuildDate.ToString(CultureInfo.InvariantCulture);
                string buildFlavour = AppHost.MainHost.Current.ApplicationBuildFlavour;
                _buildInformationString = $"{buildVersion}, {buildDateString} ({buildFlavour})"; 
            }
        }// LoggingRichEditControl

        #region Properties

        public int WarningCount { get; set; }
        public int ErrorCount { get; set; }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasErrors
        {
            get { return this.ErrorCount > 0; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasWarnings
        {
            get { return this.WarningCount > 0; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasErrorsOrWarnings
        {
            get { return this.HasErrors || this.HasWarnings; }
        }

        public bool AutoUrlDetect
        {
            set
            {
                // Needs the window handle, so reading Handle here creates it if necessary.
                SendMessage(Handle, EM_AUTOURLDETECT, value ? 1 : 0, 0);
            }
        }

        #endregion

        #region LogTargetSimple

        public void Log(string text)
        {
            Log(LogLevel.Info, text);
        }// Log

        public void Log(LogLevel level, string text)
        {
            DoLog(LogType.Normal, level, text, Color.Empty);
        }// Log

        #endregion

        #region Implementation of ILogTarget

        public void LogError(string text)
        {
            // The single-argument overloads always log at LogLevel.Info.
            LogError(LogLevel.Info, text);
        } // LogError

        public void LogError(LogLevel level, string text)
        {
            DoLog(LogType.Error, level, text, Color.Empty);
        } // LogError

        public void LogWarning(string text)
        {
            LogWarning(LogLevel.Info, text);
        } // LogWarning

        public void LogWarning(LogLevel level, string text)
        {
            DoLog(LogType.Warning, level, text, Color.Empty);
        } // LogWarning

        #endregion

        #region ClearLog

        public void ClearLog()
        {
            // Resets the visible text, the stored items, link tokens, theme spans, the disk buffer
            // and both counters together, so the spans never point past the cleared text.
            Clear();
            _items.Clear();
            _urlMap.Clear();
            _renderedThemeSpans.Clear();
            _logToWriteToDisk.Length = 0;
            ErrorCount = 0;
            WarningCount = 0;

        }// ClearLog

        #endregion
        
        public event LinkClickedExHandler LinkClickedEx;
        public static event LinkClickedExHandler GlobalLinkClickedEx;
        protected override void OnLinkClicked(LinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);

            // The resolved URL and mouse location are only computed when at least one handler is
            // attached. The static GlobalLinkClickedEx fires for clicks in every instance.
            if (this.LinkClickedEx != null
                || GlobalLinkClickedEx != null)
            {
                (string url, string unifiedUrl) = GetUrls(e.LinkText);
                var mouseLocation = _mouseLocation;

                this.LinkClickedEx?.Invoke(this, new LinkClickedExEventArgs(e, url, unifiedUrl, mouseLocation));
                GlobalLinkClickedEx?.Invoke(this, new LinkClickedExEventArgs(e, url, unifiedUrl, mouseLocation));
            }
        }// OnLinkClicked

        /// <summary>
        /// Splits at the last '#'. Example: "Docs#4711" gives url "Docs" and unifiedUrl
        /// _urlMap["4711"]. If '#' is the first or last character, or is absent, both values are
        /// the whole link text.
        /// </summary>
        private (string Url, string UnifiedUrl) GetUrls(string linkText)
        {
            int seperatorIdx = linkText.LastIndexOf('#');

            string url;
            string unifiedUrl;

            if (seperatorIdx > 0
                && seperatorIdx < linkText.Length - 1)
            {
                url = linkText.Substring(0, seperatorIdx);
                string token = linkText.Substring(seperatorIdx + 1);

                unifiedUrl = _urlMap[token];
            }
            else
            {
                url = linkText;
                unifiedUrl = linkText;
            }

            return (url, unifiedUrl);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Init runs its body only on the first handle creation. ApplyLogTheme runs here
            // because recoloring the text needs a handle.
            Init();
            ApplyLogTheme();
        }// OnHandleCreated

        #region Implementation of ILogTarget
    
        public void LogColored(string text, Color color)
        {
            LogColored(LogLevel.Info, text, color);
        }// LogColored

        public void LogColored(LogLevel level, string text, Color color)
        {
            DoLog(LogType.Colored, level, text, color);
        }

        #endregion

        #region Init

        private void Init()
        {
            // Guarded by _wasInitialized so automatic URL detection is switched off only once per
            // instance; links are inserted explicitly instead.
            if (!_wasInitialized)
            {
                _wasInitialized = true;

                this.AutoUrlDetect = false;
            }// if

        }// Init

        #endregion

        #region LoggingRichtTextBox_MouseMove

        private void LoggingRichEditControl_MouseMove(object sender, MouseEventArgs e)
        {
            _mouseLocation = e.Location;
        }// LoggingRichtTextBox_MouseMove

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            
            this.ReadOnly = true;
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(
                this.LoggingRichEditControl_MouseMove);
            
            this.ResumeLayout(false);
        }


        #endregion Component Designer generated code

        #region DoLog

        private void DoLog(LogType type, LogLevel level, string text, Color color)
        {
            // Counters rise for every error or warning, even those later filtered out by
            // MinimumLogLevel.
            if (type == LogType.Error)
            {
                ErrorCount++;
            }
            else if (type == LogType.Warning)
            {
                WarningCount++;
            }// if

            var item = new LogItem();
            item.TimeStamp = DateTime.Now;
            item.Level = level;
            item.Type = type;
            item.Text = text;
            item.ExplicitTextColor = color;

            // With AutoBreak each message ends with a line break, so consecutive messages appear
            // on separate lines.
            if (this.AutoBreak)
            {
                item.Text += Environment.NewLine;
            }// if

            DoLog(item);
        }// DoLog

        /// <summary>
        /// Every item reaches LogCentral, _items and the disk buffer before the MinimumLogLevel
        /// filter; only the display step is skipped for lower levels.
        /// </summary>
        private void DoLog(LogItem item)
        {
            switch (item.Type)
            {
                case LogType.Error:
                    LogCentral.Current.LogError(item.Text);
                    break;
                case LogType.Warning:
                    LogCentral.Current.LogWarn(item.Text);
                    break;
                default:
                    LogCentral.Current.LogInfo(item.Text);
                    break;
            }// switch

            _items.Add(item);

            DoCollectForWriteToDisk(item);

            if (item.Level < this.MinimumLogLevel)
            {
                return;
            }// if

            string itemText;
            switch (item.Type)
            {
                case LogType.Error:
                    // Errors shown in the control carry the prefix and the build version, e.g.
                    // "!!! (1.2.3) - Disk full".
                    itemText = $"{ErrorPrefix} ({AppHost.MainHost.Current.ApplicationBuildVersion}) - {item.Text}";
                    break;

                case LogType.Warning:
                    itemText = $"{WarningPrefix} - {item.Text}";
                    break;

                default:
                    itemText = item.Text;
                    break;
            }// switch

            // Matches anchor tags of the form <a href="target">text</a>; group 1 is read as the
            // link target and group 2 as the display text.
            var urlRegex = new Regex("<a\\s+href\\s*=\\s*\"([^\"]*)\"[^\\>]*>([^<]*)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            MatchCollection urlMatches = urlRegex.Matches(itemText);
            if (urlMatches.Count <= 0)
            {
                // Without anchors, the whole prefixed text is rendered as one fragment of the
                // message's own type.
                if (item.Clone() is LoggingRichEditControl.LogItem itemCopy)
                {
                    itemCopy.Text = itemText;
                    var list = new List<LoggingRichEditControl.LogItem>
                                        {
                                          itemCopy
                                        };
                    DoLogFragments(list);
                }// if
            }
            else
            {
                // Splits the text into alternating plain and link fragments. Example: "See <a
                // href="x">docs</a> now" gives "See " (original type), "docs" (HyperLink, Url "x")
                // and " now" plus the line break (original type).
                var logItems = new List<LogItem>();
                int currentIndex = 0;
                foreach (Match urlMatch in urlMatches)
                {
                    List<Group> groups = SybeNixStringHelper.GetEffectiveMatchGroups(urlMatch);
                    string linkText = groups[1].Value;
                    string displayText = groups[2].Value;

                    // Text before the match is emitted only if non-empty, so adjacent anchors
                    // produce no empty fragments.
                    if (currentIndex < urlMatch.Index)
                    {
                        if (item.Clone() is LoggingRichEditControl.LogItem itemCopy)
                        {
                            itemCopy.Text = itemText.Substring(currentIndex, urlMatch.Index - currentIndex);
                            logItems.Add(itemCopy);
                        }// if
                    }// if

                    if (item.Clone() is LoggingRichEditControl.LogItem copy)
                    {
                        copy.Text = displayText;
                        copy.Url = linkText;
                        copy.Type = LogType.HyperLink;
                        logItems.Add(copy);
                    }// if 

                    currentIndex = urlMatch.Index + urlMatch.Length;
                }// foreach

                // True only when text remains after the last anchor.
                if (currentIndex <= itemText.Length - 1)
                {
                    if (item.Clone() is LoggingRichEditControl.LogItem itemCopy)
                    {
                        itemCopy.Text = itemText.Substring(currentIndex);
                        logItems.Add(itemCopy);
                    }// if 
                }// if 

                DoLogFragments(logItems);
            }
        }// DoLog

        private void DoCollectForWriteToDisk(LogItem item)
        {
            // Disk lines have the form "[timestamp, build info] !!! - text". Trim removes the line
            // break added by AutoBreak before AppendLine adds its own.
            string itemText = $"[{item.TimeStamp}, {this._buildInformationString}] ";

            if (item.Type == LogType.Error)
            {
                itemText += $"{ErrorPrefix} - ";
            }
            else if (item.Type == LogType.Warning)
            {
                itemText += $"{WarningPrefix} - ";
            }// if

            itemText += item.Text;
            _logToWriteToDisk.AppendLine(itemText.Trim());
        }// DoCollectForWriteToDisk

        private void DoLogFragments(IEnumerable<LogItem> logItems)
        {
            foreach (LogItem logItem in logItems)
            {
                // Start of this fragment, used with the later TextLength to measure how much text
                // the insertion added.
                int logEntryStart = this.TextLength;

                if (logItem.Type == LogType.HyperLink)
                {
                    string text = logItem.Text;
                    // A link with empty display text shows its URL instead.
                    if (string.IsNullOrEmpty(text))
                    {
                        text = logItem.Url;
                    }// if
                    // A fresh random token is mapped to the URL and handed to InsertLink, so the
                    // displayed link can be resolved back to the URL in GetUrls.
                    string token = RandomNumberHelper.GetNextRandomNumber().ToString(CultureInfo.InvariantCulture);
                    _urlMap[token] = logItem.Url;

                    int insertStartIdx = this.TextLength;
                    InsertLink(text, token, insertStartIdx);
                }
                else
                {
                    int insertStartIdx = this.TextLength;
                    // Places the caret at the end so that setting SelectedText appends the
                    // fragment with the selection color just set.
                    this.Select(insertStartIdx, insertStartIdx);
                    this.SetSelectionColor(logItem);
                    this.SelectedText = logItem.Text;
                }// if

                int logEntryLength = this.TextLength - logEntryStart;
                _renderedThemeSpans.Add(
                    new RenderedThemeSpan(
                        logEntryStart,
                        logEntryLength,
                        logItem.Type,
                        logItem.ExplicitTextColor));

                // Colors the whole inserted range again, so link fragments inserted by InsertLink
                // also get the theme color for their type.
                this.Select(logEntryStart, logEntryLength); // select the entire entry we've just added
                this.SetSelectionColor(logItem);
            }// foreach

            // Runs once after all fragments of a message, moving focus and caret to the end so the
            // newest entry is visible.
            ScrollIt();
        }// DoLogFragments

        private void ScrollIt()
        {
            Focus();
            Select(TextLength, 0);
            ScrollToCaret();
        }// ScrollIt

        private void InitializeLogTheme()
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return;
            }// if

            GarravioSkinHelper.ThemeChanged += LogThemeChanged;
            // Unsubscribes on dispose so the static ThemeChanged event no longer holds a reference
            // to a disposed control.
            Disposed += (_, _) => GarravioSkinHelper.ThemeChanged -= LogThemeChanged;

            this.BackColor = GarravioSkinHelper.DialogBackgroundColor;
            this.ForeColor = GarravioSkinHelper.DialogTextColor;
        }// InitializeLogTheme

        private void LogThemeChanged(object sender, EventArgs args)
        {
            if (this.IsDisposed
                || this.Disposing)
            {
                return;
            }// if

            // Theme events may come from another thread; the call is marshalled to the UI thread,
            // and it is dropped if there is no handle yet.
            if (this.InvokeRequired)
            {
                if (this.IsHandleCreated)
                {
                    this.BeginInvoke(new Action(this.ApplyLogTheme));
                }// if

                return;
            }// if

            ApplyLogTheme();
        }// LogThemeChanged

        private void ApplyLogTheme()
        {
            if (this.IsDisposed
                || this.Disposing
                || DesignModeHelper.IsDesignMode)
            {
                return;
            }// if

            // Background and default text colors are updated even without a handle; recoloring
            // existing text requires one.
            this.BackColor = GarravioSkinHelper.DialogBackgroundColor;
            this.ForeColor = GarravioSkinHelper.DialogTextColor;

            if (!this.IsHandleCreated)
            {
                return;
            }// if

            // The selection and scroll position are saved because recoloring moves the selection
            // over every span.
            int selectionStart = this.SelectionStart;
            int selectionLength = this.SelectionLength;
            var point = Point.Empty;
            SendMessage((IntPtr)this.Handle, EM_GETSCROLLPOS, IntPtr.Zero, ref point);

            try
            {
                foreach (RenderedThemeSpan span in _renderedThemeSpans)
                {
                    // Spans that no longer fit in the current text are skipped.
                    if (span.Start + span.Length > this.TextLength)
                    {
                        continue;
                    }// if

                    this.Select(span.Start, span.Length);
                    this.SelectionColor = GetLogColor(span.Type, span.ExplicitColor);
                }// foreach
            }
            finally
            {
                // Restores the selection clamped to the current text. Example: TextLength 10,
                // saved start 12, length 5 gives Select(10, 0).
                this.Select(
                    Math.Min(selectionStart, this.TextLength),
                    Math.Min(selectionLength, Math.Max(0, this.TextLength - selectionStart)));
                SendMessage((IntPtr)this.Handle, EM_SETSCROLLPOS, IntPtr.Zero, ref point);
            }// try
        }// ApplyLogTheme

        private void SetSelectionColor(LogItem item)
        {
            this.SelectionColor = GetLogColor(item.Type, item.ExplicitTextColor);
        }// SetSelectionColor

        /// <summary>
        /// Picks a color per type, with a lighter variant for dark themes. Normal text and Colored
        /// entries without a usable explicit color fall back to the skin's dialog text color.
        /// </summary>
        private static Color GetLogColor(LogType type, Color explicitColor)
        {
            bool darkTheme = GarravioSkinHelper.IsDarkTheme;

            if (type == LogType.Error)
            {
                return darkTheme ? Color.FromArgb(255, 133, 133) : Color.Red;
            }// if

            if (type == LogType.Warning)
            {
                return darkTheme ? Color.FromArgb(255, 192, 92) : Color.DarkOrange;
            }// if

            if (type == LogType.HyperLink)
            {
                return darkTheme ? Color.LightSkyBlue : Color.Blue;
            }// if

            if (type == LogType.Colored
                && !explicitColor.IsEmpty
                && explicitColor != Color.Transparent)
            {
                // In a dark theme, dark explicit colors are blended halfway toward white. Example:
                // (0, 0, 128) becomes (127, 127, 191); colors with brightness 0.5 or more are used
                // unchanged.
                return darkTheme && explicitColor.GetBrightness() < 0.5f
                    ? Color.FromArgb((explicitColor.R + 255) / 2, (explicitColor.G + 255) / 2, (explicitColor.B + 255) / 2)
                    : explicitColor;
            }// if

            return GarravioSkinHelper.DialogTextColor;
        }// GetLogColor

        #endregion

    }// LoggingRichEditControl

}// SybeNix.Main.Helper
