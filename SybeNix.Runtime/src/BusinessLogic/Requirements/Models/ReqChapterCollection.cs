/*
 * Typed collection of ReqChapter objects whose copying constructor sorts the items after loading
 * them.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;


namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.Models
{
	public class ReqChapterCollection : DBObjectCollectionBase<ReqChapter>
	{
		public ReqChapterCollection()
		{
		}


		public ReqChapterCollection(System.Collections.Generic.IEnumerable<ReqChapter> collection)
			: base(collection, true)
		{
			// Sorting runs only after the base constructor has filled the collection.
			Sort();
		}
	}
}
