using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Search
{
	/// <summary>
	/// Search options.
	/// </summary>
	public enum SearchIn
	{
		/// <summary>
		/// Search entire project.
		/// </summary>
		Globally,

		/// <summary>
		/// Search current treenode and child nodes.
		/// </summary>
		CurrentTreeNodeAndChildNodes,
	}
}
