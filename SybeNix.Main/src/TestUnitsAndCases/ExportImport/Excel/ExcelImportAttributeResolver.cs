/*
 * Decides which attribute style fields should receive an imported Excel value with a given name
 * and optional field type under a test unit. GetDefaultStyle picks the style to search by walking
 * up the parent chain. Resolve searches that style, or every project style when there is none, and
 * then falls back to a style named by a resource string. The result record reports zero, one or
 * several matching fields, and when none match it carries the style in which a new field would be
 * created.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel;

// The program's own Project namespaces would hide the project class here.
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed class ExcelImportAttributeResolver
{
	private readonly Project _project;

	public ExcelImportAttributeResolver(Project project)
	{
		_project = project;
	}

	/// <summary>
	/// The nearest level that has a default style for child elements wins; for example, if the unit
	/// has none but its parent does, the parent's style is returned. If no level has one, the
	/// project's default style for cases is used.
	/// </summary>
	public AttributeStyle? GetDefaultStyle(TestUnit parent)
	{
		IAttributeAware? level = parent;
		while (level != null)
		{
			AttributeStyle style = level.DefaultAttributeStyleForChildElements;
			if (style != null)
				return style;

			level = level.ParentAttributeAware;
		}

		return _project.Settings.SettingsAttributeStyles
			.GetDefaultAttributeStyleFor(AttributeStyleFor.Case);
	}

	public ExcelImportAttributeResolution Resolve(TestUnit parent, string name, AttributeStyleFieldType? type)
	{
		AttributeStyle? defaultStyle = GetDefaultStyle(parent);
		AttributeStyleCollection styles = defaultStyle != null
			? [defaultStyle]
			: _project.AttributeManager.GetAllAttributeStyles();

		AttributeStyleField[] candidates = FindFields(styles);
		if (candidates.Length > 0)
			return new ExcelImportAttributeResolution(name, type, candidates, null);

		AttributeStyle? fallback = _project.AttributeManager.GetAttributeStyleByName(
			Resources.SR_TestCaseExcelImporter_checkCreateAttribute_ExcelImported);
		// Reached only when the first search found no match; the fallback style is then searched
		// on its own.
		if (!DBObjectBase.IsNullOrEmpty(fallback))
		{
			candidates = FindFields([fallback]);
			if (candidates.Length > 0)
				return new ExcelImportAttributeResolution(name, type, candidates, null);
		}

		// No match anywhere: the candidates are empty, and the creation style is the fallback
		// style if it exists, otherwise null.
		return new ExcelImportAttributeResolution(
			name, type, [],
			DBObjectBase.IsNullOrEmpty(fallback) ? null : fallback);

		// Name matching ignores case; a null type accepts fields of any type, otherwise the field
		// type must be equal.
		AttributeStyleField[] FindFields(IEnumerable<AttributeStyle> st)
			=> st
				.SelectMany(_project.AttributeManager.GetAttributeStyleFields)
				.Where(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)
					&& (type == null || f.FieldType == type.Value))
				.ToArray();
	}
}

public sealed record ExcelImportAttributeResolution(
	string Name,
	AttributeStyleFieldType? RequestedType,
	AttributeStyleField[] Candidates,
	AttributeStyle? CreationStyle)
{
	/// <summary>
	/// One candidate is a unique match, two or more are ambiguous, and zero means a new field is
	/// needed.
	/// </summary>
	public bool IsAmbiguous => Candidates.Length > 1;
	public AttributeStyleField? Field => Candidates.Length == 1 ? Candidates[0] : null;

	/// <summary>
	/// When no type was requested, GetValueOrDefault yields the enum's zero value for the new-field
	/// text.
	/// </summary>
	public string Description =>
		IsAmbiguous
			? string.Format(
				Resources.AttributeImportAmbiguous,
				Name,
				string.Join(Environment.NewLine,
					Candidates.Select(DescribeField)))
			: Field is { } f
				? DescribeField(f)
				: string.Format(
					Resources.AttributeImportNewField,
					Name,
					CreationStyle?.Name ?? Resources.SR_TestCaseExcelImporter_checkCreateAttribute_ExcelImported,
					CreationStyle?.ID.ToString(CultureInfo.InvariantCulture) ?? Resources.AttributeIdentityNew,
					StringHelper.GetEnumDescription(RequestedType.GetValueOrDefault(), true));

	public static string DescribeField(AttributeStyleField field)
		=> string.Format(Resources.AttributeIdentityField,
			field.Name, field.ID,
			field.AttributeStyle?.Name ?? Resources.AttributeIdentityMissing,
			field.AttributeStyle?.ID.ToString(CultureInfo.InvariantCulture) ?? "—",
			field.UserReadableFieldType);
}
