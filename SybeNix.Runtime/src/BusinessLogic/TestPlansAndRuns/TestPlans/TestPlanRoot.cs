using System.Diagnostics;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans
{
    /// <summary>
    /// Represents the virtual root of the test plan tree.
    /// </summary>
    [DebuggerDisplay("ID = {ID}")]
    public class TestPlanRoot : DBObjectBase
    {
        /// <summary>
        /// Gets the relative path to the HTML editor inline images folder.
        /// </summary>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get
            {
                // Fixed folder name, so all roots share one inline image folder.
                return "TestPlanRoot";
            }
        }

        /// <inheritdoc/>
        public override string TableName
        {
            get
            {
                return "TestPlanRoots";
            }
        }

        /// <inheritdoc/>
        public override string ShortTableName
        {
            get
            {
                // Short name used where a compact table prefix is needed; it must stay distinct
                // from the other tables' short names.
                return "TPR";
            }
        }

        /// <inheritdoc/>
        public override string UserReadableObjectType
        {
            get
            {
                return SybeNix.Runtime.Properties.Resources.SR_TestPlanRoot_UserReadableObjectType_TestPlanRoot;
            }
        }
    }
}
