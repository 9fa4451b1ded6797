/*
 * Stores the client-side script handler strings for rich edit events and exposes them as
 * designer-editable string properties. Each property reads and writes its handler through the base
 * class's GetEventHandler and SetEventHandler under a fixed event name. AddEventNames appends
 * those same six names after the names the base class registers. Every property declares an empty
 * string as its default value and is marked not localizable.
 */
using DevExpress.Web.ASPxRichEdit.Resources;

namespace DevExpress.Web.ASPxRichEdit {
	using System;
	using System.Collections.Generic;
	using DevExpress.Web;
	using System.Web.UI;
	using System.Security.Permissions;
	using System.ComponentModel;
	using System.Web.UI.WebControls;
	using System.Web;
	using DevExpress.Utils;
	using DevExpress.Web.Internal;
	using DevExpress.Services.Internal;
	using DevExpress.Utils.Serializing;
	using DevExpress.Web.ASPxRichEdit.Internal;

	/// <summary>
	/// Event container for the rich edit control. Its six properties cover custom command
	/// execution, synchronization start and end, document changes, hyperlink clicks and selection
	/// changes.
	/// </summary>
	public class RichEditClientSideEvents : CallbackClientSideEventsBase {
		public RichEditClientSideEvents() : base() { }

		/// <summary>
		/// The literal passed to GetEventHandler and SetEventHandler also appears in AddEventNames,
		/// so renaming an event means changing both places.
		/// </summary>
		[DefaultValue(""), Localizable(false), NotifyParentProperty(true),
		 EditorAttribute("DevExpress.Web.Design.CommonDesignerEditor, DevExpress.Web.v16.1.Design, Version=16.1.5.0, Culture=neutral, PublicKeyToken=b88d1754d700e49a", typeof(System.Drawing.Design.UITypeEditor))]
		[DevExpressWebASPxRichEditLocalizedDescription("RichEditClientSideEventsCustomCommandExecuted")]
		public string CustomCommandExecuted {
			// Returns whatever handler string SetEventHandler last stored under this name.
			get { return GetEventHandler("CustomCommandExecuted"); }
			set { SetEventHandler("CustomCommandExecuted", value); }
		}
		[
	   DefaultValue(""),
	   Localizable(false),
	   NotifyParentProperty(true),
	   EditorAttribute("DevExpress.Web.Design.CommonDesignerEditor, DevExpress.Web.v16.1.Design, Version=16.1.5.0, Culture=neutral, PublicKeyToken=b88d1754d700e49a", typeof(System.Drawing.Design.UITypeEditor))
	]
		public string BeginSynchronization {
			get { return GetEventHandler("BeginSynchronization"); }
			set { SetEventHandler("BeginSynchronization", value); }
		}
		[
	   DefaultValue(""),
	   Localizable(false),
	   NotifyParentProperty(true),
	   EditorAttribute("DevExpress.Web.Design.CommonDesignerEditor, DevExpress.Web.v16.1.Design, Version=16.1.5.0, Culture=neutral, PublicKeyToken=b88d1754d700e49a", typeof(System.Drawing.Design.UITypeEditor))
	]
		public string EndSynchronization {
			get { return GetEventHandler("EndSynchronization"); }
			set { SetEventHandler("EndSynchronization", value); }
		}
		[
		DefaultValue(""),
		Localizable(false),
		NotifyParentProperty(true),
		EditorAttribute("DevExpress.Web.Design.CommonDesignerEditor, DevExpress.Web.v16.1.Design, Version=16.1.5.0, Culture=neutral, PublicKeyToken=b88d1754d700e49a", typeof(System.Drawing.Design.UITypeEditor))
		]
		public string DocumentChanged {
			get { return GetEventHandler("DocumentChanged"); }
			set { SetEventHandler("DocumentChanged", value); }
		}
		/// <summary>
		/// HyperlinkClick and CustomCommandExecuted are the only two properties that also carry a
		/// localized description attribute naming a resource key.
		/// </summary>
		[DefaultValue(""), Localizable(false), NotifyParentProperty(true),
			EditorAttribute("DevExpress.Web.Design.CommonDesignerEditor, DevExpress.Web.v16.1.Design, Version=16.1.5.0, Culture=neutral, PublicKeyToken=b88d1754d700e49a", typeof(System.Drawing.Design.UITypeEditor))]
		[DevExpressWebASPxRichEditLocalizedDescription("RichEditClientSideEventsHyperlinkClick")]
		public string HyperlinkClick {
			get { return GetEventHandler("HyperlinkClick"); }
			set { SetEventHandler("HyperlinkClick", value); }
		}
		[DefaultValue(""), Localizable(false), NotifyParentProperty(true),
		EditorAttribute("DevExpress.Web.Design.CommonDesignerEditor, DevExpress.Web.v16.1.Design, Version=16.1.5.0, Culture=neutral, PublicKeyToken=b88d1754d700e49a", typeof(System.Drawing.Design.UITypeEditor))]
		public string SelectionChanged {
			get { return GetEventHandler("SelectionChanged"); }
			set { SetEventHandler("SelectionChanged", value); }
		}
		/// <summary>
		/// The base call runs first, so inherited event names come before these six, which follow
		/// the property declaration order.
		/// </summary>
		protected override void AddEventNames(List<string> names) {
			base.AddEventNames(names);
			names.Add("CustomCommandExecuted");
			names.Add("BeginSynchronization");
			names.Add("EndSynchronization");
			names.Add("DocumentChanged");
			names.Add("HyperlinkClick");
			names.Add("SelectionChanged");
		}
	}
}
