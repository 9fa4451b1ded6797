// Stand-in for the ZetaColorEditor colour dialog: a small form with an HTML colour field, the scheme colours and the
// recently chosen colours as swatches, the system colour dialog, and "no colour" where the caller allows it.
using System.Drawing;
using System.Windows.Forms;
using ZetaColorEditor.Runtime.ColorSchemes;

namespace ZetaColorEditor.Runtime.ColorSchemes
{
	public interface IColorScheme
	{
		Color[] Colors { get; }
	}
}

namespace ZetaColorEditor.Runtime
{
	/// <summary>Where the dialog takes its swatches from, in the order the provider leaves them.</summary>
	public enum ColorLookupElement { ColorSchemes, RecentColors }

	public interface IExternalColorEditorInformationProvider
	{
		IColorScheme[] ColorSchemes { get; }
		bool AllowNoColorSelectable { get; }
		void FormatDisplayText(Color color, ref string displayText);
		void AdjustColorSettingLookupOrder(IList<ColorLookupElement> lookupOrder);
		string RestorePerUserPerWorkstationValue(string name, string fallBackTo);
		void SavePerUserPerWorkstationValue(string name, string value);
	}

	public class ColorEditorForm : Form
	{
		const string RecentColorsKey = "ZetaColorEditor.RecentColors";
		readonly TextBox valueTextBox = new TextBox { Dock = DockStyle.Top };
		readonly FlowLayoutPanel swatchPanel = new FlowLayoutPanel { Dock = DockStyle.Fill };
		readonly FlowLayoutPanel buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
		readonly ToolTip toolTip = new ToolTip();

		public ColorEditorForm()
		{
			Text = "Color";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new Size(300, 180);
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			var more = new Button { Text = "More..." };
			more.Click += (_, _) =>
			{
				using var dialog = new ColorDialog { Color = SelectedColor.IsEmpty ? Color.Black : SelectedColor, FullOpen = true };
				if (dialog.ShowDialog(this) == DialogResult.OK) SelectedColor = dialog.Color;
			};
			buttonPanel.Controls.AddRange([cancel, ok, more]);
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange([swatchPanel, valueTextBox, buttonPanel]);
		}

		public IExternalColorEditorInformationProvider ExternalColorEditorInformationProvider { get; set; }

		/// <summary>Color.Empty stands for "no colour".</summary>
		public Color SelectedColor
		{
			get
			{
				var text = valueTextBox.Text.Trim();
				if (text.Length == 0) return Color.Empty;
				try { return ColorTranslator.FromHtml(text.StartsWith("#") || !IsHex(text) ? text : "#" + text); }
				catch (Exception) { return Color.Empty; }
			}
			set => valueTextBox.Text = value.IsEmpty ? string.Empty : ColorTranslator.ToHtml(Color.FromArgb(value.R, value.G, value.B));
		}

		static bool IsHex(string text) => text.Length == 6 && text.All(Uri.IsHexDigit);

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			var provider = ExternalColorEditorInformationProvider;
			var order = new List<ColorLookupElement> { ColorLookupElement.ColorSchemes, ColorLookupElement.RecentColors };
			provider?.AdjustColorSettingLookupOrder(order);
			foreach (var element in order)
			{
				var colors = element == ColorLookupElement.ColorSchemes
					? (provider?.ColorSchemes ?? []).SelectMany(scheme => scheme.Colors)
					: RecentColors();
				foreach (var color in colors) AddSwatch(color);
			}
			if (provider?.AllowNoColorSelectable ?? false)
			{
				var none = new Button { Text = "No color" };
				none.Click += (_, _) => valueTextBox.Text = string.Empty;
				buttonPanel.Controls.Add(none);
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			var color = SelectedColor;
			if (DialogResult == DialogResult.OK && !color.IsEmpty && ExternalColorEditorInformationProvider != null)
			{
				var recent = RecentColors().Where(c => c.ToArgb() != color.ToArgb()).Prepend(color).Take(12);
				ExternalColorEditorInformationProvider.SavePerUserPerWorkstationValue(RecentColorsKey, string.Join(";", recent.Select(ColorTranslator.ToHtml)));
			}
			base.OnFormClosed(e);
		}

		IEnumerable<Color> RecentColors()
		{
			var stored = ExternalColorEditorInformationProvider?.RestorePerUserPerWorkstationValue(RecentColorsKey, string.Empty) ?? string.Empty;
			return stored.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(ColorTranslator.FromHtml).ToList();
		}

		void AddSwatch(Color color)
		{
			var swatch = new Panel { BackColor = color, Size = new Size(22, 22), BorderStyle = BorderStyle.FixedSingle, Cursor = Cursors.Hand };
			var displayText = ColorTranslator.ToHtml(color);
			ExternalColorEditorInformationProvider?.FormatDisplayText(color, ref displayText);
			toolTip.SetToolTip(swatch, displayText);
			swatch.Click += (_, _) => SelectedColor = color;
			swatch.DoubleClick += (_, _) => { SelectedColor = color; DialogResult = DialogResult.OK; };
			swatchPanel.Controls.Add(swatch);
		}
	}
}
