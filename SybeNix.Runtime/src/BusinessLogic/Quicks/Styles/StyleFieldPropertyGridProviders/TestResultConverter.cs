/*
 * Lets the property grid edit a test result setting as a choice among the project's result names
 * while storing the result's ObjectID. ConvertFrom turns a picked name into the ObjectID, and
 * ConvertTo turns a stored name or ObjectID back into the name. GetStandardValues supplies the
 * list, and all three reach the project through the provider held in the context's Instance.
 * GetTestResultIntelligent resolves a string against a given project with a wider lookup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using Ralvenor.VoyagerLibrary.Core.Common;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;


public class TestResultConverter : TypeConverter
{
	public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
	{
		// Marks the list as exclusive, so only the listed names can be chosen.
		return true;
	}


    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) 
	{ 
		return true; 
	}


    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) 
	{ 
		var tmpProvider = (QuickStyleFieldPropertyGridProviderBase?)context?.Instance;
		// The empty first entry lets the user clear the setting. With no context or instance, the
		// list holds only that entry, and a null result shows as empty.
		var tmpNames = new List<string>
        {
            string.Empty,
        };
        // Add test result names
        tmpNames.AddRange(tmpProvider?.AssociatedStyleField.Project.TestResultManager.GetAllTestResults().Select(t => t?.Name ?? string.Empty) ?? Array.Empty<string>());
		return new StandardValuesCollection(tmpNames); 
	}


	public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
	{
		return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
	}


	public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
	{
		return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
	}


	public override object? ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
	{
		if (destinationType == typeof(string))
		{
			var tmpValue = value as string;
			// Empty text maps to null, and so does a value that matches neither a name nor an
			// ObjectID, so the grid shows nothing for it.
			if (string.IsNullOrEmpty(tmpValue) == true) return null;

			var tmpResults = ((QuickStyleFieldPropertyGridProviderBase?)context?.Instance)?.AssociatedStyleField.Project.TestResultManager.GetAllTestResults();
			var tmpResult = tmpResults?.FirstOrDefault(x => string.Equals(x?.Name, tmpValue)) ??
				tmpResults?.FirstOrDefault(x => string.Equals(x?.ObjectID, tmpValue));

			return tmpResult?.Name;
		}

		return base.ConvertTo(context, culture, value, destinationType);

	}


	public override object? ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object? value)
	{
		// Round trip: picking a result's name returns its ObjectID for storage, and ConvertTo maps
		// that back to the same name. Non-string or empty input, or a name with no match, gives
		// null.
		if (value == null) return null;

		if (value is string tmpValue)
		{
			if (string.IsNullOrEmpty(tmpValue) == true) return null;

			var tmpResults = ((QuickStyleFieldPropertyGridProviderBase?)context?.Instance)?.AssociatedStyleField.Project.TestResultManager.GetAllTestResults();
			var tmpResult = tmpResults?.FirstOrDefault(x => string.Equals(x?.Name, tmpValue)) ??
				tmpResults?.FirstOrDefault(x => string.Equals(x?.ObjectID, tmpValue));

			return tmpResult?.ObjectID;
		}

		return null;
	}


	public static TestResult? GetTestResultIntelligent(Project project, string? value)
	{
		if (string.IsNullOrEmpty(value) == true) return null;

		var tmpResults = project.TestResultManager.GetAllTestResults();

		// Checks the name, then the ObjectID, then TitleIntelligent, then the numeric ID in
		// invariant form, and the first step with a match wins. For example, "42" finds the result
		// with ID 42 only if no earlier step matched "42".
		var tmpResult = tmpResults.FirstOrDefault(x => string.Equals(x?.Name, value)) ?? // Identify by name
			tmpResults.FirstOrDefault(x => string.Equals(x?.ObjectID, value)) ?? // Identify by object id (maybe from different system)
			tmpResults.FirstOrDefault(x => string.Equals(x?.TitleIntelligent, value)) ?? // Identify by intelligent title (imported, specially prepared tests)
			tmpResults.FirstOrDefault(x => string.Equals(x?.ID.ToString(CultureInfo.InvariantCulture), value)); // Identify by ID (in rare cases)

		return tmpResult;
	}
}
