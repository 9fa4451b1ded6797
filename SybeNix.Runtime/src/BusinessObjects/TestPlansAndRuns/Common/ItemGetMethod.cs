using System.Linq;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.Common
{
	/// <summary>
	/// Defines whether an item should be retrieved by a) retrieving the item itself and
	/// calculating the required information via this object, or b) retrieving the information
	/// from an already precalculated object.
	/// </summary>
	public enum ItemGetMethod
	{
		/// <summary>
		/// Native, i.e. retrieve object and do calculation upon this object.
		/// </summary>
		Native = 0,

		/// <summary>
		/// The object is faked, i.e. create it without data retrieval, store the required data,
		/// and use this data later.
		/// </summary>
		Precalculated = 1
	}
}
