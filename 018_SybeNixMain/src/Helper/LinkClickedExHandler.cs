using System.Windows.Forms;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Files;

namespace SybeNix.Main.Helper
{
    /// <summary>
    /// Handler for link clicks that carry the extended event data.
    /// </summary>
    public delegate void LinkClickedExHandler(object sender, LinkClickedExEventArgs args);
}
