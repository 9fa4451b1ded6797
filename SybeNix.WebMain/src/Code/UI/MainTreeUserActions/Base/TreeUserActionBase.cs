/*
 * Base for tree node action objects sent to the client as JSON.
 */
using Ralvenor.VoyagerLibrary.WebForms;

namespace SybeNix.WebMain.Code.UI.MainTreeUserActions.Base
{
	public class TreeUserActionBase
	{
		/// <summary>
		/// URL used by default for actions that are not allowed; clicking it does nothing.
		/// </summary>
		protected const string NoClick = "javascript:void(0)";
		#region Public Members

		/// <summary>
		/// Serializes the runtime object, so a subclass's flags and URLs are included.
		/// </summary>
		public string ToJson()
		{
			var jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
			return jsonSerializer.Serialize(this);
		}
		#endregion
	}
}
