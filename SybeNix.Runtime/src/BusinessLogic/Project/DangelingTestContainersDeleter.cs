/*
 * Finds test containers whose ParentID is non-zero while their Parent is null, and deletes each
 * one together with all of its descendants. Delete walks the flat list of every container. For
 * each dangling one, getDirectOrIndirectChildren collects its descendants breadth-first, using
 * doGetDirectChildrenOf to match ParentID against the IDs of the previous level. Descendants are
 * deleted highest ID first, then the dangling container itself. The flat list is shared and
 * shrinks while Delete iterates it, so the index is stepped back after each removal.
 */
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Logging;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestContainers;

namespace SybeNix.Runtime.Code.BusinessLogic.Project
{
    public sealed class DangelingTestContainersDeleter
    {
        private readonly SybeNix.Runtime.Code.BusinessObjects.Projects.Project _project;

        public DangelingTestContainersDeleter(SybeNix.Runtime.Code.BusinessObjects.Projects.Project project)
        {
            _project = project;
        }

        /// <summary>
        /// Runs a single pass over the flat list. A container with ParentID 0 is never treated as
        /// dangling, even though its Parent is null.
        /// </summary>
        public void Delete()
        {
            TestContainerCollection testContainers = _project.TestContainerManager.GetAllTestContainersDeepFlat();
            for (int i = 0; i < testContainers.Count; i++)
            {
                // Each container is looked up again by ID rather than used straight from the flat
                // list, so the null check skips any ID the manager no longer resolves, such as a
                // descendant removed by an earlier cascade.
                TestContainer testContainer = _project.TestContainerManager.GetTestContainerByID(testContainers[i].ID);
                if (testContainer != null)
                {
                    if ((testContainer.Parent == null) && (testContainer.ParentID != 0))
                    {
                        LogCentral.Current.LogInfo(string.Format("About to delete dangeling test container '{0}' (ID {1}, parent ID {2}).", testContainer.Name, testContainer.ID, testContainer.ParentID));
                        // Collects every descendant, not just the direct children; as a side
                        // effect the call removes this container from testContainers, the list
                        // being iterated.
                        TestContainerCollection directOrIndirectChildren = getDirectOrIndirectChildren(testContainer, testContainers);
                        // That removal shifts the next element into index i; stepping back makes
                        // the loop's i++ revisit index i instead of skipping that element.
                        i--;

                        // Orders descendants by descending ID by negating the ascending
                        // comparison: IDs 5, 9, 7 become 9, 7, 5, so the highest-numbered
                        // descendant is deleted first.
                        directOrIndirectChildren.Sort(delegate (TestContainer x, TestContainer y)
                        {
                            return -x.ID.CompareTo(y.ID);
                        });
                        foreach (TestContainer child in directOrIndirectChildren)
                        {
                            // Descendants go through CoreDelete(false); only the dangling
                            // container itself goes through Delete, and only after all its
                            // descendants are gone.
                            child.CoreDelete(false);
                        }
                        testContainer.Delete();
                        LogCentral.Current.LogInfo(string.Format("Finished deleting dangeling test container '{0}' (ID {1}, parent ID {2}).", testContainer.Name, testContainer.ID, testContainer.ParentID));
                    }
                }
            }
        }
        /// <summary>
        /// Breadth-first collection. Each pass finds the direct children of the previous level
        /// among the remaining candidates, appends them to the result and drops them from the
        /// candidates; the loop ends when a level yields none. Example: for tc ID 10 with
        /// candidates 11 (parent 10), 12 (parent 11) and 13 (parent 99), the passes yield [11],
        /// then [12], then nothing. The result is [11, 12], and 13 is left out.
        /// </summary>
        private static TestContainerCollection getDirectOrIndirectChildren(TestContainer tc, List<TestContainer> tcs)
        {
            // Removes tc from the caller's list; Delete relies on this when it steps its index
            // back.
            tcs.RemoveAll(x => x.ID == tc.ID);
            TestContainerCollection result = new TestContainerCollection();
            TestContainerCollection currentParents = new TestContainerCollection() { tc };
            TestContainerCollection currentPossibleChildren = new TestContainerCollection(tcs);
            while (currentParents.Count > 0)
            {
                currentParents = doGetDirectChildrenOf(currentParents, currentPossibleChildren);
                result.AddRange(currentParents);

                foreach (TestContainer currentParent in currentParents)
                {
                    TestContainer parent = currentParent;
                    // Found containers are dropped from the candidate collection so a later pass
                    // cannot match them again.
                    currentPossibleChildren.RemoveAll(x => x.ID == parent.ID);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns every candidate whose ParentID equals the ID of one of the given parents, in
        /// parent order and then candidate order. An empty parent or candidate set yields an empty
        /// result, which ends the loop in getDirectOrIndirectChildren.
        /// </summary>
        private static TestContainerCollection doGetDirectChildrenOf(IEnumerable<TestContainer> parents, TestContainerCollection possibleChildren)
        {
            TestContainerCollection result = new TestContainerCollection();
            foreach (TestContainer parent in parents)
            {
                foreach (TestContainer possibleChild in possibleChildren)
                {
                    if (possibleChild.ParentID == parent.ID)
                    {
                        result.Add(possibleChild);
                    }
                }
            }
            return result;
        }

    }
}
