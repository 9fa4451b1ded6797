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
		// A null collection gives an empty list. The filters are sorted by name.
		if (collection != null) {
			this.AddRange(collection);
			this.Sort((x, y) => string.Compare(x.FilterName, y.FilterName, StringComparison.CurrentCulture));
		}
	}
}
