// Stand-in: reads the old report layouts saved as C# code (a report class whose InitializeComponent
// creates its bands and controls as fields, sets their properties and adds them to each other)
// into the report object model. Statements, types and values it does not know are skipped.
using System.Globalization;
using System.Text.RegularExpressions;
using DevExpress.Utils;

namespace DevExpress.XtraReports.UI
{
	internal static class CodeLayout
	{
		private const string Literal = @"@""(?:[^""]|"""")*""|""(?:[^""\\]|\\.)*""";

		// "this.owner.Controls.AddRange(new …[] { this.a, this.b })" or "this[.owner].Property = value;".
		private static readonly Regex Statement = new(
			@"this\.(?:(?<owner>\w+)\.)?(?<collection>Controls|Bands|Rows|Cells)\.AddRange\(new[^{]*\{(?<items>[^}]*)\}\)" +
			@"|this\.(?:(?<owner>\w+)\.)?(?<property>\w+)\s*=\s*(?<value>" + Literal + @"|[^;""]+);");

		public static void Read(XtraReport report, string code)
		{
			var fields = new Dictionary<string, XRControl>();
			foreach (Match match in Statement.Matches(code))
			{
				var owner = match.Groups["owner"];
				XRControl? target = owner.Success ? fields.TryGetValue(owner.Value, out var field) ? field : null : report;
				if (target == null) continue;
				if (match.Groups["collection"].Success)
				{
					foreach (Match item in Regex.Matches(match.Groups["items"].Value, @"this\.(\w+)"))
						if (fields.TryGetValue(item.Groups[1].Value, out var child)) Add(target, match.Groups["collection"].Value, child);
					continue;
				}
				var value = match.Groups["value"].Value.Trim();
				var creation = Regex.Match(value, @"^new\s+([\w.]+)\(\)$");
				if (target == report && creation.Success) fields[match.Groups["property"].Value] = Create(creation.Groups[1].Value);
				else Set(target, match.Groups["property"].Value, value);
			}
		}

		// Types the stand-in lacks load as a band or a plain control and keep their name.
		private static XRControl Create(string typeName)
		{
			var simple = typeName.Substring(typeName.LastIndexOf('.') + 1);
			var type = typeof(XRControl).Assembly.GetType("DevExpress.XtraReports.UI." + simple);
			if (type != null && typeof(XRControl).IsAssignableFrom(type) && !type.IsAbstract) return (XRControl)Activator.CreateInstance(type)!;
			XRControl control = simple.EndsWith("Band", StringComparison.Ordinal) ? new Band() : new XRControl();
			control.TypeName = simple;
			return control;
		}

		private static void Add(XRControl target, string collection, XRControl child)
		{
			if (collection == "Bands" && target is XtraReportBase report && child is Band band) report.Bands.Add(band);
			else if (collection == "Rows" && target is XRTable table && child is XRTableRow row) table.Rows.Add(row);
			else if (collection == "Cells" && target is XRTableRow tableRow && child is XRTableCell cell) tableRow.Cells.Add(cell);
			else if (collection == "Controls") target.Controls.Add(child);
		}

		private static void Set(XRControl target, string property, string value)
		{
			var arguments = Regex.Match(value, @"^new\s+[\w.]+\((.*)\)$");
			var numbers = arguments.Success ? arguments.Groups[1].Value.Split(',').Select(Number).OfType<float>().ToArray() : new float[0];
			if (property == "SizeF" && numbers.Length == 2) { target.WidthF = numbers[0]; target.HeightF = numbers[1]; return; }
			if (property == "LocationFloat" && numbers.Length == 2) { target.LocationF = new PointFloat(numbers[0], numbers[1]); return; }
			var info = target.GetType().GetProperty(property);
			if (info?.CanWrite != true) return;
			var type = info.PropertyType;
			object? result = null;
			if (type == typeof(string) && value.EndsWith("\"", StringComparison.Ordinal))
				result = value.StartsWith("@", StringComparison.Ordinal) ? value.Substring(2, value.Length - 3).Replace("\"\"", "\"") : Regex.Unescape(value.Substring(1, value.Length - 2));
			else if (type == typeof(bool) && value is "true" or "false") result = value == "true";
			else if ((type == typeof(float) || type == typeof(int)) && Number(value) is { } number) result = Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
			else if (type.IsEnum)
			{
				// Names of the enum's members in the value, e.g. "(BorderSide.Left | BorderSide.Top)".
				var names = Regex.Matches(value, @"\w+").Cast<Match>().Select(m => m.Value).Where(n => Enum.IsDefined(type, n)).ToList();
				if (names.Count > 0) result = Enum.Parse(type, string.Join(",", names));
			}
			if (result != null) info.SetValue(target, result);
		}

		private static float? Number(string text) =>
			float.TryParse(text.Trim().TrimEnd('F', 'f', 'D', 'd', 'M', 'm', 'L', 'l'), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : null;
	}
}
