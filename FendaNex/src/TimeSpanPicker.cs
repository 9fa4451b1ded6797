/*
 * Implements a Windows Forms control that shows a time span as two to four two-digit fields (days,
 * hours, minutes, seconds) and edits them with arrow keys, digit keys, Delete, Backspace, the
 * mouse wheel and clicks. All values live in one four-slot array. The days and seconds fields
 * appear when their flag is set or their value is nonzero, so the mapping from on-screen box to
 * array slot shifts with visibility. Each edit goes through doOnValueChanged, which reports only
 * real changes and also resizes the control and refreshes the tooltip text.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using FendaNex.Properties;

namespace FendaNex {
  [Designer("System.Windows.Forms.Design.ButtonBaseDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public partial class TimeSpanPicker : UserControl {
    /// <summary>
    /// Shared by measuring and drawing so that measured widths match what is painted.
    /// </summary>
    private const TextFormatFlags NumberFlags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;

    private readonly string _dayHourSeparator;

    private readonly string _timeSeparator;

    /// <summary>
    /// Active box, numbered from 1 over the visible fields from the left. 0 means none, as after
    /// focus is lost, and then keyboard and wheel editing are ignored. With days shown, box k edits
    /// _number[k-1]; otherwise it edits _number[k].
    /// </summary>
    private int _activeBoxIndex;
    /// <summary>
    /// Layout rectangles for up to four number fields and up to three separators between them,
    /// rebuilt by updateRectangles before each use.
    /// </summary>
    private readonly RectangleF[] _rec;
    private readonly RectangleF[] _brec;
    /// <summary>
    /// Slots 0-3 hold days, hours, minutes and seconds.
    /// </summary>
    private readonly int[] _number;
    private ToolTip? _toolTip;
    /// <summary>
    /// Last value reported through ValueChanged; null until the first report.
    /// </summary>
    private TimeSpan? _previousValue;
    private IContainer? components;

    public TimeSpanPicker() {
      DoubleBuffered = true;

      _showDays = true;
      _showSeconds = true;

      _activeBoxIndex = 0;

      MinimumSize = new Size(59, 20);


      _rec = new RectangleF[4];
      _brec = new RectangleF[3];

      _number = new int[4];
      _number[0] = 0;
      _number[1] = 0;
      _number[2] = 0;
      _number[3] = 0;


      // The hour/minute/second separator follows the UI culture, while the day separator is fixed.
      var ci = Thread.CurrentThread.CurrentUICulture;
      _timeSeparator = ci.DateTimeFormat.TimeSeparator;
      _dayHourSeparator = ".";

      // Runs before InitializeComponent, whose Size and MinimumSize then replace the ones set
      // here. _number must already be allocated, or adjustWidth returns early.
      adjustWidth();
      InitializeComponent();
      // Comes last because adjustToolTip reads ShowDays and ShowSeconds, which need _number.
      loadToolTip();
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool ShowToolTip {
      get { return _toolTip.Active; }
      set {
        // Activating first lets adjustToolTip rebuild the text, which it does only while active.
        _toolTip.Active = value;
        adjustToolTip();
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public TimeSpan ValueTimeSpan {
      get { return new TimeSpan(_number[0], _number[1], _number[2], _number[3]); }
      // Keeps only whole days, hours, minutes and seconds, so milliseconds are dropped. Raises
      // ValueChanged with External origin only if the result differs from the last reported value.
      set {
        _number[1] = value.Hours;
        _number[2] = value.Minutes;
        _number[0] = value.Days;
        _number[3] = value.Seconds;
        doOnValueChanged(new(TimeSpanPickerValueChangedEventArgs.OriginType.External));
        Refresh();
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string ValueString {
      get {
        // Example: 1 day 2 h 3 min 4 s with ':' as the time separator gives "01.02:03:04".
        return $"{_number[0]:00}" +
               $"{_dayHourSeparator}" +
               $"{_number[1]:00}" +
               $"{_timeSeparator}" +
               $"{_number[2]:00}" +
               $"{_timeSeparator}" +
               $"{_number[3]:00}";
      }
      // Reads two-digit fields at fixed offsets 0, 3, 6 and 9, so the input must have the
      // DD.HH:MM:SS shape with one-character separators. A shorter string makes Substring throw.
      set {
        _number[0] = Convert.ToInt32(value.Substring(0, 2));
        _number[1] = Convert.ToInt32(value.Substring(3, 2));
        _number[2] = Convert.ToInt32(value.Substring(6, 2));
        _number[3] = Convert.ToInt32(value.Substring(9, 2));
        doOnValueChanged(new TimeSpanPickerValueChangedEventArgs(TimeSpanPickerValueChangedEventArgs.OriginType.External));
        Refresh();
      }
    }

    private bool _showDays;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool ShowDays {
      // Days stay visible while the day count is nonzero, even with the flag off.
      get { return this._showDays || this._number[0] > 0; }
      set {
        // Visibility changes the tooltip text, the field count and therefore the preferred width.
        this._showDays = value;
        adjustToolTip();
        adjustWidth();
        Refresh();
      }
    }

    private bool _showSeconds;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool ShowSeconds {
      // Seconds stay visible while nonzero, even with the flag off.
      get { return this._showSeconds || this._number[3] > 0; }
      set {
        this._showSeconds = value;
        adjustToolTip();
        adjustWidth();
        Refresh();
      }
    }

    #region Event handlers

    public event TimeSpanPickerValueChangedHandler? ValueChanged;
    #endregion

    #region Initialization

    /// <summary>
    /// Balloon style is used only when visual styles are on. The title comes from resources, and
    /// adjustToolTip sets the body text.
    /// </summary>
    private void loadToolTip() {
      _toolTip = new ToolTip
                  {
                    Active = true,
                    ToolTipTitle = Resources.SR_TimeSpanPicker_LoadToolTip_Info,
                    AutomaticDelay = 500,
                    AutoPopDelay = 5000,
                    InitialDelay = 500,
                    IsBalloon = isVisualStyle,
                    ReshowDelay = 100,
                    ShowAlways = true,
                    ToolTipIcon = ToolTipIcon.Info
                  };


      adjustToolTip();
    }

    /// <summary>
    /// Picks the format hint that matches the visible fields; for example, days and seconds both
    /// shown selects the DDHHMMSS text. Does nothing while the tooltip is inactive, so the text is
    /// rebuilt once ShowToolTip turns it back on.
    /// </summary>
    private void adjustToolTip() {
      if (_toolTip.Active) {
        // we change Active state to force tooltip re creation
        _toolTip.Active = false;
        var newToolTipText = string.Empty;

        if (ShowDays && ShowSeconds) {
          newToolTipText += Resources.SR_TimeSpanPicker_AdjustToolTip_DDHHMMSS;
        }
        else if (ShowDays) {
          newToolTipText += Resources.SR_TimeSpanPicker_AdjustToolTip_DDHHMM;
        }
        else if (ShowSeconds) {
          newToolTipText += Resources.SR_TimeSpanPicker_AdjustToolTip_HHMMSS;
        }
        else {
          newToolTipText += Resources.SR_TimeSpanPicker_AdjustToolTip_HHMM;
        }

        _toolTip.SetToolTip(this, newToolTipText);
        _toolTip.Active = true;
      }
    }

    /// <summary>
    /// Resizes and updates the tooltip before raising the event, because the new value may show or
    /// hide the days or seconds field. The null check covers calls made before loadToolTip has
    /// created the tooltip.
    /// </summary>
    protected virtual void OnValueChanged(TimeSpanPickerValueChangedEventArgs e) {
      adjustWidth();
      if (_toolTip != null) {
        adjustToolTip();
      }

      if (ValueChanged != null) {
        ValueChanged(this, e);
      }
    }

    private static bool isVisualStyle => VisualStyleInformation.IsEnabledByUser && VisualStyleInformation.IsSupportedByOS;


    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }

      if (disposing) {
        _toolTip?.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Runs after the constructor's adjustWidth, so the 46-pixel minimum width and 96x20 size set
    /// here apply until the next adjustWidth.
    /// </summary>
    private void InitializeComponent() {
      SuspendLayout();

      AutoScaleMode = AutoScaleMode.None;
      BackColor = Color.White;
      MinimumSize = new Size(46, 20);
      Name = "TimeSpanPicker";
      Size = new Size(96, 20);
      Tag = "";

      ResumeLayout(false);
    }

    #endregion

    /// <summary>
    /// Gaining focus selects the leftmost visible field; nothing happens while disabled.
    /// </summary>
    protected override void OnGotFocus(EventArgs e) {
      if (Enabled) {
        base.OnGotFocus(e);
        _activeBoxIndex = 1;

        Refresh();
      }
    }

    /// <summary>
    /// Index 0 removes the highlight, and key and wheel input are ignored until focus returns.
    /// </summary>
    protected override void OnLostFocus(EventArgs e) {
      if (Enabled) {
        base.OnLostFocus(e);
        _activeBoxIndex = 0;
        Refresh();
      }
    }

    /// <summary>
    /// Claiming the arrow keys keeps them from moving focus, so they reach OnKeyDown.
    /// </summary>
    protected override bool IsInputKey(Keys keyData) {
      if (keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right) {
        return true;
      }

      return base.IsInputKey(keyData);
    }

    protected override bool IsInputChar(char charCode) {
      if (char.IsLetterOrDigit(charCode)) {
        return true;
      }

      return base.IsInputChar(charCode);
    }

    /// <summary>
    /// Writes the base result to trace output and passes it on unchanged.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData) {
      bool result = base.ProcessDialogKey(keyData);
      Trace.WriteLine("DialogKey: " + result);
      return result;
    }

    /// <summary>
    /// Adds one to the active field and carries into the next larger unit when a field passes its
    /// limit (59 for seconds or minutes, 23 for hours). Days stop at 99, and at 99 days 23:59:59
    /// nothing changes. Refreshes the display but does not raise ValueChanged; callers do that.
    /// </summary>
    private void addOneToActiveBox() {
      // Box 1 is days when days are shown, otherwise hours. Incrementing days never carries.
      if (_activeBoxIndex == 1) {
        if (ShowDays) {
          if (_number[0] < 99) {
            _number[0] += 1;
            Refresh();
          }
        }
        else {
          if (_number[1] < 23) {
            _number[1] += 1;
            Refresh();
          }
          else if (_number[1] == 23 && _number[0] < 99) {
            // Days going from 0 to 1 make the days field appear, and every box shifts right by
            // one. The index is bumped so the box stays on hours. Example: 23 h in box 1 becomes 1
            // day 00 h, still on hours in box 2.
            if (_number[0] == 0) {
              _activeBoxIndex++;
            }

            _number[0] += 1;
            _number[1] = 0;
            Refresh();
          }
        }
      }
      else if (_activeBoxIndex == 2) {
        if (ShowDays) {
          if (_number[1] < 23) {
            _number[1] += 1;
            Refresh();
          }
          else if (_number[1] == 23 && _number[0] < 99) {
            _number[0] += 1;
            _number[1] = 0;
            Refresh();
          }
        }
        else {
          if (_number[2] < 59) {
            _number[2] += 1;
            Refresh();
          }
          else if (_number[2] == 59) {
            if (_number[1] < 23) {
              _number[1] += 1;
              _number[2] = 0;
              Refresh();
            }
            else if (_number[1] == 23 && _number[0] < 99) {
              if (_number[0] == 0) {
                _activeBoxIndex++;
              }

              _number[0] += 1;
              _number[1] = 0;
              _number[2] = 0;
              Refresh();
            }
          }
        }
      }
      else if (_activeBoxIndex == 3) {
        if (ShowDays) {
          if (_number[2] < 59) {
            _number[2] += 1;
            Refresh();
          }
          else if (_number[2] == 59) {
            if (_number[1] < 23) {
              _number[2] = 0;
              _number[1] += 1;
              Refresh();
            }
            else if (_number[1] == 23 && _number[0] < 99) {
              _number[0] += 1;
              _number[1] = 0;
              _number[2] = 0;
              Refresh();
            }
          }
        }
        else if (ShowSeconds) {
          if (_number[3] < 59) {
            _number[3] += 1;
            Refresh();
          }
          else if (_number[3] == 59) {
            if (_number[2] < 59) {
              _number[2] += 1;
              _number[3] = 0;
              Refresh();
            }
            else if (_number[2] == 59) {
              if (_number[1] < 23) {
                _number[3] = 0;
                _number[2] = 0;
                _number[1] += 1;
                Refresh();
              }
              else if (_number[1] == 23 && _number[0] < 99) {
                // Same shift as above: the appearing days field moves seconds from box 3 to box 4.
                if (_number[0] == 0) {
                  _activeBoxIndex++;
                }

                _number[0] += 1;
                _number[1] = 0;
                _number[2] = 0;
                _number[3] = 0;
                Refresh();
              }
            }
          }
        }
      }
      else if (_activeBoxIndex == 4) {
        if (_number[3] < 59) {
          _number[3] += 1;
          Refresh();
        }
        else if (_number[3] == 59) {
          if (_number[2] < 59) {
            _number[3] = 0;
            _number[2] += 1;
            Refresh();
          }
          else if (_number[2] == 59) {
            if (_number[1] < 23) {
              _number[3] = 0;
              _number[2] = 0;
              _number[1] += 1;
              Refresh();
            }
            else if (_number[1] == 23 && _number[0] < 99) {
              _number[0] += 1;
              _number[1] = 0;
              _number[2] = 0;
              _number[3] = 0;
              Refresh();
            }
          }
        }
      }
    }

    /// <summary>
    /// Acts only while enabled and with a box active. Left and Right move between visible boxes
    /// with wrap-around. Up adds one with carry. Down subtracts one from the active field only,
    /// stopping at 0 without borrowing. Digits type into the field, Delete clears it, and Backspace
    /// clears it and moves one box left.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e) {
      if (Enabled) {
        base.OnKeyDown(e);
        if (_activeBoxIndex > 0) {
          var code = e.KeyData;

          if (code == Keys.Left) {
            // From the first box, Left wraps to the last visible box, whose number equals the
            // visible field count.
            if (_activeBoxIndex == 1) {
              if (ShowDays) {
                if (ShowSeconds) {
                  _activeBoxIndex = 4;
                }
                else {
                  _activeBoxIndex = 3;
                }
              }
              else {
                if (ShowSeconds) {
                  _activeBoxIndex = 3;
                }
                else {
                  _activeBoxIndex = 2;
                }
              }

              Refresh();
            }
            else {
              _activeBoxIndex -= 1;
              Refresh();
            }
          }
          else if (code == Keys.Right) {
            if (_activeBoxIndex == 1) {
              _activeBoxIndex = 2;
              Refresh();
            }
            else if (_activeBoxIndex == 2) {
              // With only hours and minutes shown, box 2 is the last box and wraps to 1.
              if (ShowDays || ShowSeconds) {
                _activeBoxIndex = 3;
              }
              else {
                _activeBoxIndex = 1;
              }

              Refresh();
            }
            else if (_activeBoxIndex == 3) {
              if (ShowDays && ShowSeconds) {
                _activeBoxIndex = 4;
              }
              else {
                _activeBoxIndex = 1;
              }

              Refresh();
            }
            else if (_activeBoxIndex == 4) {
              _activeBoxIndex = 1;
              Refresh();
            }
          }
          else if (code == Keys.Up) {
            addOneToActiveBox();
            doOnValueChanged(new TimeSpanPickerValueChangedEventArgs(TimeSpanPickerValueChangedEventArgs.OriginType.Internal));
          }
          else if (code == Keys.Down) {
            if (ShowDays) {
              if (_number[_activeBoxIndex - 1] > 0) {
                _number[_activeBoxIndex - 1] -= 1;
                doOnValueChanged(new TimeSpanPickerValueChangedEventArgs(TimeSpanPickerValueChangedEventArgs.OriginType.Internal));
                // If seconds just reached 0 with the flag off, the seconds field disappears, so
                // the active box moves back to minutes.
                if (_activeBoxIndex == 4 && _number[3] == 0 && !_showSeconds) {
                  _activeBoxIndex = 3;
                }
                Refresh();
              }
            }
            else {
              if (_number[_activeBoxIndex] > 0) {
                _number[_activeBoxIndex] -= 1;
                doOnValueChanged(new TimeSpanPickerValueChangedEventArgs(TimeSpanPickerValueChangedEventArgs.OriginType.Internal));
                // Without days, seconds are box 3, so losing the seconds field moves the active
                // box to box 2.
                if (_activeBoxIndex == 3 && _number[3] == 0 && !_showSeconds) {
                  _activeBoxIndex = 2;
                }
                Refresh();
              }
            }
          }

          // Keeps the field's last digit as its tens digit and appends the typed one; for example,
          // 12 then 5 gives 25. The key name "D5" holds the digit at position 1.
          if (code >= Keys.D0 && code <= Keys.D9) {
            if (ShowDays) {
              _number[_activeBoxIndex - 1] = Convert.ToInt32(_number[_activeBoxIndex - 1].ToString("00").Substring(1, 1) + Convert.ToInt32(code.ToString().Substring(1, 1)));
              if (_activeBoxIndex == 4 && _number[3] == 0 && !_showSeconds) {
                _activeBoxIndex = 3;
              }
            }
            else {
              _number[_activeBoxIndex] = Convert.ToInt32(_number[_activeBoxIndex].ToString("00").Substring(1, 1) + Convert.ToInt32(code.ToString().Substring(1, 1)));
              if (_activeBoxIndex == 3 && _number[3] == 0 && !_showSeconds) {
                _activeBoxIndex = 2;
              }
            }

            // Values over the unit's limit keep only their last digit: hours 25 becomes 5, and
            // minutes 67 becomes 7. Days need no cap because the typed result has two digits.
            if (_number[1] > 23) {
              _number[1] = Convert.ToInt32(_number[1].ToString("00").Substring(1, 1));
            }

            if (_number[2] > 59) {
              _number[2] = Convert.ToInt32(_number[2].ToString("00").Substring(1, 1));
            }

            if (_number[3] > 59) {
              _number[3] = Convert.ToInt32(_number[3].ToString("00").Substring(1, 1));
            }

            doOnValueChanged(new TimeSpanPickerValueChangedEventArgs(TimeSpanPickerValueChangedEventArgs.OriginType.Internal));
            Refresh();
          }
          else if (code >= Keys.NumPad0 && code <= Keys.NumPad9) {
            if (ShowDays) {
              _number[_activeBoxIndex - 1] = Convert.ToInt32(_number[_activeBoxIndex - 1].ToString("00").Substring(1, 1) + Convert.ToInt32(code.ToString().Substring(6, 1)));
              if (_activeBoxIndex == 4 && _number[3] == 0 && !_showSeconds) {
                _activeBoxIndex = 3;
              }
            }
            else {
              _number[_activeBoxIndex] = Convert.ToInt32(_number[_activeBoxIndex].ToString("00").Substring(1, 1) + Convert.ToInt32(code.ToString().Substring(6, 1)));
              if (_activeBoxIndex == 3 && _number[3] == 0 && !_showSeconds) {
                _activeBoxIndex = 2;
              }
            }

            if (_number[1] > 23) {
              _number[1] = Convert.ToInt32(_number[1].ToString("00").Substring(1, 1));
            }

            if (_number[2] > 59) {
              _number[2] = Convert.ToInt32(_number[2].ToString("00").Substring(1, 1));
            }

            if (_number[3] > 59) {
              _number[3] = Convert.ToInt32(_number[3].ToString("00").Substring(1, 1));
            }

            doOnValueChanged(new TimeSpanPickerValueChangedEventArgs(TimeSpanPickerValueChangedEventArgs.OriginType.Internal));
            Refresh();
          }
          else if (code == Keys.Delete) {
            if (ShowDays) {
              if (_activeBoxIndex == 4) {
                // Checked before zeroing, because a seconds field shown only by its value vanishes
                // once cleared.
                if (!_showSeconds && _number[3] > 0) {
                  _activeBoxIndex = 3;
                }

                _number[3] = 0;
              }
              else {
                _number[_activeBoxIndex - 1] = 0;
              }
            }
            else {
              _number[_activeBoxIndex] = 0;
              if (_activeBoxIndex == 3 && !_showSeconds) {
                _activeBoxIndex = 2;
              }
            }

            doOnValueChanged(new TimeSpanPickerValueChangedEventArgs(TimeSpanPickerValueChangedEventArgs.OriginType.Internal));
            Refresh();
          }
          else if (code == Keys.Back) {
            if (ShowDays) {
              if (_activeBoxIndex == 4) {
                _activeBoxIndex = 3;
                _number[3] = 0;
              }
              else if (_activeBoxIndex == 1) {
                _number[0] = 0;
                // ShowDays is read after days were cleared, so a days field shown only by its
                // value is no longer counted. Example: flag off, 5 days, seconds shown; after
                // clearing, three fields remain and box 3 (seconds) is chosen.
                if (ShowSeconds && ShowDays) {
                  _activeBoxIndex = 4;
                }
                else if (ShowSeconds || ShowDays) {
                  _activeBoxIndex = 3;
                }
                else {
                  _activeBoxIndex = 2;
                }
              }
              else {
                _number[_activeBoxIndex - 1] = 0;
                _activeBoxIndex -= 1;
              }

              doOnValueChanged(new TimeSpanPickerValueChangedEventArgs(TimeSpanPickerValueChangedEventArgs.OriginType.Internal));
            }
            else {
              // Without days, box 3 is seconds. Clearing it may hide that field, so the box moves
              // to minutes.
              if (_activeBoxIndex == 3) {
                _activeBoxIndex = 2;
                _number[3] = 0;
              }
              else if (_activeBoxIndex == 1) {
                _number[1] = 0;
                // Jumps to the last box: seconds if still shown, otherwise minutes.
                if (_showSeconds || _number[3] > 0) {
                  _activeBoxIndex = 3;
                }
                else {
                  _activeBoxIndex = 2;
                }
              }
              else {
                _number[_activeBoxIndex] = 0;
                _activeBoxIndex -= 1;
              }

              doOnValueChanged(new TimeSpanPickerValueChangedEventArgs(TimeSpanPickerValueChangedEventArgs.OriginType.Internal));
            }

            Refresh();
          }
        }
      }
    }

    #region Draw

    /// <summary>
    /// Hours and minutes are always counted; days and seconds add one field each.
    /// </summary>
    private int visibleFieldCount => 2 + (ShowDays ? 1 : 0) + (ShowSeconds ? 1 : 0);

    /// <summary>
    /// Padding that grows with DPI and is at least 2: 96 dpi gives 2, 144 gives 3 and 192 gives 4.
    /// </summary>
    private int edgeInset => Math.Max(2, (int) Math.Ceiling(DeviceDpi / 48f));

    /// <summary>
    /// Array slot of the leftmost visible field.
    /// </summary>
    private int firstNumber => ShowDays ? 0 : 1;

    public override Size GetPreferredSize(Size proposedSize) {
      // The base constructor may call this before _number has been allocated
      if (_number == null) {
        return base.GetPreferredSize(proposedSize);
      } else {
        // Width is both insets plus every field and the separators between fields; four fields,
        // for example, add three separators.
        int width = edgeInset * 2;
        for (int index = 0; index < visibleFieldCount; index++) {
          width += numberWidth(index);

          if (index + 1 < visibleFieldCount) {
            width += separatorWidth(index);
          }
        }

        return new Size(Math.Max(width, MinimumSize.Width),
                        Math.Max(Font.Height + edgeInset * 2, MinimumSize.Height));
      }
    }

    /// <summary>
    /// Measures at least "99" so a field does not narrow for narrow digits, or the value's own text
    /// if that is wider. Adds edgeInset as spacing.
    /// </summary>
    private int numberWidth(int index) {
      return Math.Max(TextRenderer.MeasureText("99", Font, Size.Empty, NumberFlags).Width,
                      TextRenderer.MeasureText(_number[firstNumber + index].ToString("00"), Font, Size.Empty, NumberFlags).Width) + edgeInset;
    }

    /// <summary>
    /// The first separator is the day-hour one only when days are shown; every other separator uses
    /// the culture's time separator.
    /// </summary>
    private string separator(int index) {
      return ShowDays && index == 0 ? _dayHourSeparator : _timeSeparator;
    }

    private int separatorWidth(int index) {
      return TextRenderer.MeasureText(separator(index) ?? ":", Font, Size.Empty, NumberFlags).Width;
    }

    /// <summary>
    /// Returns while _number is unallocated. Otherwise applies the preferred size when AutoSize is
    /// on or the control is undocked, then asks the parent to relayout and repaints.
    /// </summary>
    private void adjustWidth() {
      if (_number == null) {
        return;
      }

      Size preferredSize = GetPreferredSize(Size.Empty);
      if (AutoSize || Dock == DockStyle.None) {
        Size = preferredSize;
      }

      Parent?.PerformLayout(this, "PreferredSize");
      Invalidate();
    }

    /// <summary>
    /// A font change alters the measured field widths.
    /// </summary>
    protected override void OnFontChanged(EventArgs e) {
      base.OnFontChanged(e);
      adjustWidth();
    }

    /// <summary>
    /// DPI changes alter both the inset and the measured text widths.
    /// </summary>
    protected override void OnDpiChangedAfterParent(EventArgs e) {
      base.OnDpiChangedAfterParent(e);
      adjustWidth();
    }

    /// <summary>
    /// Lays out fields and separators left to right from the inset. Each rectangle spans the height
    /// minus both insets, with a minimum of 1 pixel. Must run before painting or hit-testing, since
    /// widths depend on font, DPI and values.
    /// </summary>
    private void updateRectangles() {
      int left = edgeInset;
      for (int index = 0; index < visibleFieldCount; index++) {
        int width = numberWidth(index);
        _rec[index] = new RectangleF(left, edgeInset, width, Math.Max(1, Height - edgeInset * 2));
        left += width;

        if (index + 1 != visibleFieldCount) {
          int separatorWidth = this.separatorWidth(index);
          _brec[index] = new RectangleF(left, edgeInset, separatorWidth, Math.Max(1, Height - edgeInset * 2));
          left += separatorWidth;
        }
      }
    }


    /// <summary>
    /// Draws a one-pixel border, then each field and the separators between them. The active field
    /// is highlighted only while enabled and focused, and all text is grayed while disabled.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) {
      base.OnPaint(e);
      updateRectangles();

      using var pen = new Pen(SystemColors.ControlDark);
      e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);

      for (int index = 0; index < visibleFieldCount; index++) {
        bool highlight = Enabled && Focused && _activeBoxIndex == index + 1;
        if (highlight) {
          e.Graphics.FillRectangle(SystemBrushes.Highlight, _rec[index]);
        }

        var textColor = !Enabled ? SystemColors.GrayText : highlight ? SystemColors.HighlightText : ForeColor;
        TextRenderer.DrawText(e.Graphics, _number[firstNumber + index].ToString("00"), Font, Rectangle.Round(_rec[index]), textColor, NumberFlags);
        if (index + 1 < visibleFieldCount) {
          TextRenderer.DrawText(e.Graphics, separator(index), Font, Rectangle.Round(_brec[index]), Enabled ? ForeColor : SystemColors.GrayText, NumberFlags);
        }
      }
    }


    /// <summary>
    /// Raises only when the value differs from the last reported one, so typing a digit that leaves
    /// the field unchanged raises nothing. The first call always reports.
    /// </summary>
    private void doOnValueChanged(TimeSpanPickerValueChangedEventArgs e) {
      if (_previousValue == null || _previousValue.Value != ValueTimeSpan) {
        _previousValue = ValueTimeSpan;
        OnValueChanged(e);
      }
    }

    /// <summary>
    /// One wheel notch (delta 120) up or down acts like the Up or Down key. Smaller partial deltas
    /// are ignored, and nothing happens with no active box.
    /// </summary>
    protected override void OnMouseWheel(MouseEventArgs e) {
      if (Enabled) {
        base.OnMouseWheel(e);
        if (_activeBoxIndex == 0) {
          return;
        }

        if (e.Delta >= 120) {
          addOneToActiveBox();
          doOnValueChanged(new TimeSpanPickerValueChangedEventArgs(TimeSpanPickerValueChangedEventArgs.OriginType.Internal));
        }
        else if (e.Delta <= -120) {
          if (ShowDays) {
            if (_number[_activeBoxIndex - 1] > 0) {
              _number[_activeBoxIndex - 1] -= 1;
              doOnValueChanged(new TimeSpanPickerValueChangedEventArgs(TimeSpanPickerValueChangedEventArgs.OriginType.Internal));
              if (_activeBoxIndex == 4 && _number[3] == 0 && !_showSeconds) {
                _activeBoxIndex = 3;
              }
              Refresh();
            }
          }
          else {
            if (_number[_activeBoxIndex] > 0) {
              _number[_activeBoxIndex] -= 1;
              doOnValueChanged(new TimeSpanPickerValueChangedEventArgs(TimeSpanPickerValueChangedEventArgs.OriginType.Internal));
              if (_activeBoxIndex == 3 && _number[3] == 0 && !_showSeconds) {
                _activeBoxIndex = 2;
              }
              Refresh();
            }
          }
        }
      }
    }

    /// <summary>
    /// Focus runs first and may select box 1 through OnGotFocus; a click inside a field then makes
    /// that field active. Clicks on separators or the border keep the current box.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e) {
      base.OnMouseDown(e);
      if (!Enabled) { return; }

      Focus();
      updateRectangles();

      for (int index = 0; index < visibleFieldCount; index++) {
        if (_rec[index].Contains(e.Location)) {
          _activeBoxIndex = index + 1;
          Invalidate();
          return;
        }
      }
    }
    #endregion
  }
}
