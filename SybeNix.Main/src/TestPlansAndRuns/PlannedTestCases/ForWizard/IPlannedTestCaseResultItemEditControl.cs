/*
 * An edit control hosted by a PlannedTestCaseResultItemEditControl that exposes itself as a
 * Control, reports quick mode, result selection and result change, and receives Notify calls for
 * creation, loading, clearing, filling, storing, read-only changes and removal.
 */
using System.Windows.Forms;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestCases.ForWizard
{
    public interface IPlannedTestCaseResultItemEditControl
    {
        Control Self { get; }

        /// <summary>
        /// Is this a quick (result) edit control?
        /// </summary>
        bool IsQuick { get; }

        bool HasTestResultSelected { get; }

        void NotifyCreated(PlannedTestCaseResultItemEditControl owner);

        void NotifyCoreLoad();

        void NotifyBeforeRemove();

        void NotifyReadOnlyChanged();

        void NotifyClear();

        void NotifyFillControlsToItem();

        void NotifyInitiallyFillLists();

        void NotifyFillItemToControls();

        void NotifyStore();

        bool TestResultChanged { get; }
    }
}
