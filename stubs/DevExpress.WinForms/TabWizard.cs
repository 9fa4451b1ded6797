// Stand-in for the vendor's tab control (on WinForms' TabControl) and wizard (pages with back/next/finish/cancel).
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DevExpress.XtraTab
{

	public class PageAppearance
	{
		public AppearanceObject Header { get; } = new AppearanceObject();
		public AppearanceObject HeaderActive { get; } = new AppearanceObject();
		public AppearanceObject HeaderHotTracked { get; } = new AppearanceObject();
		public AppearanceObject PageClient { get; } = new AppearanceObject();
	}

	public class XtraTabPageImageOptions : ImageOptions
	{
		public XtraTabPageImageOptions(XtraTabPage owner) { Owner = owner; }
		public XtraTabPage Owner { get; }
	}

	public class XtraTabPage : TabPage
	{
		bool pageVisible = true;
		internal XtraTabControl Owner;
		public XtraTabPage() { UseVisualStyleBackColor = true; ImageOptions = new XtraTabPageImageOptions(this); }
		public XtraTabPage(string text) : this() { Text = text; }
		public PageAppearance Appearance { get; } = new PageAppearance();
		public AppearanceObject AppearancePage => Appearance.PageClient;
		public XtraTabPageImageOptions ImageOptions { get; }
		public bool PageEnabled { get; set; } = true;
		/// <summary>Hides or shows the page's tab; a hidden page leaves the tab strip but keeps its place.</summary>
		public bool PageVisible { get => pageVisible; set { pageVisible = value; Owner?.SyncVisible(); } }
		public XtraTabControl TabControl => Owner;
		public int DeviceDpi => DpiInfo.ScreenDpi;
		public int LogicalToDeviceUnits(int value) => DpiInfo.Scale(value);
		public event EventHandler DpiChangedAfterParent;
		protected virtual void OnDpiChangedAfterParent(EventArgs e) => DpiChangedAfterParent?.Invoke(this, e);
	}

	public class XtraTabPageCollection : IEnumerable<XtraTabPage>
	{
		internal readonly List<XtraTabPage> Pages = new List<XtraTabPage>();
		readonly XtraTabControl owner;
		internal XtraTabPageCollection(XtraTabControl owner) { this.owner = owner; }
		public int Count => Pages.Count;
		public XtraTabPage this[int index] => Pages[index];
		public void Add(XtraTabPage page) { page.Owner = owner; Pages.Add(page); owner.SyncVisible(); }
		public XtraTabPage Add(string text) { var page = new XtraTabPage(text); Add(page); return page; }
		public void AddRange(XtraTabPage[] pages) { foreach (XtraTabPage page in pages) { page.Owner = owner; Pages.Add(page); } owner.SyncVisible(); }
		public void Insert(int index, XtraTabPage page) { page.Owner = owner; Pages.Insert(index, page); owner.SyncVisible(); }
		public void Remove(XtraTabPage page) { Pages.Remove(page); owner.SyncVisible(); }
		public void Clear() { Pages.Clear(); owner.SyncVisible(); }
		public bool Contains(XtraTabPage page) => Pages.Contains(page);
		public int IndexOf(XtraTabPage page) => Pages.IndexOf(page);
		public IEnumerator<XtraTabPage> GetEnumerator() => Pages.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class TabPageChangedEventArgs : EventArgs
	{
		public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
		public XtraTabPage PrevPage { get; }
		public XtraTabPage Page { get; }
	}
	public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);
	public class TabPageChangingEventArgs : TabPageChangedEventArgs
	{
		public TabPageChangingEventArgs(XtraTabPage prevPage, XtraTabPage page) : base(prevPage, page) { }
		public bool Cancel { get; set; }
	}
	public delegate void TabPageChangingEventHandler(object sender, TabPageChangingEventArgs e);

	/// <summary>Tabs over a TabControl; the page list keeps hidden pages too.</summary>
	public class XtraTabControl : TabControl, ISupportInitialize
	{
		XtraTabPage previous;
		bool syncing;
		public XtraTabControl() { TabPages = new XtraTabPageCollection(this); }
		public new XtraTabPageCollection TabPages { get; }
		public PageAppearance AppearancePage { get; } = new PageAppearance();
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		/// <summary>The control's padding (WinForms' TabControl hides it behind the tab headers' Point).</summary>
		public new Padding Padding { get => ((Control)this).Padding; set => ((Control)this).Padding = value; }
		/// <summary>
		/// BorderStyle, BorderStylePage and HeaderAutoFill are only stored in this stub and change
		/// nothing on screen, whereas the DevExpress tab control uses them to draw its borders and
		/// to stretch its tab headers across the strip.
		/// </summary>
		public XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
		public XtraEditors.Controls.BorderStyles BorderStylePage { get; set; }
		public DefaultBoolean HeaderAutoFill { get; set; }
		public DefaultBoolean MultiLine { get => Multiline ? DefaultBoolean.True : DefaultBoolean.False; set => Multiline = value == DefaultBoolean.True; }
		public event TabPageChangedEventHandler SelectedPageChanged;
		public event TabPageChangingEventHandler SelectedPageChanging;
		public XtraTabPage SelectedTabPage { get => SelectedTab as XtraTabPage; set { if (value != null && base.TabPages.Contains(value)) SelectedTab = value; } }
		/// <summary>An index outside the pages leaves the selection as it is.</summary>
		public int SelectedTabPageIndex { get => SelectedTabPage == null ? -1 : TabPages.IndexOf(SelectedTabPage); set { if (value >= 0 && value < TabPages.Count) SelectedTabPage = TabPages[value]; } }
		/// <summary>
		/// BeginInit and EndInit do nothing in this stub, so settings made between them take effect
		/// at once instead of being held until EndInit.
		/// </summary>
		public void BeginInit() { }
		public void EndInit() { }
		public Size CalcSizeByPageClient(Size clientSize) => new Size(clientSize.Width + Width - DisplayRectangle.Width, clientSize.Height + Height - DisplayRectangle.Height);
		public int DeviceDpi => DpiInfo.ScreenDpi;
		public int LogicalToDeviceUnits(int value) => DpiInfo.Scale(value);

		internal void SyncVisible()
		{
			syncing = true;
			XtraTabPage selected = SelectedTabPage;
			base.TabPages.Clear();
			foreach (XtraTabPage page in TabPages.Pages.Where(p => p.PageVisible)) base.TabPages.Add(page);
			if (selected != null && base.TabPages.Contains(selected)) SelectedTab = selected;
			syncing = false;
			FireChanged();
		}
		// Mono: focus entering the control while its pages are cleared or disposed reads a selected page that is gone.
		protected override void OnEnter(EventArgs e) { if (!syncing && SelectedIndex < TabCount) base.OnEnter(e); }
		protected override void OnSelecting(TabControlCancelEventArgs e)
		{
			base.OnSelecting(e);
			if (syncing) return;
			var args = new TabPageChangingEventArgs(previous, e.TabPage as XtraTabPage);
			SelectedPageChanging?.Invoke(this, args);
			e.Cancel = args.Cancel || (e.TabPage is XtraTabPage { PageEnabled: false });
		}
		protected override void OnSelectedIndexChanged(EventArgs e) { base.OnSelectedIndexChanged(e); if (!syncing) FireChanged(); }
		void FireChanged()
		{
			XtraTabPage current = SelectedTabPage;
			if (current == previous) return;
			XtraTabPage old = previous;
			previous = current;
			SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(old, current));
		}
	}
}

