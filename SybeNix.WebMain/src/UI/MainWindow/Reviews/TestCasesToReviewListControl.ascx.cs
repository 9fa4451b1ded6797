/*
 * Code-behind for a user control that holds a grid and an object data source. Its load handler
 * does nothing.
 */
using System;

using JetBrains.Annotations;

using SybeNix.WebMain.Code.Base;

namespace SybeNix.WebMain.UI.MainWindow.Reviews
{
    public partial class TestCasesToReviewListControl : SybeNixUserControlBase
    {
        protected void Page_Load([UsedImplicitly] object sender, [UsedImplicitly] [NotNull] EventArgs e)
        {
            // Nix.
        }
    }
}
