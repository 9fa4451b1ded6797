/*
 * Search box and result grid whose results are kept in session between requests. A search calls
 * SearchSubStringInTestLibrary for the current user and reduces the results to a dictionary keyed
 * by ID. That dictionary is cached in session and its values are bound to the grid. Every
 * Page_Load rebinds from the session copy, so postbacks and callbacks still see the rows.
 * SelectedObject maps the focused row's ID back to a cached item, and focus changes raise
 * SelectedItemChanged with that item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Search;
using SybeNix.WebMain.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Ralvenor.VoyagerLibrary.Core.Common;

namespace SybeNix.WebMain.UI.MainWindow.Search
{
	public partial class SearchControl : SybeNixUserControlBase
	{
		public delegate void SelectedItemChangedHandler(ISearchResultItem selectedItemOBject);

		public event SelectedItemChangedHandler SelectedItemChanged;

		/// <summary>
		/// The key is fixed, so every instance of this control in one session shares the same
		/// cached results.
		/// </summary>
		private string cacheDataSourceKey
		{
			get { return "fd63609a-be80-43b8-9397-af1c07910ade"; }
		}

		private IDictionary<int, ISearchResultItem> cachedDataSource
		{
			get { return (Session[cacheDataSourceKey]) as IDictionary<int, ISearchResultItem>; }
			set { Session[cacheDataSourceKey] = value; }
		}

		private string cachedSearchKey
		{
			get { return "55fe4fb0-66c2-4ae1-ab21-a206a19068c9"; }
		}

		private string cachedSearchTerm
		{
			get { return (Session[cachedSearchKey]) as string; }
			set { Session[cachedSearchKey] = value; }
		}

		public string OnClientFocusedRowChanged
		{
			get { return SearchResultControl.ClientSideEvents.FocusedRowChanged; }
			set { SearchResultControl.ClientSideEvents.FocusedRowChanged = value; }
		}

		public string OnClientInit
		{
			get { return SearchResultControl.ClientSideEvents.Init; }
			set { SearchResultControl.ClientSideEvents.Init = value; }
		}

		public ISearchResultItem SelectedObject
		{
			get
			{
				// Both checks are needed: the focused index is negative when no row is focused,
				// and an empty grid has no row to read.
				if (SearchResultControl.FocusedRowIndex >= 0 &&
				    SearchResultControl.VisibleRowCount > 0)
				{
					var id = SearchResultControl.GetRowValues(SearchResultControl.FocusedRowIndex, "ID");
					ISearchResultItem retval = null;
					if (cachedDataSource != null)
					{
						// If the session cache is gone or the ID is missing, TryGetValue leaves
						// retval null and the getter returns null.
						cachedDataSource.TryGetValue(ConvertHelper.ToInt32(id), out retval);
					}
					return retval;
				}
				return null;
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				// When clearcache converts to true on a first request, both session entries are
				// reset, so the page opens with an empty box and no results.
				if (ConvertHelper.ToBoolean(Request["clearcache"]))
				{
					cachedDataSource = null;
					cachedSearchTerm = string.Empty;
				}

				SearchTextControl.Focus();
				SearchTextControl.Text = cachedSearchTerm;
			}

			// Rebinding on every request, postbacks included, gives the grid its rows before focus
			// lookups and events read them.
			setDataSource(cachedDataSource);
		}

		protected void CmdSearch_Click(object sender, EventArgs e)
		{
			Project project = WebFormsHost.Current.CurrentProject;
			User currentUser = project.Settings.CurrentUser;
			cachedSearchTerm = SearchTextControl.Text;
			// The term is cached before this check, so a blank or whitespace-only term is
			// remembered, and it clears the results instead of searching.
			if (string.IsNullOrEmpty(SearchTextControl.Text) || string.IsNullOrWhiteSpace(SearchTextControl.Text))
			{
				cachedDataSource = null;
				setDataSource(cachedDataSource);
				return;
			}
			var manager = new SearchManager();

			var info = new SearchInfo
			{
				SearchFor = SearchTextControl.Text,
				User = currentUser
			};

			var result = manager.SearchSubStringInTestLibrary(info);
			setDataSource(result);
		}

		protected void SearchResultControl_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
		{
			// The search is rerun from the current text box, so the cache is rebuilt before the
			// event fires; the sender and arguments are unused, so nulls are passed.
			CmdSearch_Click(null, null);
			var parameter = e.Parameters;
			if (parameter == "FocusedItemChanged")
			{
				invokeSelectedItemChanged();
			}
		}

		private void setDataSource(IEnumerable<ISearchResultItem> source)
		{
			var dic = new Dictionary<int, ISearchResultItem>();
			// Where runs lazily while dic fills, so ContainsKey sees earlier items and the first
			// item per ID wins; IDs 5, 5, 0, 7 yield keys 5 and 7.
			foreach (
				var item in
					source.Where(item => !dic.ContainsKey(item.ID) && (item.ID > 0)))
			{
				dic.Add(item.ID, item);
			}
			cachedDataSource = dic;
			// The argument is typed IDictionary, so this calls the other overload, which binds the
			// grid.
			setDataSource(cachedDataSource);
		}

		private void setDataSource(IDictionary<int, ISearchResultItem> source)
		{
			if (source != null &&
			    source.Count > 0)
			{
				// Only the Values collection is bound, and an empty dictionary binds null, so the
				// grid shows no rows.
				SearchResultControl.DataSource = source.Values;
			}
			else
			{
				SearchResultControl.DataSource = null;
			}
			SearchResultControl.DataBind();
			cachedDataSource = source;
		}

		private void invokeSelectedItemChanged()
		{
			// The delegate is copied to a local first, so an unsubscribe between the null check
			// and the call cannot leave it null.
			SelectedItemChangedHandler handler = SelectedItemChanged;
			if (handler != null)
			{
				handler(SelectedObject);
			}
		}

		protected void SearchResultControl_FocusedRowChanged(object sender, EventArgs e)
		{
			invokeSelectedItemChanged();
		}
	}
}