namespace DevExpress.XtraWizard
{
	public enum WizardStyle { Wizard97, WizardAero }
	public enum Direction { Forward, Backward }

	/// <summary>A page of the wizard; it says whether back, next and cancel are allowed.</summary>
	public class BaseWizardPage : XtraUserControl
	{
		bool allowNext = true, allowBack = true, allowCancel = true, allowFinish = true;
		internal WizardControl Owner;
		public BaseWizardPage() { Dock = DockStyle.Fill; }
		public bool AllowNext { get => allowNext; set { allowNext = value; Owner?.UpdateButtons(); } }
		public bool AllowBack { get => allowBack; set { allowBack = value; Owner?.UpdateButtons(); } }
		public bool AllowCancel { get => allowCancel; set { allowCancel = value; Owner?.UpdateButtons(); } }
		public bool AllowFinish { get => allowFinish; set { allowFinish = value; Owner?.UpdateButtons(); } }
		public new string Text { get => base.Text; set { base.Text = value; Owner?.UpdateButtons(); } }
		public event EventHandler PageInit;
		internal void RaisePageInit() => PageInit?.Invoke(this, EventArgs.Empty);
	}

	public class WizardPage : BaseWizardPage
	{
	}

	public class WelcomeWizardPage : BaseWizardPage
	{
		/// <summary>
		/// ProceedText is only stored in this stub and never shown, unlike the DevExpress welcome
		/// page, which displays it on the page.
		/// </summary>
		public string ProceedText { get; set; }
	}

