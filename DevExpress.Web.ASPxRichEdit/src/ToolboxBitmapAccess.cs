/*
 * Declares ToolboxBitmapAccess, an internal class with no members of its own.
 */
using DevExpress.Web.ASPxRichEdit.Resources;

namespace DevExpress.Web.ASPxRichEdit {
	using DevExpress.Web;
	using System.ComponentModel.Design;
	using System.Resources; 
	using DevExpress.Web.ASPxRichEdit.Internal;
	using DevExpress.Web.Internal; 
	
	class ToolboxBitmapAccess {
	}
}
