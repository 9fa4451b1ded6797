/*
 * Static helpers that give a new test case its starting variants. Both throw unless the test case
 * is still empty, then store it so the variants can reference it. EnsurePrimaryVariant always adds
 * a single primary variant. CreateDefaultVariants adds a single primary variant when the preset is
 * null or empty. Otherwise it builds one variant per preset value group.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

/// <summary>
/// This offers methods to create and manage <see cref="TestCase"/> objects.
/// </summary>
public class TestCaseController : BusinessLogicControllerBase
{
	public TestCaseController(Project project)
		: base(project)
	{
	}

	public static void EnsurePrimaryVariant(TestCase testCase, TestVariantPreset preset)
	{
		if (!testCase.IsEmpty)
		{
			throw new(Resources.SR_TestCase_CreateDefaultVariants_DefaultVariantsCanOnlyBeCreatedForANewTestCase);
		}
		testCase.StoreIfEmpty();
		TestCaseVariant? primaryVariant = testCase.Project.TestCaseManager.CreateNewTestCaseVariant();
		primaryVariant.IsPrimary = true;
		primaryVariant.TestCase = testCase;
		primaryVariant.Store();
	}

	public static void CreateDefaultVariants(TestCase testCase, TestVariantPreset preset)
		=> CreateDefaultVariants(testCase, preset, null);

	/// <summary>
	/// Each preset group becomes one variant carrying that group's values. If no group is marked
	/// primary, the first variant is made primary afterwards. With groups A and B, neither primary,
	/// A is re-stored as primary. With B primary, B stays the only primary. A preset with no groups
	/// creates no variants.
	/// </summary>
	public static void CreateDefaultVariants(TestCase testCase, TestVariantPreset preset, DBObjectStoreOptions? storeOptions)
	{
		if (!testCase.IsEmpty)
		{
			throw new(Resources.SR_TestCase_CreateDefaultVariants_DefaultVariantsCanOnlyBeCreatedForANewTestCase);
		}
		testCase.StoreIfEmpty(storeOptions);
		if (DBObjectBase.IsNullOrEmpty(preset))
		{
			TestCaseVariant? primaryVariant = testCase.Project.TestCaseManager.CreateNewTestCaseVariant();
			primaryVariant.IsPrimary = true;
			primaryVariant.TestCase = testCase;
			primaryVariant.Store(storeOptions);
		}
		else
		{
			bool firstVariantIsPrimary = false;
			TestCaseVariant? firstVariant = null;
			int i = 0;
			foreach (TestVariantPresetValueGroup? presetValueGroup in preset.PresetValueGroups)
			{
				TestCaseVariant? newTCVariant = testCase.Project.TestCaseManager.CreateNewTestCaseVariant();
				newTCVariant.IsPrimary = presetValueGroup.IsPrimary;
				if (newTCVariant.IsPrimary)
				{
					firstVariantIsPrimary = true;
				}
				newTCVariant.TestCase = testCase;
				newTCVariant.Store(storeOptions);
				// Remembers the first variant so it can be promoted when no group was primary.
				if (i == 0)
				{
					firstVariant = newTCVariant;
				}
				foreach (TestVariantPresetValue? presetValue in presetValueGroup.PresetValues)
				{
					TestCaseVariantValue? newVariantValue = testCase.Project.TestCaseManager.CreateNewTestCaseVariantValue();
					newVariantValue.TestCaseVariant = newTCVariant;
					newVariantValue.TestVariantValue = presetValue.TestVariantValue;
					newVariantValue.Store(storeOptions);
				}
				i++;
			}
			if (!firstVariantIsPrimary && firstVariant != null)
			{
				firstVariant.IsPrimary = true;
				firstVariant.Store(storeOptions);
			}
		}
	}
}