	public class CompletionWizardPage : BaseWizardPage
	{
		/// <summary>
		/// FinishText and ProceedText are only stored in this stub and never shown, unlike the
		/// DevExpress completion page, which displays them on the page.
		/// </summary>
		public string FinishText { get; set; }
		public string ProceedText { get; set; }
	}

	public class WizardPageCollection : IEnumerable<BaseWizardPage>
	{
		readonly List<BaseWizardPage> pages = new List<BaseWizardPage>();
		readonly WizardControl owner;
		internal WizardPageCollection(WizardControl owner) { this.owner = owner; }
		public int Count => pages.Count;
		public BaseWizardPage this[int index] => pages[index];
		public void Add(BaseWizardPage page) => Insert(pages.Count, page);
		public void AddRange(BaseWizardPage[] range) { foreach (BaseWizardPage page in range) Add(page); }
		public void Insert(int index, BaseWizardPage page) { page.Owner = owner; pages.Insert(index, page); owner.PageAdded(page); }
		public void Remove(BaseWizardPage page) { pages.Remove(page); owner.PageRemoved(page); }
		public bool Contains(BaseWizardPage page) => pages.Contains(page);
		public int IndexOf(BaseWizardPage page) => pages.IndexOf(page);
		public IEnumerator<BaseWizardPage> GetEnumerator() => pages.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class WizardCommandButtonClickEventArgs : EventArgs
	{
		public WizardCommandButtonClickEventArgs(BaseWizardPage page) { Page = page; }
		public BaseWizardPage Page { get; }
		public bool Handled { get; set; }
	}
	public delegate void WizardCommandButtonClickEventHandler(object sender, WizardCommandButtonClickEventArgs e);

	public class WizardPageChangedEventArgs : EventArgs
	{
		public WizardPageChangedEventArgs(BaseWizardPage prevPage, BaseWizardPage page, Direction direction) { PrevPage = prevPage; Page = page; Direction = direction; }
		public BaseWizardPage PrevPage { get; }
		public BaseWizardPage Page { get; }
		public Direction Direction { get; }
	}
	public delegate void WizardPageChangedEventHandler(object sender, WizardPageChangedEventArgs e);

	public class WizardPageChangingEventArgs : EventArgs
	{
		public WizardPageChangingEventArgs(BaseWizardPage prevPage, BaseWizardPage page, Direction direction) { PrevPage = prevPage; Page = page; Direction = direction; }
		public BaseWizardPage PrevPage { get; }
		public BaseWizardPage Page { get; set; }
		public Direction Direction { get; }
		public bool Cancel { get; set; }
	}
	public delegate void WizardPageChangingEventHandler(object sender, WizardPageChangingEventArgs e);

