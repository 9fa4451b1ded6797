/*
 * Stores and reads back the heights a user picks for four test library detail editors
 * (description, prerequisites, test steps, expected results), one value per project, in the user's
 * DynamicSettings. Each public entry point first maps the incoming key to one of the four
 * canonical constants. An unknown key short-circuits to the test-steps default. Stored values are
 * written as invariant-culture integer strings and clamped to the 160–900 range both on save and
 * on load. Apply fills a TestLibraryDetailViewModel by loading all four heights.
 */
using System;
using System.Globalization;

using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary
{
	public static class TestLibraryEditorHeightPreferences
	{
		public const string DescriptionKey = "description";
		public const string PrerequisitesKey = "prerequisites";
		public const string TestStepsKey = "testSteps";
		public const string ExpectedResultsKey = "expectedResults";

		public const int MinHeight = 160;
		public const int MaxHeight = 900;

		public const int DefaultDescriptionHeight = 280;
		public const int DefaultPrerequisitesHeight = 220;
		public const int DefaultTestStepsHeight = 280;
		public const int DefaultExpectedResultsHeight = 220;

		public static void Apply(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, TestLibraryDetailViewModel model)
		{
			model.DescriptionEditorHeight = LoadHeight(project, user, DescriptionKey);
			model.PrerequisitesEditorHeight = LoadHeight(project, user, PrerequisitesKey);
			model.TestStepsEditorHeight = LoadHeight(project, user, TestStepsKey);
			model.ExpectedResultsEditorHeight = LoadHeight(project, user, ExpectedResultsKey);
		}

		/// <summary>
		/// Matching trims the input and ignores case, and the result is the constant's own
		/// spelling, so storage keys stay stable; for example " TestSteps " becomes "testSteps".
		/// Any other text leaves normalizedKey empty and returns false.
		/// </summary>
		public static bool TryNormalizeEditorKey(string editorKey, out string normalizedKey)
		{
			normalizedKey = string.Empty;

			if (string.IsNullOrWhiteSpace(editorKey))
			{
				return false;
			}

			var normalized = editorKey.Trim();

			normalizedKey =
				string.Equals(normalized, DescriptionKey, StringComparison.OrdinalIgnoreCase)
					? DescriptionKey
					: string.Equals(normalized, PrerequisitesKey, StringComparison.OrdinalIgnoreCase)
						? PrerequisitesKey
						: string.Equals(normalized, TestStepsKey, StringComparison.OrdinalIgnoreCase)
							? TestStepsKey
							: string.Equals(normalized, ExpectedResultsKey, StringComparison.OrdinalIgnoreCase)
								? ExpectedResultsKey
								: string.Empty;

			return normalizedKey.Length > 0;
		}

		public static int LoadHeight(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, string editorKey)
		{
			// An unrecognized key does not throw: it gets the test-steps default of 280.
			if (!TryNormalizeEditorKey(editorKey, out var normalizedKey))
			{
				return DefaultTestStepsHeight;
			}

			// A missing or null setting leaves raw null, which int.TryParse rejects, so the
			// per-editor default is used.
			var raw = user.DynamicSettings[CreateStorageKey(project, normalizedKey)]?.ToString();

			if (!int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var storedHeight))
			{
				return GetDefaultHeight(normalizedKey);
			}

			// Stored values are clamped again on read, so "1200" loads as 900.
			return ClampHeight(storedHeight);
		}

		public static int SaveHeight(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, string editorKey, int height)
		{
			if (!TryNormalizeEditorKey(editorKey, out var normalizedKey))
			{
				return DefaultTestStepsHeight;
			}

			// The clamped height is what gets stored and returned, so a request for 100 saves and
			// reports 160.
			var clampedHeight = ClampHeight(height);

			user.DynamicSettings[CreateStorageKey(project, normalizedKey)] = clampedHeight.ToString(CultureInfo.InvariantCulture);
			// Flush runs after the assignment so the new value is persisted.
			user.DynamicSettings.Flush();

			return clampedHeight;
		}

		public static int ClampHeight(int height)
		{
			return Math.Clamp(height, MinHeight, MaxHeight);
		}

		public static int GetDefaultHeight(string editorKey)
		{
			if (!TryNormalizeEditorKey(editorKey, out var normalizedKey))
			{
				return DefaultTestStepsHeight;
			}

			return normalizedKey switch
			{
				DescriptionKey => DefaultDescriptionHeight,
				PrerequisitesKey => DefaultPrerequisitesHeight,
				TestStepsKey => DefaultTestStepsHeight,
				ExpectedResultsKey => DefaultExpectedResultsHeight,
				_ => DefaultTestStepsHeight
			};
		}

		/// <summary>
		/// The project's unique ID is part of the key, which keeps the same editor's height
		/// separate per project.
		/// </summary>
		private static string CreateStorageKey(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, string editorKey)
		{
			return "WebClient.TestLibrary.DetailEditorHeight." + project.UniqueIDAsString + "." + editorKey;
		}
	}
}
