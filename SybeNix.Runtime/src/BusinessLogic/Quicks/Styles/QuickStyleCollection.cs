/*
 * Keeps QuickStyle objects on top of DBObjectCollectionBase. The parameterless constructor starts
 * with nothing added. The constructor that takes a sequence hands it to the base and then reorders
 * the items by ID.
 */
using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles
{
    public class QuickStyleCollection : DBObjectCollectionBase<QuickStyle>
    {
        #region Public Interface

        public QuickStyleCollection()
            : base()
        {
        }

        public QuickStyleCollection(IEnumerable<QuickStyle> collection)
            : base(collection, true)
        {
            // Sorts by ascending ID, so IDs 7, 2, 5 end up as 2, 5, 7 whatever order they arrived
            // in.
            Sort((a, b) => a.ID.CompareTo(b.ID));
        }
        #endregion 		
    }
}
