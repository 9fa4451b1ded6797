/*
 * Deletes dangling test containers, meaning those whose ParentID is set but whose Parent is not
 * resolved, together with every container below them. Delete walks a flat list of all containers.
 * For each orphan it gathers the descendants level by level, removes them with CoreDelete(false),
 * then calls Delete on the orphan itself, logging before and after.
 */
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    public sealed class DangelingTestContainersDeleter
    {
        private Project mProject;

        public DangelingTestContainersDeleter(Project project)
        {
            mProject = project;
        }
        public void Delete()
        {
            TestContainerCollection all = mProject.TestContainerManager.GetAllTestContainersDeepFlat();
            for (int i = 0; i < all.Count; i++)
            {
                // Each entry is looked up again by ID, and entries for which that lookup returns
                // null are skipped.
                TestContainer tc = mProject.TestContainerManager.GetTestContainerByID(all[i].ID);
                if (tc != null && tc.Parent == null && tc.ParentID != 0)
                {
                    LogCentral.Current.LogInfo($"About to delete dangeling test container '{tc.Name}' (ID {tc.ID}, parent ID {tc.ParentID}).");

                    // getDirectOrIndirectChildren removes entries from the list it receives, so it
                    // is handed a new collection built from all instead of all itself, which the
                    // outer loop still indexes.
                    TestContainerCollection children = getDirectOrIndirectChildren(tc, new TestContainerCollection(all));
                    children.Sort((x, y) => -x.ID.CompareTo(y.ID)); // descending, to make it easier to delete children first.
                    foreach (TestContainer child in children)
                    {
                        child.CoreDelete(false);
                    }
                    tc.Delete();

                    LogCentral.Current.LogInfo($"Finished deleting dangeling test container '{tc.Name}' (ID {tc.ID}, parent ID {tc.ParentID}).");
                }
            }
        }

        private static TestContainerCollection getDirectOrIndirectChildren(TestContainer tc, System.Collections.Generic.List<TestContainer> tcs)
        {
            // Dropping tc stops it being returned as its own descendant. Found containers are
            // dropped the same way each round, so remainingTc shrinks and the loop ends once a
            // round finds nothing. Example: with 7 under 5 and 9 under 7, tc 5 yields {7}, then
            // {9}, then nothing, returning 7 and 9.
            tcs.RemoveAll(x => x.ID == tc.ID);
            TestContainerCollection ret = new TestContainerCollection();
            TestContainerCollection possibleParents = new TestContainerCollection() { tc };
            TestContainerCollection remainingTc = new TestContainerCollection(tcs);

            while (possibleParents.Count > 0)
            {
                possibleParents = doGetDirectChildrenOf(possibleParents, remainingTc);
                ret.AddRange(possibleParents);

                foreach (TestContainer p in possibleParents)
                {
                    remainingTc.RemoveAll(x => x.ID == p.ID);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns every possible child whose ParentID matches the ID of any given parent, or an
        /// empty collection, which stops the caller's loop.
        /// </summary>
        private static TestContainerCollection doGetDirectChildrenOf(System.Collections.Generic.IEnumerable<TestContainer> parents, TestContainerCollection possibleChildren)
        {
            TestContainerCollection ret = new TestContainerCollection();
            foreach (TestContainer parent in parents)
            {
                foreach (TestContainer child in possibleChildren)
                {
                    if (child.ParentID == parent.ID)
                    {
                        ret.Add(child);
                    }
                }
            }
            return ret;
        }
    }
}
