/*
 * Holds ReqFolder objects; the second constructor fills the collection from a sequence, then sorts
 * it.
 */
using System.Collections.Generic;

using SybeNix.Runtime.Code.BusinessLogic.Base;


namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;

public class ReqFolderCollection : DBObjectCollectionBase<ReqFolder>
{
	public ReqFolderCollection()
	{
	}

	public ReqFolderCollection(IEnumerable<ReqFolder> collection)
		: base(collection, true)
	{
		Sort();
	}
}
