/*
 * Renders an export model as Markdown text. It writes a level-one title, then bullets for status,
 * release context and generation time, then one level-two block per section. Package, data-gap and
 * source lists follow in that order. Single-line fields go through OneLine so stray line breaks
 * cannot split headings or bullets. Empty lists and blank section content print MissingValue
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace RuntimeWebMain.AI.TestPlanning;

/// <summary>Transport-neutral binding-free projection for one plan export package.</summary>
public sealed record ProjectAiTestPlanExportModel(
		string Title, string Status, string ReleaseContext, string GeneratedLabel,
		DateTime GeneratedUtc, IReadOnlyList<ProjectAiTestPlanExportSection> Sections,
		string PackagesTitle, IReadOnlyList<string> Packages, string SourcesTitle,
		IReadOnlyList<ProjectAiTestPlanExportSource> Sources, string DataGapsTitle,
		IReadOnlyList<string> DataGaps, string MissingValue);
public sealed record ProjectAiTestPlanExportSection(string Title, string Content);
public sealed record ProjectAiTestPlanExportSource(string Kind, string Title, DateTime ObservedUtc);

/// <summary>Deterministic Markdown export without visible evidence ids on the reading surface.</summary>
public sealed class ProjectAiTestPlanMarkdownExporter
{
		public string Export(ProjectAiTestPlanExportModel model)
		{
				ArgumentNullException.ThrowIfNull(model);
				var result = new StringBuilder();
				result.Append("# ").AppendLine(OneLine(model.Title)).AppendLine();
				result.Append("- ").Append(OneLine(model.Status)).AppendLine();
				result.Append("- ").Append(OneLine(model.ReleaseContext)).AppendLine();
				// Round-trip "O" format with invariant culture keeps the timestamp text the same
				// on any server locale.
				result.Append("- ").Append(OneLine(model.GeneratedLabel)).Append(": ")
						.AppendLine(model.GeneratedUtc.ToString("O", CultureInfo.InvariantCulture));
				foreach (var section in model.Sections)
				{
						result.AppendLine().Append("## ").AppendLine(OneLine(section.Title)).AppendLine();
						// Content is trimmed but keeps its inner line breaks, unlike titles, so a
						// section may hold multi-line Markdown.
						result.AppendLine(string.IsNullOrWhiteSpace(section.Content) ? model.MissingValue : section.Content.Trim());
				}
				List(result, model.PackagesTitle, model.Packages, model.MissingValue);
				List(result, model.DataGapsTitle, model.DataGaps, model.MissingValue);
				result.AppendLine().Append("## ").AppendLine(OneLine(model.SourcesTitle)).AppendLine();
				if (model.Sources.Count == 0)
				{
						result.Append("- ").AppendLine(model.MissingValue);
				}
				else
				{
						foreach (var item in model.Sources)
						{
								// Each source shows its bold kind, its title and its observed time
								// in parentheses; no reference or id is written.
								result.Append("- **").Append(OneLine(item.Kind)).Append("**: ")
										.Append(OneLine(item.Title)).Append(" (")
										.Append(item.ObservedUtc.ToString("O", CultureInfo.InvariantCulture)).AppendLine(")");
						}
				}
				return result.ToString();
		}

		/// <summary>
		/// Used for packages and data gaps. An empty list still gets its heading plus one bullet
		/// holding the missing placeholder.
		/// </summary>
		private static void List(StringBuilder result, string title, IReadOnlyList<string> values, string missing)
		{
				result.AppendLine().Append("## ").AppendLine(OneLine(title)).AppendLine();
				if (values.Count == 0)
				{
						result.Append("- ").AppendLine(missing);
						return;
				}
				foreach (var item in values)
				{
						result.Append("- ").AppendLine(OneLine(item));
				}
		}

		/// <summary>
		/// Null becomes empty text, and CR and LF each become a space before trimming, so "a\r\nb"
		/// yields "a  b" with two spaces.
		/// </summary>
		private static string OneLine(string value)
				=> (value ?? string.Empty).Replace("\r", " ", StringComparison.Ordinal)
						.Replace("\n", " ", StringComparison.Ordinal).Trim();
}
