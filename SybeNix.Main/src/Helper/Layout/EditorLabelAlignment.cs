/*
 * Sizes DevExpress labels in one of two ways: either to a fixed width, filling their cell with
 * vertically centred text, or with only the height fixed for the label's current width. Each label
 * keeps a cached state, so repeated calls with unchanged inputs do nothing. That cache is dropped
 * when the label's text, font, padding, direction, DPI or appearance changes. It is also ignored
 * when its size limits, auto-size mode or HTML setting no longer match what was last applied.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace SybeNix.Main.Helper.Layout;

internal static class EditorLabelAlignment
{
	/// <summary>
	/// Keyed weakly on the label, so a label's cached state does not keep the label alive and goes
	/// when the label does.
	/// </summary>
	private static readonly ConditionalWeakTable<LabelControl, LabelFitState> Fits = new();

	internal static int Measure(LabelControl label)
	{
		return label.CalcBestSize().Width;
	}

	internal static void Fit(LabelControl label, int width)
	{
		// Creates the state on first use; that is also when the invalidating event handlers are
		// attached.
		Fits.GetValue(label, value => new LabelFitState(value)).Apply(width, false);
	}

	internal static void FitHeight(LabelControl label)
	{
		Fits.GetValue(label, value => new LabelFitState(value)).Apply(label.Width, true);
	}

	private sealed class LabelFitState
	{
		private readonly LabelControl _label;

		private bool _valid;
		private bool _heightOnly;
		private int _width;
		private Size _minimum;
		private Size _maximum;
		private LabelAutoSizeMode _autoSizeMode;
		private bool _allowHtml;

		internal LabelFitState(LabelControl label)
		{
			_label = label;
			label.TextChanged += Invalidate;
			label.FontChanged += Invalidate;
			label.PaddingChanged += Invalidate;
			label.RightToLeftChanged += Invalidate;
			label.DpiChangedAfterParent += Invalidate;
			label.Appearance.Changed += Invalidate;
		}

		private void Invalidate(object sender, EventArgs e)
		{
			_valid = false;
		}

		internal void Apply(int width, bool heightOnly)
		{
			// The docking check applies only to a full fit, because only a full fit sets Dock to
			// Fill, and something else may have changed it since.
			if (_valid && _width == width && _heightOnly == heightOnly &&
							_minimum == _label.MinimumSize && _maximum == _label.MaximumSize &&
							_autoSizeMode == _label.AutoSizeMode && _allowHtml == _label.AllowHtmlString &&
							(heightOnly || _label.Dock == DockStyle.Fill))
			{
				return;
			}

			var parent = _label.Parent;

			// Suspended so that the constraint, dock and alignment changes below cause one layout
			// of the parent instead of several.
			parent?.SuspendLayout();
			try
			{
				// Clears the old limits first; otherwise the previous minimum and maximum would
				// clamp the preferred size measured next.
				_label.MinimumSize = _label.MaximumSize = Size.Empty;
				// The measured height is the height of the text wrapped at the given width, with
				// the width kept at 1 or more.
				var height = _label.GetPreferredSize(new Size(Math.Max(1, width), 0)).Height;

				// A height-only fit pins the height and lets the width range freely. A full fit
				// pins the width, and the zero maximum height leaves the height unbounded above
				// the measured minimum.
				_minimum = heightOnly ? new Size(0, height) : new Size(width, height);
				_maximum = heightOnly ? new Size(int.MaxValue, height) : new Size(width, 0);
				_label.MinimumSize = _minimum;
				_label.MaximumSize = _maximum;

				if (!heightOnly)
				{
					_label.Dock = DockStyle.Fill;
					_label.Appearance.TextOptions.VAlignment = VertAlignment.Center;
					_label.Appearance.Options.UseTextOptions = true;
				}

				_width = width;
				_heightOnly = heightOnly;
				_autoSizeMode = _label.AutoSizeMode;
				_allowHtml = _label.AllowHtmlString;
				// Set last, so that any invalidation raised by this method's own edits above does
				// not leave the cache marked stale.
				_valid = true;
			}
			finally
			{
				parent?.ResumeLayout(true);
			}
		}
	}
}
