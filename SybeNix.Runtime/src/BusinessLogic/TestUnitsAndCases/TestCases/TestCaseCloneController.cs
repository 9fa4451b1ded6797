/*
 * Makes a deep copy of a test case into a destination project, which may be the source project or
 * another one. DeepClone copies the test case's fields, clears its identifiers and stores it. It
 * then copies attachments, attributes, permissions, variants and tags onto the stored copy.
 * copyVariantsFrom, copyQuickRowsFrom and copyQuickCellsFrom walk the tree from variants to
 * variant values, to quick rows, to quick cells and their attachments. At each level the parent is
 * stored before its children are linked to it. All of this runs inside one version-tracking scope
 * on the new test case.
 */
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Tags;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

public static class TestCaseCloneController
{
	/// <summary>As below, the attributes left as they are (as the import from another project asks for too).</summary>
	public static TestCase DeepClone(TestCase testCase, Project destinationProject, TestUnit? newParent) =>
		DeepClone(testCase, destinationProject, newParent, AttributeMaterialization.Leave);

	/// <summary>
	/// The actor and version notes go to the version tracking. The attributeMaterialization value
	/// is passed to every CopyFrom in the tree.
	/// </summary>
	public static TestCase DeepClone(TestCase testCase, Project destinationProject, TestUnit? newParent, AttributeMaterialization attributeMaterialization, User? actor = null)
	{
		TestCase? destTC = destinationProject.TestCaseManager.CreateNewTestCase();
		destTC.CopyFrom(testCase, attributeMaterialization);
		// Clears the identifiers that CopyFrom may have brought over, so the following Store
		// creates the copy as its own object.
		destTC.ResetID();
		destTC.ResetUniqueID();
		// The order position comes from the type, not from the source, so the copy is placed as a
		// new item.
		destTC.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(testCase.GetType());
		destTC.TestUnit = newParent;
		// A copy within the same project gets no version note. A copy from another project is
		// noted with the foreign-library resource text.
		string? versionNotes = testCase.Project.UniqueID == destinationProject.UniqueID
			? null
			: Resources.ForeignLibraryCopyNote;
		// Track may return null. In that case the copy still runs, just without a version scope.
		using (TestCaseVersionChangeScope? versionScope = TestCaseVersionService.Track(destTC, actor, versionNotes))
		{
			// Stored first, so the copied children below can be linked to a persisted test case.
			destTC.Store();
			AttachmentCloneController.CopyAttachmentsFrom(destTC, destinationProject, testCase);
			AttributeCloneController.CopyAttributesFrom(destTC, destinationProject, testCase);
			PermissionCloneController.CopyPermissionsFrom(destTC, destinationProject, testCase);
			copyVariantsFrom(destTC, destinationProject, testCase, attributeMaterialization);
			TagCloneController.CopyTagsFrom(destTC, testCase);
			// Reached only if every copy step returned without throwing. An exception leaves the
			// scope uncompleted when it is disposed.
			versionScope?.Complete();
			return destTC;
		}
	}

	private static void copyVariantsFrom(TestCase destinationTestCase, Project destinationProject, TestCase sourceTestCase, AttributeMaterialization attributeMaterialization)
	{
		// Makes sure the destination test case is persisted before variants point to it.
		destinationTestCase.StoreIfEmpty();
		foreach (TestCaseVariant item in sourceTestCase.Variants)
		{
			TestCaseVariant? destVariant = destinationProject.TestCaseManager.CreateNewTestCaseVariant();
			destVariant.CopyFrom(item, attributeMaterialization);
			destVariant.ResetID();
			destVariant.ResetUniqueID();
			destVariant.TestCase = destinationTestCase;
			// Stored once before the hierarchy IDs are recalculated, then stored again to keep the
			// recalculated values.
			destVariant.Store();
			((IHierarchy)destVariant).RecalculateParentHierarchyIDs();
			destVariant.Store();
			foreach (TestCaseVariantValue service in item.TestCaseVariantValues)
			{
				TestCaseVariantValue? destService = destinationProject.TestCaseManager.CreateNewTestCaseVariantValue();
				destService.CopyFrom(service, attributeMaterialization);
				destService.ResetID();
				destService.ResetUniqueID();
				destService.TestCaseVariant = destVariant;
				destService.Store();
			}
			// Runs after all of this variant's values are stored, so the recalculation sees every
			// copied value.
			destVariant.RecalculateVariantValueIDs();
			destVariant.Store();
			copyQuickRowsFrom(destVariant, destinationProject, item, attributeMaterialization);
		}
	}

	/// <summary>
	/// Copies each quick row of a source variant onto the destination variant. Each row uses the
	/// same store, recalculate, store pattern, and then gets its cells.
	/// </summary>
	private static void copyQuickRowsFrom(TestCaseVariant destinationVariant, Project destinationProject, TestCaseVariant sourceVariant, AttributeMaterialization attributeMaterialization)
	{
		destinationVariant.StoreIfEmpty();
		foreach (TestCaseQuickRow item in sourceVariant.QuickRows)
		{
			TestCaseQuickRow destRow = destinationProject.TestCaseManager.CreateNewTestCaseQuickRow();
			destRow.CopyFrom(item, attributeMaterialization);
			destRow.ResetID();
			destRow.ResetUniqueID();
			((IOrderPosition)destRow).OrderPosition = DBObjectBase.GetOrderPositionForNewItem(item.GetType());
			destRow.Variant = destinationVariant;
			destRow.Store();
			((IHierarchy)destRow).RecalculateParentHierarchyIDs();
			destRow.Store();
			copyQuickCellsFrom(destRow, destinationProject, item, attributeMaterialization);
		}
	}

	private static void copyQuickCellsFrom(TestCaseQuickRow destinationQuickRow, Project destinationProject, TestCaseQuickRow sourceQuickRow, AttributeMaterialization attributeMaterialization)
	{
		destinationQuickRow.StoreIfEmpty();
		// Removes any cells already stored for the destination row, so after the loop the row
		// holds only the copied cells.
		destinationProject.DataQuerier.ExecuteNonQuery($"DELETE FROM [TestCaseQuickCells] WHERE [TestCaseQuickRowID]={destinationQuickRow.ID}",
			new DataCacheInformation("TestCaseQuickCells"));
		foreach (TestCaseQuickCell item in sourceQuickRow.Cells)
		{
			TestCaseQuickCell destCell = destinationProject.TestCaseManager.CreateNewTestCaseQuickCell();
			destCell.CopyFrom(item, attributeMaterialization);
			destCell.ResetID();
			destCell.ResetUniqueID();
			((IOrderPosition)destCell).OrderPosition = DBObjectBase.GetOrderPositionForNewItem(sourceQuickRow.GetType());
			destCell.QuickRow = destinationQuickRow;
			destCell.Store();
			((IHierarchy)destCell).RecalculateParentHierarchyIDs();
			destCell.Store();
			// Attachments are copied only after the cell has been stored and its hierarchy IDs
			// set.
			AttachmentCloneController.CopyAttachmentsFrom(destCell, destinationProject, item);
		}
	}
}
