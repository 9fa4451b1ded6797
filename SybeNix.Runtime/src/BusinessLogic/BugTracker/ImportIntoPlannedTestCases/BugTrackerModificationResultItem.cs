/*
 * Holds one imported bug tracker entry: the target object, the bug identifiers, and the tracker
 * date, text and reporter. The internal setters let only this assembly fill it.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.ImportIntoPlannedTestCases
{
    public class BugTrackerModificationResultItem
    {
        public int ObjectID { get; internal set; }
        public string ObjectType { get; internal set; }
        public DateTime BugTrackerDate { get; internal set; }
        public string BugTrackerReporter { get; internal set; }
        public string BugTrackerText { get; internal set; }
        public int BugID { get; internal set; }
        public string AlternativeBugID { get; internal set; }
    }
}
