// Stand-in for ScintillaNET's editor: a multi-line WinForms text box. Lexers, margins and per-style colours are
// kept but not rendered; the default style's font and colours are applied to the whole text.
using System.Drawing;
using System.Windows.Forms;

namespace ScintillaNET
{
	public enum WrapMode { None, Word, Char, Whitespace }

	public class Style
	{
		public const int Default = 32;
		public string Font { get; set; }
		public int Size { get; set; }
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
	}

	public class StyleCollection
	{
		readonly Dictionary<int, Style> styles = new Dictionary<int, Style>();
		public Style this[int index] => styles.TryGetValue(index, out var style) ? style : styles[index] = new Style();
		internal IEnumerable<Style> All => styles.Values;
	}

	public class Margin
	{
		public int Width { get; set; }
	}

	public class MarginCollection
	{
		readonly Dictionary<int, Margin> margins = new Dictionary<int, Margin>();
		public Margin this[int index] => margins.TryGetValue(index, out var margin) ? margin : margins[index] = new Margin();
	}

	public class Scintilla : TextBox
	{
		readonly Dictionary<string, string> properties = new Dictionary<string, string>();

		public Scintilla()
		{
			Multiline = true;
			AcceptsReturn = true;
			AcceptsTab = true;
			WordWrap = false;
			ScrollBars = ScrollBars.Both;
		}

		/// <summary>Raised when the user tries to change a read-only text.</summary>
		public event EventHandler ModifyAttempt;

		public StyleCollection Styles { get; } = new StyleCollection();
		public MarginCollection Margins { get; } = new MarginCollection();
		public string LexerName { get; set; }
		public int TabWidth { get; set; } = 8;
		public Color CaretForeColor { get; set; }

		public WrapMode WrapMode
		{
			get => WordWrap ? WrapMode.Word : WrapMode.None;
			set
			{
				WordWrap = value != WrapMode.None;
				ScrollBars = WordWrap ? ScrollBars.Vertical : ScrollBars.Both;
			}
		}

		public void SetProperty(string name, string value) => properties[name] = value;

		/// <summary>Copies the default style into every other style and shows it on the text box.</summary>
		public void StyleClearAll()
		{
			var style = Styles[Style.Default];
			foreach (var other in Styles.All)
			{
				other.Font = style.Font;
				other.Size = style.Size;
				other.BackColor = style.BackColor;
				other.ForeColor = style.ForeColor;
			}
			if (!style.BackColor.IsEmpty) BackColor = style.BackColor;
			if (!style.ForeColor.IsEmpty) ForeColor = style.ForeColor;
			if (!string.IsNullOrEmpty(style.Font) && style.Size > 0) Font = new Font(style.Font, style.Size);
		}

		public void SetSelectionBackColor(bool use, Color color) { }
		public void SetSelectionForeColor(bool use, Color color) { }
		public void Colorize(int startPos, int endPos) { }

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (ReadOnly && !char.IsControl(e.KeyChar)) ModifyAttempt?.Invoke(this, EventArgs.Empty);
			base.OnKeyPress(e);
		}
	}
}