	/// <summary>One command button of the wizard as the CustomizeCommandButtons handler sees it.</summary>
	public class WizardButton
	{
		internal WizardButton(SimpleButton button) { Button = button; }
		public SimpleButton Button { get; }
		public bool Visible { get => Button.Visible; set => Button.Visible = value; }
		public string Text { get => Button.Text; set => Button.Text = value; }
	}

	public class CustomizeCommandButtonsEventArgs : EventArgs
	{
		internal CustomizeCommandButtonsEventArgs(BaseWizardPage page, WizardButton prev, WizardButton next, WizardButton cancel, WizardButton finish, WizardButton help)
		{ Page = page; PrevButton = prev; NextButton = next; CancelButton = cancel; FinishButton = finish; HelpButton = help; }
		public BaseWizardPage Page { get; }
		public WizardButton PrevButton { get; }
		public WizardButton NextButton { get; }
		public WizardButton CancelButton { get; }
		public WizardButton FinishButton { get; }
		public WizardButton HelpButton { get; }
	}
	public delegate void WizardCustomizeCommandButtonsEventHandler(object sender, CustomizeCommandButtonsEventArgs e);

	/// <summary>Pages shown one at a time, with a button row for back, next, finish and cancel.</summary>
	public class WizardControl : BaseControl
	{
		readonly Panel pageHost = new Panel { Dock = DockStyle.Fill };
		readonly FlowLayoutPanel buttonRow = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(6) };
		readonly SimpleButton prevButton = new SimpleButton(), nextButton = new SimpleButton(), finishButton = new SimpleButton(), cancelButton = new SimpleButton(), helpButton = new SimpleButton { Visible = false };
		BaseWizardPage selectedPage;
		/// <summary>Lays the pages and buttons out again, e.g. after fonts or sizes changed.</summary>
		public void LayoutChanged() { PerformLayout(); Invalidate(true); }
		public WizardControl()
		{
			Pages = new WizardPageCollection(this);
			Dock = DockStyle.Fill;
			Controls.Add(pageHost);
			Controls.Add(buttonRow);
			// Every page fills the page area, hidden ones too, so a page's controls are built at its real size before it shows.
			pageHost.Layout += (_, _) => { foreach (Control page in pageHost.Controls) page.Bounds = pageHost.DisplayRectangle; };
			prevButton.Text = "< Back"; nextButton.Text = "Next >"; finishButton.Text = "Finish"; cancelButton.Text = "Cancel"; helpButton.Text = "Help";
			foreach (SimpleButton button in new[] { cancelButton, finishButton, nextButton, prevButton, helpButton }) { button.Size = new Size(80, 25); buttonRow.Controls.Add(button); }
			prevButton.Click += (_, _) => Step(Direction.Backward, PrevClick);
			nextButton.Click += (_, _) => Step(Direction.Forward, NextClick);
			finishButton.Click += (_, _) => FinishClick?.Invoke(this, new CancelEventArgs());
			cancelButton.Click += (_, _) => { var e = new CancelEventArgs(); CancelClick?.Invoke(this, e); };
			helpButton.Click += (_, _) => HelpClick?.Invoke(this, new WizardButtonClickEventArgs(selectedPage));
		}
		public WizardPageCollection Pages { get; }
		/// <summary>
		/// WizardStyle, AllowTransitionAnimation, AllowHtmlText, Title and Image are only stored in
		/// this stub; the page area and button row look the same whatever they hold, while the
		/// DevExpress wizard changes its look, header and page transitions by them.
		/// </summary>
		public WizardStyle WizardStyle { get; set; }
		public bool AllowTransitionAnimation { get; set; }
		public DefaultBoolean AllowAutoScaling { get; set; }
		public bool AllowHtmlText { get; set; }
		public bool ShowBackButton { get; set; } = true;
		public string Title { get; set; }
		public Image Image { get; set; }
		public string FinishText { get => finishButton.Text; set => finishButton.Text = value; }
		public event WizardCommandButtonClickEventHandler NextClick;
		public event WizardCommandButtonClickEventHandler PrevClick;
		public event CancelEventHandler FinishClick;
		public event CancelEventHandler CancelClick;
		public event WizardButtonClickEventHandler HelpClick;
		public event WizardPageChangedEventHandler SelectedPageChanged;
		public event WizardPageChangingEventHandler SelectedPageChanging;
		public event WizardCustomizeCommandButtonsEventHandler CustomizeCommandButtons;

