/*
 * Builds in-memory trees of test units and test cases, and finds or creates test unit hierarchies
 * by title. One path walks the stored hierarchy recursively, starting from a unit or from the
 * project's root units. Another starts from a flat list of test cases. It rebuilds only the unit
 * chains leading to those cases, merges shared ancestors by ID, and sorts every level. The
 * instance methods take a path of names, drop blank entries, and descend from a parent unit. At
 * each level they reuse a child whose trimmed title matches case-insensitively, or else create and
 * store a new one.
 */
using System;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits
{
    public class TestUnitController : BusinessLogicControllerBase
    {
        #region c'tor

        public TestUnitController(Project project) : base(project)
        {
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Appends the children of parentItem recursively. Child units come first, each followed at
        /// once by its own subtree, and then the unit's test cases are added as leaves. When
        /// DBObjectBase.IsNullOrEmpty treats parentItem as null or empty, the project's root units
        /// are used instead, and no test cases are added at that level. A null
        /// parentDestinationNode puts new nodes directly under the tree root.
        /// </summary>
        internal static void DoGetTestUnitChildItems(Project project, ITree<TestUnitOrCaseOrVariantHolder> destination, INode<TestUnitOrCaseOrVariantHolder> parentDestinationNode, TestUnit parentItem)
        {
            var childs = DBObjectBase.IsNullOrEmpty(parentItem) ? project.TestUnitManager.GetRootTestUnits() : parentItem.ChildTestUnits;
            foreach (TestUnit child in childs)
            {
                if (DBObjectBase.IsNullOrEmpty(child))
                {
                    continue;
                }
                INode<TestUnitOrCaseOrVariantHolder> newNode;
                if (parentDestinationNode == null)
                {
                    newNode = destination.AddChild(new TestUnitOrCaseOrVariantHolder(child));
                }
                else
                {
                    newNode = parentDestinationNode.AddChild(new TestUnitOrCaseOrVariantHolder(child));
                }
                DoGetTestUnitChildItems(project, destination, newNode, child);
            }

            if (!DBObjectBase.IsNullOrEmpty(parentItem))
            {
                foreach (TestCase testCase in parentItem.ChildTestCases)
                {
                    if (DBObjectBase.IsNullOrEmpty(testCase))
                    {
                        continue;
                    }
                    if (parentDestinationNode == null)
                    {
                        destination.AddChild(new TestUnitOrCaseOrVariantHolder(testCase));
                    }
                    else
                    {
                        parentDestinationNode.AddChild(new TestUnitOrCaseOrVariantHolder(testCase));
                    }
                }
            }
        }

        /// <summary>
        /// Each test case is attached under the node returned by checkAddPath, so cases with a
        /// common ancestor chain share those nodes. Example: case A in unit X/Y and case B in unit
        /// X/Z produce one root X with children Y and Z, holding A and B respectively.
        /// </summary>
        public static ITree<TestUnitOrCaseOrVariantHolder> BuildTreeFromFlatTestCases(TestCase[] testCases)
        {
            ITree<TestUnitOrCaseOrVariantHolder> result = NodeTree<TestUnitOrCaseOrVariantHolder>.NewTree();
            foreach (TestCase testCase in testCases)
            {
                INode<TestUnitOrCaseOrVariantHolder> parent = checkAddPath(result, testCase);
                TestUnitOrCaseOrVariantHolder holder = new TestUnitOrCaseOrVariantHolder(testCase);
                parent.AddChild(holder);
            }
            // The tree is dumped to the Trace listeners before and after sorting.
            Trace.WriteLine("[-------------");
            Trace.WriteLine("Dumping tree (before sort):");
            Trace.WriteLine(result.ToStringRecursive());
            Trace.WriteLine("-------------]");
            // The comparer switches on both holders' modes and calls the CompareTo overload of the
            // left item that matches the right item's type. Any mode outside the three listed
            // throws ArgumentOutOfRangeException.
            result.SortAllChildren((x, y) =>
            {
                switch (x.Mode)
                {
                    case TestUnitOrCaseOrVariantHolder.HolderMode.TestSuitHolder:
                        switch (y.Mode)
                        {
                            case TestUnitOrCaseOrVariantHolder.HolderMode.TestSuitHolder:
                                return x.TestUnit.CompareTo(y.TestUnit);
                            case TestUnitOrCaseOrVariantHolder.HolderMode.TestCaseHolder:
                                return x.TestUnit.CompareTo(y.TestCase);
                            case TestUnitOrCaseOrVariantHolder.HolderMode.TestCaseVariantHolder:
                                return x.TestUnit.CompareTo(y.TestCaseVariant);
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    case TestUnitOrCaseOrVariantHolder.HolderMode.TestCaseHolder:
                        switch (y.Mode)
                        {
                            case TestUnitOrCaseOrVariantHolder.HolderMode.TestSuitHolder:
                                return x.TestCase.CompareTo(y.TestUnit);
                            case TestUnitOrCaseOrVariantHolder.HolderMode.TestCaseHolder:
                                return x.TestCase.CompareTo(y.TestCase);
                            case TestUnitOrCaseOrVariantHolder.HolderMode.TestCaseVariantHolder:
                                return x.TestCase.CompareTo(y.TestCaseVariant);
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    case TestUnitOrCaseOrVariantHolder.HolderMode.TestCaseVariantHolder:
                        switch (y.Mode)
                        {
                            case TestUnitOrCaseOrVariantHolder.HolderMode.TestSuitHolder:
                                return x.TestCaseVariant.CompareTo(y.TestUnit);
                            case TestUnitOrCaseOrVariantHolder.HolderMode.TestCaseHolder:
                                return x.TestCaseVariant.CompareTo(y.TestCase);
                            case TestUnitOrCaseOrVariantHolder.HolderMode.TestCaseVariantHolder:
                                return x.TestCaseVariant.CompareTo(y.TestCaseVariant);
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });
            Trace.WriteLine("[-------------");
            Trace.WriteLine("Dumping tree (after sort):");
            Trace.WriteLine(result.ToStringRecursive());
            Trace.WriteLine("-------------]");
            return result;
        }

        /// <summary>
        /// Walks the case's unit path from the root unit down to the case's own unit. The first
        /// unit is matched against the tree root's direct children, and each later unit against the
        /// current node's children. Where no node matches by ID, a new one is created. Returns the
        /// deepest node, or null when the case has no unit and the path is empty.
        /// </summary>
        private static INode<TestUnitOrCaseOrVariantHolder> checkAddPath(ITree<TestUnitOrCaseOrVariantHolder> destination, TestCase testCase)
        {
            TestUnit[] tus = getTestUnitsPath(testCase);
            INode<TestUnitOrCaseOrVariantHolder> currParent = null;
            for (int i = 0; i < tus.Length; i++)
            {
                TestUnit tu = tus[i];
                if (i == 0)
                {
                    // root
                    foreach (INode<TestUnitOrCaseOrVariantHolder> node in destination.DirectChildren.Nodes)
                    {
                        if (equalsData(node.Data, tu))
                        {
                            currParent = node;
                            break;
                        }
                    }
                    if (currParent == null)
                    {
                        TestUnitOrCaseOrVariantHolder holder = new TestUnitOrCaseOrVariantHolder(tu);
                        currParent = destination.AddChild(holder);
                    }
                }
                else
                {
                    // child
                    if (currParent == null)
                    {
                        throw new NullReferenceException(Resources.TestUnitController_checkAddPath_Expected_parent_node_to_be_non_NULL_during_hierarchy_building_);
                    }
                    INode<TestUnitOrCaseOrVariantHolder> existing = null;
                    foreach (INode<TestUnitOrCaseOrVariantHolder> node in currParent.DirectChildren.Nodes)
                    {
                        if (equalsData(node.Data, tu))
                        {
                            existing = node;
                            break;
                        }
                    }
                    if (existing == null)
                    {
                        TestUnitOrCaseOrVariantHolder holder = new TestUnitOrCaseOrVariantHolder(tu);
                        existing = currParent.AddChild(holder);
                    }
                    currParent = existing;
                }
            }
            return currParent;
        }

        /// <summary>
        /// Only holders that carry a test unit can match, and they are compared by ID rather than
        /// by reference. Separately loaded objects for the same unit therefore merge into one node.
        /// </summary>
        private static bool equalsData(TestUnitOrCaseOrVariantHolder data, DBObjectBase testUnit)
        {
            return data != null && testUnit != null && data.TestUnit != null && data.TestUnit.ID == testUnit.ID;
        }

        /// <summary>
        /// Follows Parent from the case's unit up to null, then reverses the list so that index 0
        /// is the root. Example: a case in Y whose parent is X gives [X, Y]. The parameterless
        /// collection constructor does not sort, so this order is kept.
        /// </summary>
        private static TestUnit[] getTestUnitsPath(TestCase testCase)
        {
            TestUnitCollection coll = new TestUnitCollection();
            for (TestUnit tu = testCase.TestUnit; tu != null; tu = tu.Parent)
            {
                coll.Add(tu);
            }
            coll.Reverse();
            return coll.ToArray();
        }

        #endregion

        /// <summary>
        /// Uses no creation callback and the default store options.
        /// </summary>
        public TestUnit CheckCreateTestUnitsByName(TestUnit parentTestUnit, string[] path)
        {
            return CheckCreateTestUnitsByName(parentTestUnit, path, null);
        }

        /// <summary>
        /// Returns parentTestUnit unchanged when the cleaned path is null or empty. Each remaining
        /// segment goes one level deeper. Example: [" Suite ", "", "Login"] becomes ["Suite",
        /// "Login"]. Under parent P, the child "Suite" is found or created, then its child "Login",
        /// and Login is returned. onCreated runs only for newly created units, after they are
        /// stored.
        /// </summary>
        public TestUnit CheckCreateTestUnitsByName(TestUnit parentTestUnit, string[] path, Action<TestUnit> onCreated, DBObjectStoreOptions storeOptions = null)
        {
            path = optimizePath(path);
            if (path is not { Length: > 0 })
            {
                return parentTestUnit;
            }

            TestUnit tu = parentTestUnit;
            foreach (string item in path)
            {
                tu = checkCreateChildTestUnitWithName(tu, item, onCreated, storeOptions);
            }
            return tu;
        }

        /// <summary>
        /// Trims each entry and drops null, empty and whitespace-only entries. A null or empty
        /// input is returned as is.
        /// </summary>
        private static string[] optimizePath(string[] path)
        {
            if (path is not { Length: > 0 })
            {
                return path;
            }
            System.Collections.Generic.List<string> l = new System.Collections.Generic.List<string>();
            foreach (string item in path)
            {
                if (!string.IsNullOrEmpty(item) && item.Trim().Length > 0)
                {
                    l.Add(item.Trim());
                }
            }
            return l.ToArray();
        }

        /// <summary>
        /// The child title is trimmed before comparing. The name is not trimmed here, because
        /// optimizePath has already trimmed it. The first match in ChildTestUnits order wins. A new
        /// unit takes the order position for a new item and is stored with the given options before
        /// the callback runs.
        /// </summary>
        private static TestUnit checkCreateChildTestUnitWithName(TestUnit tu, string name, Action<TestUnit> onCreated, DBObjectStoreOptions storeOptions)
        {
            foreach (TestUnit child in tu.ChildTestUnits)
            {
                if (string.Compare(child.Title.Trim(), name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return child;
                }
            }
            TestUnit result = tu.Project.TestUnitManager.CreateNewTestUnit();
            result.Title = name;
            result.Parent = tu;
            result.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(typeof(TestUnit));
            result.Store(storeOptions);
            onCreated?.Invoke(result);
            return result;
        }
    }
}
