using System.Xml.Serialization;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using Ralvenor.VoyagerLibrary.Common;

namespace SybeNix.Runtime.Code.BusinessObjects.Search
{
	/// <summary>
	/// Search Result.
	/// </summary>
	public interface ISearchResultItem
	{
		/// <summary>
		/// Path of the item (may not be empty in case of a non-empty result).
		/// </summary>
		string Path { get; }

		/// <summary>
		/// Name of the item (may not be empty in case of a non-empty result).
		/// </summary>
		string Name { get; }
		
		/// <summary>
		/// User readable Name of the object's type.
		/// </summary>
		string UserReadableType { get; set; }

		/// <summary>
		/// ID of the item.
		/// </summary>
		int ID { get; set; }

		/// <summary>
		/// Renderable ID.
		/// </summary>
		string UniqueID { get; set; }

		/// <summary>
		/// Tablename of the item.
		/// </summary>
		string TableName { get; set; }

		/// <summary>
		/// Image path of this item.
		/// </summary>
		string ImagePath { get; set; }

		/// <summary>
		/// Image key of this item (in case of an image list).
		/// </summary>
		string ImageKey { get; set; }

		/// <summary>
		/// Calculates missing data.
		/// </summary>
		void Calculate();
	}
}
