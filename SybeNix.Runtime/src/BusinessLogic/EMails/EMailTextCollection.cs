/*
 * Collection of mail texts; when built from a sequence, it takes the texts with setProjectManager
 * enabled and sorts them by ascending ID.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.EMails
{
	public class EMailTextCollection : DBObjectCollectionBase<EMailText>
	{
		public EMailTextCollection()
		{
		}

		public EMailTextCollection(IEnumerable<EMailText> collection)
			: base(collection, setProjectManager: true)
		{
			Sort((EMailText a, EMailText b) => a.ID.CompareTo(b.ID));
		}
	}
}
