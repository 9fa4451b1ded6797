using System;
using System.Linq;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Projects;

/// <summary>Typed setup failure that can be localized by the page while retaining the original exception.</summary>
internal sealed class ProjectCreationValidationException : Exception
{
	/// <summary>Resource key shared by first-run setup and project creation validation messages.</summary>
	internal string ResourceKey { get; }

	public ProjectCreationValidationException(string resourceKey, Exception? cause = null)
		: base(resourceKey, cause)
	{
		ResourceKey = resourceKey;
	}
}

/// <summary>Deterministic SQL identifier rules for a requested project database.</summary>
internal static class ProjectCreationNames
{
	internal const string StagePrefix = ".garravio-create-";

	/// <summary>Required database-name placeholder for the configurable pattern.</summary>
	internal const string ProjectNameToken = "{Projektname}";

	/// <summary>Applies the configurable pattern to an already validated project name.</summary>
	internal static string BuildDatabaseName(string pattern, string name)
	{
		// The 128 limit here checks the pattern before the token is replaced; the built name is
		// checked separately.
		if (pattern.Length > 128 || !pattern.Contains(ProjectNameToken, StringComparison.Ordinal))
		{
			throw new ProjectCreationValidationException("InvalidPattern");
		}
		var projectSegment = new System.Text.StringBuilder(name.Length);
		foreach (char character in name)
		{
			// Every character outside letters, digits and underscore becomes '_', so "Year 7-A"
			// turns into "Year_7_A".
			projectSegment.Append(char.IsLetterOrDigit(character) || character == '_' ? character : '_');
		}
		// The whole result is checked again because the fixed text around the token can contain
		// forbidden characters or push the name past 128.
		return ValidateDatabaseName(pattern.Replace(ProjectNameToken, projectSegment.ToString(), StringComparison.Ordinal));
	}

	/// <summary>Allows only single-part, non-surrogate identifiers of at most 128 chars.</summary>
	internal static string ValidateDatabaseName(string name)
	{
		// Empty names and any character other than a letter, digit or underscore fail, which rules
		// out dots, brackets and spaces.
		if (name.Length is < 1 or > 128 || name.Any(static character => !char.IsLetterOrDigit(character) && character != '_'))
		{
			throw new ProjectCreationValidationException("SqlInvalidDatabaseName");
		}
		return name;
	}
}
