using System;
using System.Collections.Generic;
namespace SybeNix.Runtime.Code.BusinessLogic.Filtering;

public class TreeFilterInformationCollection : List<TreeFilterInformation>
{
	public TreeFilterInformationCollection()
	{
	}

	public TreeFilterInformationCollection(IEnumerable<TreeFilterInformation> collection)
	{
		// A null collection gives an empty list. Sort uses the default comparer, so
		// TreeFilterInformation must be comparable or Sort throws InvalidOperationException.
		if (collection != null) {
			this.AddRange(collection);
			this.Sort();
		}
	}
}
