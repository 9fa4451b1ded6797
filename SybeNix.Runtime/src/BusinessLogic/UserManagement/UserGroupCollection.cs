/*
 * Holds user groups and can count the distinct UI categories among them.
 */
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.Sys;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement;

public class UserGroupCollection : DBObjectCollectionBase<UserGroup>
{
    #region Constructors & Initialization

    public UserGroupCollection()
        : base()
    {
    }


	public UserGroupCollection(System.Collections.Generic.IEnumerable<UserGroup> collection)
		: base(collection, true)
	{
    }

    #endregion

	public int CategoryCount
	{
		get
		{
			HashSet<string> validCategories = new HashSet<string>();
			foreach (var g in this)
			{
				// Names are lower-cased before counting, so "QA" and "qa" count once, and groups
				// without a category count under the default name returned by UICategoryName.
				validCategories.Add(g.UICategoryName.ToLowerInvariant());
			}
			return validCategories.Count;
		}
    }
}
