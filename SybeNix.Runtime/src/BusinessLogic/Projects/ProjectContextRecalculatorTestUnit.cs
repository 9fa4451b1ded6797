/*
 * Recomputes the stored hierarchy data of test units, test cases and test case variants: parent
 * hierarchy IDs, hierarchy order positions and heading numbers. RecalculateCalculatedValues walks
 * one given subtree, or every root test unit when given null, in three full passes.
 * RecalculateAddedItems only renumbers the children of the parents of newly added items, writing
 * directly to the database. Public work runs inside an InternalProjectRecalculationDisabler scope
 * and ends by clearing the persistent cache; steps poll the optional cancel callback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using VelbeLio;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    public class ProjectContextRecalculatorTestUnit
    {
		private Project project;
		/// <summary>
		/// Optional callback polled by handleCancel; when null, the constructor default,
		/// cancellation never happens.
		/// </summary>
		private Cancelable cancelable;
		/// <summary>
		/// Passed on to the order-position and heading recalculation calls.
		/// </summary>
		private AsynchronousMode asynchronousMode;

        /// <summary>
        /// Returns at once when both collections are empty. Otherwise it refreshes parent hierarchy
        /// IDs of each added unit, case and variant, then renumbers the children of each affected
        /// parent unit.
        /// </summary>
        public void RecalculateAddedItems(IReadOnlyCollection<TestCase> testCases, IReadOnlyCollection<TestUnit> testUnits)
        {
            if (testCases.Count == 0 && testUnits.Count == 0)
            {
                return;
            }

            // The using block disposes the disabler even when a cancel exception leaves early; the
            // cache clearing at the end is then skipped.
            using (new InternalProjectRecalculationDisabler(this.project))
            {
                foreach (var testUnit  in testUnits)
                {
                    testUnit.RecalculateParentHierarchyIDs();
                }

                foreach (var testCase in testCases)
                {
                    testCase.RecalculateParentHierarchyIDs();
                    foreach (var testCaseVariant in testCase.Variants)
                    {
                        testCaseVariant.RecalculateParentHierarchyIDs();
                    }
                }

                // Affected units are the unit owning each added case plus the parent of each added
                // unit. Nulls (added root units) are dropped, repeats are merged by ID, and the
                // rest are sorted by depth so shallower parents go first. Example: a case under
                // unit 7 at depth 2 and a unit under root 3 give the order 3, 7.
                var affectedUnits = testCases.Select(item => item.TestUnit)
                    .Concat(testUnits.Select(item => item.Parent))
                    .Where(item => item != null)
                    .DistinctBy(item => item.ID)
                    .OrderBy(AddedItemDepth)
                    .ToArray();
                foreach (var testUnit in affectedUnits)
                {
                    // Cancel is checked once per affected unit before it is reloaded, its order
                    // positions recomputed and its direct children rewritten.
                    this.handleCancel();
                    testUnit.Reload();
                    OrderPositionHelper.RecalculateParentHierarchyOrderPositionsFull(testUnit, this.asynchronousMode);
                    this.NormalizeAddedItemSiblings(testUnit);
                }
                this.project.PersistentCacheManager.ClearAll();
            }
        }

        /// <summary>
        /// Counts units from item up to its root, item included, so a root has depth 1. A repeated
        /// ID means the Parent chain loops, and the method throws instead of walking forever.
        /// </summary>
        private static int AddedItemDepth(TestUnit item)
        {
            var seenTestUnitIDs = new HashSet<int>();
            for (TestUnit currentTestUnit = item; currentTestUnit != null; currentTestUnit = currentTestUnit.Parent)
            {
                if (!seenTestUnitIDs.Add(currentTestUnit.ID))
                {
                    throw new InvalidOperationException("Invalid test unit hierarchy.");
                }
            }
            return seenTestUnitIDs.Count;
        }

        /// <summary>
        /// Makes each direct child's stored data match its index i in ChildOrderPositionItems:
        /// position i, the parent's FullOwnHierarchyOrderPositions and heading parentHeading + "."
        /// + (i + 1). Children already correct are skipped. The method recurses only into children
        /// whose update is confirmed, so an unchanged child's subtree is not visited.
        /// </summary>
        private void NormalizeAddedItemSiblings(IOrderPositionExtended parent)
        {
            var children = parent.ChildOrderPositionItems;
            if (children.Length == 0)
            {
                return;
            }
            // A test unit can hold both child suites and child test cases, so both tables are read
            // with UNION ALL; any other parent is read as a test case with variants. Kind carries
            // a table-name literal that is matched against each child's table name.
            string sql = parent is TestUnit
                ? "SELECT 'TestSuits' AS [Kind],[ID],[OrderPosition],[ParentHierarchyOrderPositions],[HeadingNumbers] FROM [TestSuits] WHERE [ParentID]=@Parent UNION ALL SELECT 'TestCases' AS [Kind],[ID],[OrderPosition],[ParentHierarchyOrderPositions],[HeadingNumbers] FROM [TestCases] WHERE [TestSuitID]=@Parent"
                : "SELECT 'TestCaseVariants' AS [Kind],[ID],[OrderPosition],[ParentHierarchyOrderPositions],[HeadingNumbers] FROM [TestCaseVariants] WHERE [TestCaseID]=@Parent";
            // Keys look like "TestCases:42"; ToDictionary throws if a key appears twice.
            var rows = TestCaseVersionService.Rows(this.project, sql, ("@Parent", parent.OrderPositionExtendedItemID))
                .ToDictionary(row => Convert.ToString(row["Kind"]) + ":" + Convert.ToInt32(row["ID"]).ToString());
            string parents = parent.FullOwnHierarchyOrderPositions;
            string parentHeading = parent.HeadingNumber;
            for (int position = 0; position < children.Length; position++)
            {
                this.handleCancel();
                var child = children[position];
                // A child with no stored row under this parent is left untouched in memory and in
                // the database.
                if (!rows.TryGetValue(child.OrderPositionExtendedItemTableName + ":" + child.OrderPositionExtendedItemID.ToString(), out var row))
                {
                    continue;
                }
                // Invariant culture keeps digits unlocalized; for parent heading "2.1" the child
                // at index 0 gets "2.1.1".
                string heading = parentHeading + "." + (position + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
                // A NULL stored position counts as 0, so a child at index 0 with NULL position and
                // matching text columns is not written.
                if ((row["OrderPosition"] is DBNull ? 0 : Convert.ToInt32(row["OrderPosition"])) == position &&
                    Convert.ToString(row["ParentHierarchyOrderPositions"]) == parents &&
                    Convert.ToString(row["HeadingNumbers"]) == heading)
                {
                    continue;
                }
                child.OrderPosition = position;
                child.ParentHierarchyOrderPositions = parents;
                child.HeadingNumber = heading;
                // Foreign key tying the child to this parent: ParentID for suites, TestSuitID for
                // test cases, TestCaseID otherwise.
                string parentColumn = child is TestUnit ? "ParentID" : child is TestCase ? "TestSuitID" : "TestCaseID";
                // Matches only while the row still belongs to this parent and holds the old values
                // read above, compared NULL-aware. A row changed in between is therefore left
                // alone.
                this.project.DataQuerier.ExecuteNonQuery(
                    $"UPDATE [{child.OrderPositionExtendedItemTableName}] SET [OrderPosition]=@Position,[ParentHierarchyOrderPositions]=@Parents,[HeadingNumbers]=@Heading " +
                    $"WHERE [ID]=@ID AND [{parentColumn}]=@Parent " +
                    "AND ([OrderPosition]=@OldPosition OR ([OrderPosition] IS NULL AND @OldPosition IS NULL)) " +
                    "AND ([ParentHierarchyOrderPositions]=@OldParents OR ([ParentHierarchyOrderPositions] IS NULL AND @OldParents IS NULL)) " +
                    "AND ([HeadingNumbers]=@OldHeading OR ([HeadingNumbers] IS NULL AND @OldHeading IS NULL))",
                    this.project.DataQuerier.CreateParameterCollection(new DbParameter[]
                    {
                        this.project.DataQuerier.CreateParameter("@Position", position),
                        this.project.DataQuerier.CreateParameter("@Parents", parents),
                        this.project.DataQuerier.CreateParameter("@Heading", heading),
                        this.project.DataQuerier.CreateParameter("@ID", child.OrderPositionExtendedItemID),
                        this.project.DataQuerier.CreateParameter("@Parent", parent.OrderPositionExtendedItemID),
                        this.project.DataQuerier.CreateParameter("@OldPosition", row["OrderPosition"]),
                        this.project.DataQuerier.CreateParameter("@OldParents", row["ParentHierarchyOrderPositions"]),
                        this.project.DataQuerier.CreateParameter("@OldHeading", row["HeadingNumbers"])
                    }),
                    new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation(child.OrderPositionExtendedItemTableName));
                // Re-reads the row to confirm the new values. Only on exactly one match does it
                // recurse, renumbering the child's own children against its new position and
                // heading.
                if (TestCaseVersionService.Rows(this.project,
                    $"SELECT [ID] FROM [{child.OrderPositionExtendedItemTableName}] WHERE [ID]=@ID AND [{parentColumn}]=@Parent " +
                    "AND [OrderPosition]=@Position AND [ParentHierarchyOrderPositions]=@Parents AND [HeadingNumbers]=@Heading",
                    ("@ID", child.OrderPositionExtendedItemID),
                    ("@Parent", parent.OrderPositionExtendedItemID),
                    ("@Position", position),
                    ("@Parents", parents),
                    ("@Heading", heading)).Length == 1)
                {
                    NormalizeAddedItemSiblings(child);
                }
            }
        }

		/// <summary>
		/// Only project is required; the defaults leave cancellation off and use synchronous mode.
		/// </summary>
		public ProjectContextRecalculatorTestUnit(Project project, Cancelable cancelable = null, AsynchronousMode asynchronousMode = AsynchronousMode.Synchronous)
		{      
			this.project = project;
			this.cancelable = cancelable;
			this.asynchronousMode = asynchronousMode;
		}

        public void RecalculateCalculatedValues(TestCase item)
        {
            using (new InternalProjectRecalculationDisabler(this.project))
            {
                this.doRecalculate(item);
            }
        }

        /// <summary>
        /// Passing null recalculates every root test unit of the project.
        /// </summary>
        public void RecalculateCalculatedValues(TestUnit item)
        {
            using (new InternalProjectRecalculationDisabler(this.project))
            {
                this.doRecalculate(item);
            }
        }

        /// <summary>
        /// Per root, the passes run in fixed order: hierarchy IDs, then order positions, then
        /// headings. Each pass covers the whole subtree before the next begins.
        /// </summary>
        private void doRecalculate(TestUnit item)
        {
            TestUnitCollection rootTestUnitSuits;

            if (item == null)
            {
                rootTestUnitSuits = this.project.TestUnitManager.GetRootTestUnits();
            }
            else
            {
                rootTestUnitSuits = new TestUnitCollection();
                rootTestUnitSuits.Add(item);
            }

            foreach (TestUnit rootTestUnitSuit in rootTestUnitSuits)
            {
                this.doRecalculateHierachyIDs(rootTestUnitSuit);
                this.doRecalculateHierachyOrderPositions(rootTestUnitSuit);
                this.doRecalculateHeadingNumbers(rootTestUnitSuit);
            }

            this.project.PersistentCacheManager.ClearAll();
        }

        private void doRecalculate(TestCase item)
        {
            this.doRecalculateHierachyIDs(item);
            this.doRecalculateHierachyOrderPositions(item);
            this.doRecalculateHeadingNumbers(item);

            this.project.PersistentCacheManager.ClearAll();
        }

        /// <summary>
        /// Passes null to the callback; any result other than CancelMode.Cancel lets the work
        /// continue.
        /// </summary>
        private void handleCancel()
        {
            var cancelMethod = this.cancelable;
            if (cancelMethod?.Invoke(null) == CancelMode.Cancel)
            {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Depth-first: the unit's own headings, then child units recursively, then child cases and
        /// their variants. Cancel is checked per unit, not per case.
        /// </summary>
        private void doRecalculateHeadingNumbers(TestUnit item)
        {
            this.handleCancel();
            item.RecalculateHeadingNumbers(this.asynchronousMode);

            foreach (TestUnit childItem in item.ChildTestUnits)
            {
                this.doRecalculateHeadingNumbers(childItem);
            }

            foreach (TestCase testCase in item.ChildTestCases)
            {
                testCase.RecalculateHeadingNumbers(this.asynchronousMode);

                foreach (TestCaseVariant testCaseVariant in testCase.Variants)
                {
                    testCaseVariant.RecalculateHeadingNumbers(this.asynchronousMode);
                }
            }
        }

        /// <summary>
        /// This pass also recalculates child hierarchy order positions of every node it visits.
        /// </summary>
        private void doRecalculateHierachyIDs(TestUnit item)
        {
            this.handleCancel();
            item.RecalculateParentHierarchyIDs();
            item.RecalculateChildHierarchyOrderPositions(this.asynchronousMode);

            foreach (TestUnit childItem in item.ChildTestUnits)
            {
                this.doRecalculateHierachyIDs(childItem);
            }

            foreach (TestCase childItem in item.ChildTestCases)
            {
                childItem.RecalculateParentHierarchyIDs();
                childItem.RecalculateChildHierarchyOrderPositions(this.asynchronousMode);

                foreach (TestCaseVariant testCaseVariant in childItem.Variants)
                {
                    testCaseVariant.RecalculateParentHierarchyIDs();
                    testCaseVariant.RecalculateChildHierarchyOrderPositions(this.asynchronousMode);
                }
            }
        }

        /// <summary>
        /// Each node first has its children's order positions normalized, then its parent and child
        /// hierarchy order positions recalculated, before the walk descends.
        /// </summary>
        private void doRecalculateHierachyOrderPositions(TestUnit item)
        {
            this.handleCancel();

            OrderPositionHelper.NormalizeChildHierarchyOrderPositions(item, this.asynchronousMode);
            item.RecalculateParentHierarchyOrderPositions(this.asynchronousMode);
            item.RecalculateChildHierarchyOrderPositions(this.asynchronousMode);

            foreach (TestUnit childItem in item.ChildTestUnits)
            {
                this.doRecalculateHierachyOrderPositions(childItem);
            }

            foreach (TestCase childItem in item.ChildTestCases)
            {
                OrderPositionHelper.NormalizeChildHierarchyOrderPositions(childItem, this.asynchronousMode);
                childItem.RecalculateParentHierarchyOrderPositions(this.asynchronousMode);
                childItem.RecalculateChildHierarchyOrderPositions(this.asynchronousMode);

                foreach (TestCaseVariant testCaseVariant in childItem.Variants)
                {
                    OrderPositionHelper.NormalizeChildHierarchyOrderPositions(testCaseVariant, this.asynchronousMode);
                    testCaseVariant.RecalculateParentHierarchyOrderPositions(this.asynchronousMode);
                    testCaseVariant.RecalculateChildHierarchyOrderPositions(this.asynchronousMode);
                }
            }
        }

        private void doRecalculateHeadingNumbers(TestCase item)
        {
            this.handleCancel();

            item.RecalculateHeadingNumbers(this.asynchronousMode);
            foreach (TestCaseVariant testCaseVariant in item.Variants)
            {
                testCaseVariant.RecalculateHeadingNumbers(this.asynchronousMode);
            }
        }

        /// <summary>
        /// Same steps as the unit version, limited to the case and its variants.
        /// </summary>
        private void doRecalculateHierachyIDs(TestCase item)
        {
            this.handleCancel();
            item.RecalculateParentHierarchyIDs();
            item.RecalculateChildHierarchyOrderPositions(this.asynchronousMode);

            foreach (TestCaseVariant childItem in item.Variants)
            {
                childItem.RecalculateParentHierarchyIDs();
                childItem.RecalculateChildHierarchyOrderPositions(this.asynchronousMode);
            }
        }

        private void doRecalculateHierachyOrderPositions(TestCase item)
        {
            this.handleCancel();

            OrderPositionHelper.NormalizeChildHierarchyOrderPositions(item, this.asynchronousMode);
            item.RecalculateParentHierarchyOrderPositions(this.asynchronousMode);
            item.RecalculateChildHierarchyOrderPositions(this.asynchronousMode);

            foreach (TestCaseVariant testCaseVariant in item.Variants)
            {
                OrderPositionHelper.NormalizeChildHierarchyOrderPositions(testCaseVariant, this.asynchronousMode);
                testCaseVariant.RecalculateParentHierarchyOrderPositions(this.asynchronousMode);
                testCaseVariant.RecalculateChildHierarchyOrderPositions(this.asynchronousMode);
            }
        }
    }
}
