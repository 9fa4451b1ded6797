using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Ralvenor.VoyagerLibrary.Common.Collections;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;

namespace SybeNix.WebMvcApplication.Code.Helper
{
    /// <summary> Some helper functions to make loading the test results page feasible.
    /// </summary>
    public static class TestRunHelper
    {
        #region CreateTreeFromTestCaseList

        /// <summary> Create a tree from a list of test cases. </summary>
        /// <param name="testCases"> List of test cases, with their parents already loaded. </param>
        /// <returns> Tree with all the test cases. </returns>
        public static ITree<PlannedTestUnitOrCaseOrVariantHolder> CreateTreeFromTestCaseList(PlannedTestCaseCollection testCases)
        {
            // Starts from an empty tree; an empty test case list returns a tree with no nodes.
            ITree<PlannedTestUnitOrCaseOrVariantHolder> ret = NodeTree<PlannedTestUnitOrCaseOrVariantHolder>.NewTree();
            // Each test case is placed under its own unit path, so cases sharing a parent unit
            // share one branch instead of duplicating it.
            foreach (PlannedTestCase ptc in testCases)
                addTestCaseAndParentHierarchie(ptc, ret);
            return ret;
        }

        /// <summary> Add one test case and its hierarchy to a destination tree </summary>
        /// <param name="ptc"> The test case to add. </param>
        /// <param name="destinationTree"> Destination. </param>
        private static void addTestCaseAndParentHierarchie(PlannedTestCase ptc, ITree<PlannedTestUnitOrCaseOrVariantHolder> destinationTree)
        {
            // The parent chain comes back ordered root first, which checkAddToTree relies on when
            // walking down from the top level.
            PlannedTestUnitCollection ptucParents = getParents(ptc);

            // Throws when the test case has no parent unit, because the chain is then empty.
            INode<PlannedTestUnitOrCaseOrVariantHolder> nodeOfParent = checkAddToTree(ptucParents, destinationTree);

            PlannedTestUnitOrCaseOrVariantHolder newChild = new PlannedTestUnitOrCaseOrVariantHolder(ptc);
            // Test cases are always added as new leaves with no duplicate check, so a case listed
            // twice appears twice under its unit.
            nodeOfParent.AddChild(newChild);
        }

        /// <summary> Check if tree contains the requested path; if not, add the needed nodes. </summary>
        /// <param name="testUnitHierarchy"> Node to lookup or create. </param>
        /// <param name="destinationTree"> The destination tree holding the nodes. </param>
        /// <returns> Node that belongs to the given path. </returns>
        private static INode<PlannedTestUnitOrCaseOrVariantHolder> checkAddToTree(PlannedTestUnitCollection testUnitHierarchy, ITree<PlannedTestUnitOrCaseOrVariantHolder> destinationTree)
        {
            // An empty chain would leave no node to attach the test case to, so it is rejected
            // rather than placing the case at the top level.
            if ((testUnitHierarchy == null) || (testUnitHierarchy.Count <= 0))
                throw new ArgumentOutOfRangeException("testUnitHierarchy");
            INode<PlannedTestUnitOrCaseOrVariantHolder> retNode;

            // First, handle the root element.
            retNode = destinationTree.Nodes.FirstOrDefault(delegate(INode<PlannedTestUnitOrCaseOrVariantHolder> node) { return (node.Data.Mode == PlannedTestUnitOrCaseOrVariantHolder.HolderMode.HoldsTestUnitOrCase) && (node.Data.ID == testUnitHierarchy[0].ID); }) ??
               destinationTree.AddChild(new PlannedTestUnitOrCaseOrVariantHolder(testUnitHierarchy[0]));

            // Now handle all child elements.
            foreach (PlannedTestUnit ptu in testUnitHierarchy.Skip(1))
            {
                // Only direct children of the current node are searched, so a unit with the same
                // ID on another branch never matches; nodes are also matched on mode so a variant
                // with an equal ID is not reused as a unit.
                INode<PlannedTestUnitOrCaseOrVariantHolder> tmp = retNode.Nodes.FirstOrDefault(delegate(INode<PlannedTestUnitOrCaseOrVariantHolder> node) { return (node.Data.Mode == PlannedTestUnitOrCaseOrVariantHolder.HolderMode.HoldsTestUnitOrCase) && (node.Data.ID == ptu.ID); }) ??
                    retNode.AddChild(new PlannedTestUnitOrCaseOrVariantHolder(ptu));
                // Descends one level per unit; after the loop retNode is the deepest unit, the
                // direct parent of the test case.
                retNode = tmp;
            }
            return retNode;
        }

