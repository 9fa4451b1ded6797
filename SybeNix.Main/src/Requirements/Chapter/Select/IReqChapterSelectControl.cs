using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;

namespace SybeNix.Main.Requirements.Chapter.Select
{
    /// <summary>
    /// A control for picking a requirement chapter.
    /// </summary>
    public interface IReqChapterSelectControl
    {
        /// <summary>
        /// Selected item(s), either one or null
        /// </summary>
        ReqChapterHolder SelectedItem { get; set; }

        /// <summary>
        /// Auto initialize upon focus?
        /// </summary>
        bool AutoInitialize { get; set; }

        /// <summary>
        /// Count of all checks (not visible nodes but all nodes), not implemented so far, but necessary for change detection
        /// </summary>
        int CheckCount { get; }
    }
}
