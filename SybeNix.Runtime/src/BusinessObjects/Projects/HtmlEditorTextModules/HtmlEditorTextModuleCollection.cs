using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Common.IO;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Properties;
using SybeNix.PlugInConnector.Base;

namespace SybeNix.Runtime.Code.BusinessObjects.Projects.HtmlEditorTextModules
	{
	/// <summary>
	/// Represents a collection of <see cref="HtmlEditorTextModule"/> objects
	/// </summary>
	public class HtmlEditorTextModuleCollection
		: DBObjectCollectionBase<HtmlEditorTextModule>
		{

		/// <summary>
		/// Initiailizes a new instance of the <see cref="HtmlEditorTextModuleCollection"/> class
		/// </summary>
		public HtmlEditorTextModuleCollection()
			{
			}

		/// <summary>
		/// Initiailizes a new instance of the <see cref="HtmlEditorTextModuleCollection"/> class
		/// </summary>
		public HtmlEditorTextModuleCollection(IEnumerable<HtmlEditorTextModule> collection)
			: base(collection)
			{
			// Sort collection:
			this.Sort(delegate(HtmlEditorTextModule a, HtmlEditorTextModule b)
					{
					// Orders by ID only, so the collection's own IComparable order (category,
					// name, ID, html) applies only if Sort() is called again afterwards, as
					// GetHtmlEditorTextModules does. The parameterless constructor leaves the list
					// empty and unsorted.
					return a.ID.CompareTo(b.ID);
					});
			}

		}
	}
