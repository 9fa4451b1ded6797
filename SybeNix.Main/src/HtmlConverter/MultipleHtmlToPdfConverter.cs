/*
 * Declares a sealed class with no members and no behavior.
 */
using System.Windows.Forms;
using SybeNix.RuntimeBase.Code.HtmlToPdf;
using DevExpress.XtraReports.UI;
using ZetaShortPaths;

namespace SybeNix.Main.HtmlConverter
{
    public sealed class MultipleHtmlToPdfConverter
    {
        
 
    }
}