        /// <summary> Iterate over the parents of a test case. </summary>
        /// <param name="ptc"> Test case to get parents from. </param>
        /// <returns> List of test unit parents. </returns>
        private static PlannedTestUnitCollection getParents(PlannedTestCase ptc)
        {
            PlannedTestUnitCollection ret = new PlannedTestUnitCollection();
            // Walks upward through Parent until null; inserting at index 0 reverses the order, so
            // for a case in unit C under B under A the result is A, B, C.
            for (PlannedTestUnit ptu = ptc.PlannedTestUnit; ptu != null; ptu = ptu.Parent)
            {
                ret.Insert(0, ptu);
            }
            return ret;
        }

        /// <summary> Very recursive method to check the parents. </summary>
        /// <param name="permObj"> Parent object. </param>
        /// <param name="destinationTree"> Tree to search. </param>
        /// <returns> Node. </returns>
        private static INode<PlannedTestUnitOrCaseOrVariantHolder> checkParent(IPermittableObject permObj, ITree<PlannedTestUnitOrCaseOrVariantHolder> destinationTree)
        {
            PlannedTestUnitOrCaseOrVariantHolder newChild;

            // Unit, case and variant parents are placed recursively under their own parent's node;
            // a TestPlan parent marks a top-level object.
            if (permObj.ParentPermittableObject is PlannedTestUnit ||
                permObj.ParentPermittableObject is PlannedTestCase ||
                permObj.ParentPermittableObject is PlannedTestCaseVariant)
            {
                newChild = new PlannedTestUnitOrCaseOrVariantHolder(permObj);

                // The search covers every node in the tree, not only one level, so an object
                // already placed anywhere is reused.
                INode<PlannedTestUnitOrCaseOrVariantHolder> foundNode = destinationTree.AllChildren.Nodes.FirstOrDefault(delegate(INode<PlannedTestUnitOrCaseOrVariantHolder> x) { return (x.Data.ID == newChild.ID) && (x.Data.Mode == newChild.Mode); });
                if (foundNode == null)
                {
                    // The parent is placed first so the new child can be attached beneath it; a
                    // null result puts the child at the top level.
                    INode<PlannedTestUnitOrCaseOrVariantHolder> node = (permObj.ParentPermittableObject == null) ? null : checkParent(permObj.ParentPermittableObject, destinationTree);
                    if (node == null)
                        destinationTree.AddChild(newChild);
                    else
                        node.AddChild(newChild);
                    // The node is looked up again after adding because AddChild on the tree and on
                    // a node are used here only for their side effect.
                    return destinationTree.AllChildren.Nodes.FirstOrDefault(delegate(INode<PlannedTestUnitOrCaseOrVariantHolder> x) { return (x.Data.ID == newChild.ID) && (x.Data.Mode == newChild.Mode); });
                }
                return foundNode;
            }

            if (permObj.ParentPermittableObject is TestPlan)
            {
                PlannedTestUnitOrCaseOrVariantHolder rootNode = new PlannedTestUnitOrCaseOrVariantHolder(permObj);

                INode<PlannedTestUnitOrCaseOrVariantHolder> foundNode = destinationTree.AllChildren.Nodes.FirstOrDefault(x => (x.Data.ID == rootNode.ID) && (x.Data.Mode == rootNode.Mode));
                if (foundNode == null)
                    return destinationTree.AllChildren.Nodes.FirstOrDefault(x => (x.Data.ID == rootNode.ID) && (x.Data.Mode == rootNode.Mode));
                return foundNode;
            }
            // Any other parent type, such as a project root, is not part of the planned test
            // hierarchy.
            throw new Exception(string.Format("Wrong parent type '{0}'.", permObj.ParentPermittableObject.GetType()));
        }
        #endregion
    }
}
