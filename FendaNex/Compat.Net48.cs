using System;
using System.Drawing;

namespace FendaNex {
  // Mono's WinForms lacks Control.DeviceDpi; it runs at the screen's one DPI.
  public partial class TimeSpanPicker {
    private new int DeviceDpi {
      get {
        using var graphics = Graphics.FromHwnd(IntPtr.Zero);
        return (int) Math.Round(graphics.DpiX);
      }
    }
  }
}
