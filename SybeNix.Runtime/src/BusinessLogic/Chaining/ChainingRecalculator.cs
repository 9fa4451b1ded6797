/*
 * Re-links a test case with the bug-tracker items its module reports for it. Each item's chain IDs
 * are handed to the item's RemoveChainUniqueID, and then ChainingManager links the test case into
 * that item's chains.
 */
using MoreLinq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;

namespace SybeNix.Runtime.Code.BusinessLogic.Chaining;

public sealed class ChainingRecalculator
{
	private Project dzr;

	private BugTrackerModuleBase dzs;

	public ChainingRecalculator(Project project, BugTrackerModuleBase bugTrackerModule)
	{
		dzr = project;
		dzs = bugTrackerModule;
	}

	internal void RecalculateChainItems(TestCase item)
	{
		ChainingManager chainingManager = new ChainingManager(dzr);
		// With no module, or no items reported, nothing changes.
		BugTrackerItemCollection bugTrackerItemCollection = (BugTrackerItemCollection)dzs?.GetDiscreteValue(DiscreteBugTrackerItem.BugTrackerItems, item);
		List<string> list = new List<string>();
		if (bugTrackerItemCollection != null)
		{
			foreach (BugTrackerItem item2 in bugTrackerItemCollection)
			{
				IChainElement ci = item2;
				list.AddRange(ci.ChainUniqueIDs);
				ci.ChainUniqueIDs!.ForEach(delegate(string u)
				{
					ci.RemoveChainUniqueID(u);
				});
				// The test case is the element linked from and the item is the target, so the test
				// case joins the item's chains.
				chainingManager.LinkChainElementToOtherChainElement(item, ci);
			}
		}
	}
}
