// Stand-in: the DPI members that Mono's WinForms lacks; Mono runs at the screen's one DPI, so no change events come.
using System.Drawing;

namespace System.Windows.Forms
{
	public class DpiChangedEventArgs : System.ComponentModel.CancelEventArgs
	{
		public DpiChangedEventArgs(int deviceDpiOld, int deviceDpiNew, Rectangle suggestedRectangle)
		{ DeviceDpiOld = deviceDpiOld; DeviceDpiNew = deviceDpiNew; SuggestedRectangle = suggestedRectangle; }
		public int DeviceDpiOld { get; }
		public int DeviceDpiNew { get; }
		public Rectangle SuggestedRectangle { get; }
	}
	public delegate void DpiChangedEventHandler(object sender, DpiChangedEventArgs e);
}

namespace DevExpress.Utils
{
	/// <summary>The screen DPI and the logical-to-device scaling of the stand-in controls.</summary>
	public static class DpiInfo
	{
		static int screenDpi;
		public static int ScreenDpi
		{
			get
			{
				if (screenDpi == 0)
				{
					try { using Graphics graphics = Graphics.FromHwnd(IntPtr.Zero); screenDpi = (int)Math.Round(graphics.DpiX); }
					catch { screenDpi = 96; }
					if (screenDpi <= 0) screenDpi = 96;
				}
				return screenDpi;
			}
		}
		public static int Scale(int value) => (int)Math.Round(value * ScreenDpi / 96.0);
		public static Size Scale(Size value) => new Size(Scale(value.Width), Scale(value.Height));
	}
}