		public BaseWizardPage SelectedPage
		{
			get => selectedPage;
			set
			{
				if (value == null || value == selectedPage) return;
				int from = selectedPage == null ? -1 : Pages.IndexOf(selectedPage);
				Direction direction = Pages.IndexOf(value) >= from ? Direction.Forward : Direction.Backward;
				ChangeTo(value, direction);
			}
		}

		void Step(Direction direction, WizardCommandButtonClickEventHandler handler)
		{
			var e = new WizardCommandButtonClickEventArgs(selectedPage);
			handler?.Invoke(this, e);
			if (e.Handled) return;
			int index = Pages.IndexOf(selectedPage) + (direction == Direction.Forward ? 1 : -1);
			if (index >= 0 && index < Pages.Count) ChangeTo(Pages[index], direction);
		}

		void ChangeTo(BaseWizardPage page, Direction direction)
		{
			var changing = new WizardPageChangingEventArgs(selectedPage, page, direction);
			SelectedPageChanging?.Invoke(this, changing);
			if (changing.Cancel || changing.Page == null) return;
			BaseWizardPage previous = selectedPage;
			selectedPage = changing.Page;
			pageHost.SuspendLayout();
			foreach (Control control in pageHost.Controls) control.Visible = control == selectedPage;
			pageHost.ResumeLayout();
			selectedPage.RaisePageInit();
			UpdateButtons();
			SelectedPageChanged?.Invoke(this, new WizardPageChangedEventArgs(previous, selectedPage, direction));
		}

		internal void PageAdded(BaseWizardPage page)
		{
			page.Visible = false;
			pageHost.Controls.Add(page);
			if (selectedPage == null) { selectedPage = page; page.Visible = true; UpdateButtons(); }
		}
		internal void PageRemoved(BaseWizardPage page)
		{
			pageHost.Controls.Remove(page);
			if (selectedPage == page) { selectedPage = null; if (Pages.Count > 0) ChangeTo(Pages[0], Direction.Forward); }
		}

		bool customizing;

		/// <summary>Sets the buttons from the page, then lets CustomizeCommandButtons change them; page settings its handler
		/// makes on the way take no second round.</summary>
		internal void UpdateButtons()
		{
			if (selectedPage == null || customizing) return;
			int index = Pages.IndexOf(selectedPage);
			bool last = selectedPage is CompletionWizardPage || index == Pages.Count - 1;
			prevButton.Visible = ShowBackButton && index > 0;
			prevButton.Enabled = selectedPage.AllowBack;
			nextButton.Visible = !last;
			nextButton.Enabled = selectedPage.AllowNext;
			finishButton.Visible = last;
			finishButton.Enabled = selectedPage.AllowFinish && selectedPage.AllowNext;
			cancelButton.Enabled = selectedPage.AllowCancel;
			customizing = true;
			try { CustomizeCommandButtons?.Invoke(this, new CustomizeCommandButtonsEventArgs(selectedPage, new WizardButton(prevButton), new WizardButton(nextButton), new WizardButton(cancelButton), new WizardButton(finishButton), new WizardButton(helpButton))); }
			finally { customizing = false; }
		}

		public override void EndInit() => UpdateButtons();
	}

	public class WizardButtonClickEventArgs : EventArgs
	{
		public WizardButtonClickEventArgs(BaseWizardPage page) { Page = page; }
		public BaseWizardPage Page { get; }
	}
	public delegate void WizardButtonClickEventHandler(object sender, WizardButtonClickEventArgs e);
}
