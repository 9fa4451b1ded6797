// Stand-in for the vendor's bar manager, bar items, popup menus and ribbon, shown through WinForms tool strips.
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// Imitates the vendor's bars, popup menus and ribbon by turning their items into WinForms tool
	/// strip items. Each BarItem makes one ToolStripItem per link through CreateToolStripItem and
	/// Follow, which copies caption, state and image and subscribes to the item's Changed event so
	/// later property changes update it; that subscription is dropped when the tool strip item is
	/// disposed. BarItemLinkCollection.Fill turns a link list into strip items, and the dock
	/// controls, popup menus and ribbon status bar all build their strips with it.
	/// BarManager.EndInit lays out the bars in its dock controls, while the ribbon rebuilds its
	/// tabs when pages are added or when its last EndInit runs. Most appearance, painter and paint
	/// style classes here only hold values.
	/// </summary>
	public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
	public enum BarItemLinkAlignment { Default, Left, Right }
	public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }
	public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }
	public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }

	public class ItemClickEventArgs : EventArgs
	{
		public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
		public BarItem Item { get; }
		public BarItemLink Link { get; }
	}
	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	public class BarShortcut
	{
		public BarShortcut(Keys key) { Key = key; }
		/// <summary>
		/// The two keys are merged by a bitwise OR into one key value, so Keys.Control and Keys.S
		/// give Ctrl+S; DevExpress keeps the second key apart as the second keystroke of a two-step
		/// shortcut.
		/// </summary>
		public BarShortcut(Keys key1, Keys key2) { Key = key1 | key2; }
		public Keys Key { get; }
		public static BarShortcut Empty { get; } = new BarShortcut(Keys.None);
	}

	public class BarItemImageOptions : ImageCollectionImageOptions
	{
		Image largeImage; Utils.Svg.SvgImage svgLarge;
		public Image LargeImage { get => largeImage; set { largeImage = value; } }
		public int LargeImageIndex { get; set; } = -1;
		public Image GetLargeImage() => largeImage ?? (SvgImage != null ? new Utils.Svg.SvgBitmap(SvgImage).Render(new Size(32, 32)) : GetImage());
	}

	/// <summary>A command of the bars and menus; each shown tool strip item follows its caption, state and image.</summary>
	public class BarItem : Component
	{
		string caption; bool enabled = true; BarItemVisibility visibility;
		internal event EventHandler Changed;
		protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
		internal void PerformChanged() => OnChanged();
		public BarItem() { ImageOptions.Changed += (_, _) => OnChanged(); }
		public string Name { get; set; }
		public int Id { get; set; }
		public string Caption { get => caption; set { caption = value; OnChanged(); } }
		public bool Enabled { get => enabled; set { if (enabled == value) return; enabled = value; OnChanged(); } }
		public BarItemVisibility Visibility { get => visibility; set { if (visibility == value) return; visibility = value; OnChanged(); } }
		public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();
		public Image Glyph { get => ImageOptions.Image; set => ImageOptions.Image = value; }
		public int ImageIndex { get => ImageOptions.ImageIndex; set => ImageOptions.ImageIndex = value; }
		public string Hint { get; set; }
		public SuperToolTip SuperTip { get; set; }
		public object Tag { get; set; }
		public BarShortcut ItemShortcut { get; set; } = BarShortcut.Empty;
		public string ShortcutKeyDisplayString { get; set; }
		public BarItemPaintStyle PaintStyle { get; set; }
		public Ribbon.RibbonItemStyles RibbonStyle { get; set; }
		public BarItemLinkAlignment Alignment { get; set; }
		public BarManager Manager { get; set; }
		public BarItemAppearances ItemAppearance { get; } = new BarItemAppearances();
		public List<BarItemLink> Links { get; } = new List<BarItemLink>();
		public event ItemClickEventHandler ItemClick;
		public void PerformClick() => OnClick(null);
		internal virtual void OnClick(BarItemLink link)
		{
			if (!Enabled) return;
			var e = new ItemClickEventArgs(this, link);
			ItemClick?.Invoke(this, e);
			Manager?.RaiseItemClick(e);
		}
		internal string ShownCaption => (Caption ?? "").Replace("&&", "&");
		internal bool IsShown => Visibility is BarItemVisibility.Always or BarItemVisibility.OnlyInRuntime;

		/// <summary>The tool strip item that shows this command in a menu or on a bar.</summary>
		internal virtual ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu, bool large)
		{
			var item = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
			Follow(item, link, large);
			item.Click += (_, _) => OnClick(link);
			return item;
		}
		protected void Follow(ToolStripItem item, BarItemLink link, bool large)
		{
			void Update()
			{
				item.Text = ShownCaption;
				item.Enabled = Enabled;
				item.Visible = IsShown && (link?.Visible ?? true);
				item.Image = large ? ImageOptions.GetLargeImage() : ImageOptions.GetImage();
				item.ToolTipText = Hint ?? SuperTip?.ToString();
				if (large) { item.TextImageRelation = TextImageRelation.ImageAboveText; item.ImageScaling = ToolStripItemImageScaling.None; }
				if (item is ToolStripMenuItem menuItem && ItemShortcut.Key != Keys.None) try { menuItem.ShortcutKeys = ItemShortcut.Key; } catch (InvalidEnumArgumentException) { }
				UpdateItem(item);
			}
			Update();
			EventHandler handler = (_, _) => Update();
			Changed += handler;
			item.Disposed += (_, _) => Changed -= handler;
		}
		protected virtual void UpdateItem(ToolStripItem item) { }
	}

	public class BarButtonItem : BarItem
	{
		bool down;
		public BarButtonItem() { }
		public BarButtonItem(BarManager manager, string caption) { Manager = manager; Caption = caption; manager?.Items.Add(this); }
		public BarButtonStyle ButtonStyle { get; set; }
		public IDXDropDownControl DropDownControl { get; set; }
		public bool ActAsDropDown { get; set; }
		public bool AllowAllUp { get; set; }
		public int GroupIndex { get; set; }
		public bool Down { get => down; set { down = value; OnChanged(); } }
		internal override void OnClick(BarItemLink link)
		{
			// A checked button in a group (GroupIndex not zero, AllowAllUp false) stays down when
			// pressed again, but this stub does not raise the other buttons of the same group,
			// which DevExpress does when one of them goes down.
			if (ButtonStyle is BarButtonStyle.Check or BarButtonStyle.CheckDropDown) Down = !Down || (GroupIndex != 0 && !AllowAllUp);
			base.OnClick(link);
		}
		internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu, bool large)
		{
			if (DropDownControl is PopupMenu menu && !inMenu)
			{
				ToolStripDropDownItem item = ActAsDropDown ? new ToolStripDropDownButton() : new ToolStripSplitButton();
				Follow(item, link, large);
				item.DropDown = menu.BuildMenu();
				item.DropDownOpening += (_, _) => item.DropDown = menu.BuildMenu();
				if (item is ToolStripSplitButton split) split.ButtonClick += (_, _) => OnClick(link);
				return item;
			}
			return base.CreateToolStripItem(link, inMenu, large);
		}
		protected override void UpdateItem(ToolStripItem item)
		{
			if (item is ToolStripButton button) button.Checked = Down;
			else if (item is ToolStripMenuItem menuItem) menuItem.Checked = Down;
		}
	}

	public class BarCheckItem : BarItem
	{
		bool isChecked;
		public bool Checked { get => isChecked; set { if (isChecked == value) return; isChecked = value; OnChanged(); CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, null)); } }
		public int GroupIndex { get; set; }
		public event ItemClickEventHandler CheckedChanged;
		internal override void OnClick(BarItemLink link) { Checked = !Checked; base.OnClick(link); }
		protected override void UpdateItem(ToolStripItem item)
		{
			if (item is ToolStripButton button) button.Checked = Checked;
			else if (item is ToolStripMenuItem menuItem) menuItem.Checked = Checked;
		}
	}

	public class BarStaticItem : BarItem
	{
		public bool AutoSize { get; set; }
		public int Width { get; set; }
		internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu, bool large)
		{
			var item = new ToolStripLabel();
			Follow(item, link, false);
			return item;
		}
	}

	/// <summary>A container of links, shown as a sub menu.</summary>
	public class BarLinkContainerItem : BarItem
	{
		public BarLinkContainerItem() { ItemLinks = new BarItemLinkCollection(); }
		public BarItemLinkCollection ItemLinks { get; }
		public LinksInfo LinksPersistInfo => new LinksInfo(ItemLinks);
		public event EventHandler Popup;
		/// <summary>Raised before the sub menu opens, so its handler can set up the items shown.</summary>
		public event EventHandler GetItemData;
		public BarItemLink AddItem(BarItem item) => ItemLinks.Add(item);
		public void AddItems(BarItem[] items) { foreach (BarItem item in items) ItemLinks.Add(item); }
		public void ClearLinks() => ItemLinks.Clear();
		internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu, bool large)
		{
			ToolStripDropDownItem item = inMenu ? new ToolStripMenuItem() : new ToolStripDropDownButton();
			Follow(item, link, large);
			item.DropDownItems.Add(new ToolStripSeparator());
			item.DropDownOpening += (_, _) =>
			{
				GetItemData?.Invoke(this, EventArgs.Empty);
				Popup?.Invoke(this, EventArgs.Empty);
				item.DropDownItems.Clear();
				ItemLinks.Fill(item.DropDownItems);
			};
			return item;
		}
	}

	public class BarSubItem : BarLinkContainerItem
	{
		public BarSubItem() { }
		public BarSubItem(BarManager manager, string caption) { Manager = manager; Caption = caption; manager?.Items.Add(this); }
		public BarMenuAppearance MenuAppearance { get; } = new BarMenuAppearance();
	}

	/// <summary>A place of an item in a menu or bar.</summary>
	public class BarItemLink
	{
		bool visible = true;
		internal BarItemLink(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; item.Links.Add(this); }
		public BarItem Item { get; }
		public bool BeginGroup { get; set; }
		public bool Visible { get => visible; set { visible = value; Item.PerformChanged(); } }
		public string Caption { get => Item.Caption; set => Item.Caption = value; }
		public BarItemLinkAlignment Alignment { get; set; }
		public Ribbon.RibbonItemStyles RibbonStyle { get; set; }
		public object Data { get; set; }
	}

	public class BarCheckItemLink : BarItemLink
	{
		internal BarCheckItemLink(BarItem item, bool beginGroup) : base(item, beginGroup) { }
	}

	public class LinkPersistInfo
	{
		public LinkPersistInfo(BarItem item) { Item = item; }
		public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
		/// <summary>
		/// Only the item and the group flag are kept here; the caption, visibility, width, glyph
		/// and paint style passed in are dropped, whereas DevExpress applies them to the new link.
		/// </summary>
		public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, string caption, bool beginGroup, bool visible, bool mostRecentlyUsed, int width, Image glyph, BarItemPaintStyle paintStyle) { Item = item; BeginGroup = beginGroup; }
		public BarItem Item { get; }
		public bool BeginGroup { get; }
	}
	[Flags] public enum BarLinkUserDefines { None = 0, Caption = 1, Glyph = 2, PaintStyle = 4, Width = 8 }

	public class LinksInfo
	{
		readonly BarItemLinkCollection links;
		internal LinksInfo(BarItemLinkCollection links) { this.links = links; }
		public void AddRange(LinkPersistInfo[] infos) { foreach (LinkPersistInfo info in infos) links.Add(info.Item, info.BeginGroup); }
	}

	public class BarItemLinkCollection : IEnumerable<BarItemLink>
	{
		readonly List<BarItemLink> links = new List<BarItemLink>();
		public int Count => links.Count;
		public BarItemLink this[int index] => links[index];
		public BarItemLink Add(BarItem item) => Add(item, false);
		public BarItemLink Add(BarItem item, bool beginGroup) { var link = new BarItemLink(item, beginGroup); links.Add(link); return link; }
		public BarItemLink Insert(int index, BarItem item) { var link = new BarItemLink(item, false); links.Insert(index, link); return link; }
		public void Remove(BarItemLink link) { links.Remove(link); link.Item.Links.Remove(link); }
		public void RemoveAt(int index) => Remove(links[index]);
		public void Remove(BarItem item) { foreach (BarItemLink link in links.Where(l => l.Item == item).ToList()) Remove(link); }
		public void Clear() { foreach (BarItemLink link in links.ToList()) Remove(link); }
		public bool Contains(BarItem item) => links.Any(link => link.Item == item);
		public IEnumerator<BarItemLink> GetEnumerator() => links.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		internal void Fill(ToolStripItemCollection target, bool inMenu = true, bool large = false)
		{
			bool group = false;
			foreach (BarItemLink link in links)
			{
				// A group's separator goes before its first shown item: hidden items draw no empty line.
				group |= link.BeginGroup;
				if (group && target.Count > 0 && link.Item.IsShown && link.Visible) { target.Add(new ToolStripSeparator()); group = false; }
				target.Add(link.Item.CreateToolStripItem(link, inMenu, large));
			}
		}
	}

	public class BarItems : IEnumerable<BarItem>
	{
		readonly List<BarItem> items = new List<BarItem>();
		readonly BarManager manager;
		internal BarItems(BarManager manager) { this.manager = manager; }
		public int Count => items.Count;
		public BarItem this[int index] => items[index];
		public BarItem this[string name] => items.FirstOrDefault(item => item.Name == name);
		public void Add(BarItem item) { item.Manager ??= manager; items.Add(item); }
		public void AddRange(BarItem[] range) { foreach (BarItem item in range) Add(item); }
		public void Remove(BarItem item) => items.Remove(item);
		public bool Contains(BarItem item) => items.Contains(item);
		public IEnumerator<BarItem> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>A tool bar of a bar manager, shown as a tool strip in its dock control.</summary>
	public class Bar
	{
		public Bar() { ItemLinks = new BarItemLinkCollection(); }
		public Bar(BarManager manager, string name) : this() { Manager = manager; BarName = name; manager?.Bars.Add(this); }
		public BarManager Manager { get; set; }
		public string BarName { get; set; }
		public string Text { get; set; }
		public BarDockStyle DockStyle { get; set; } = BarDockStyle.Top;
		public bool Visible { get; set; } = true;
		public BarItemLinkCollection ItemLinks { get; }
		public LinksInfo LinksPersistInfo => new LinksInfo(ItemLinks);
		public void AddItem(BarItem item) => ItemLinks.Add(item);
	}

	/// <summary>The form's bar and menu manager: items, bars shown in its dock controls, and a shared ItemClick.</summary>
	public class BarManager : Component, ISupportInitialize, DevExpress.Utils.Menu.IDXMenuManager
	{
		public BarManager() { Items = new BarItems(this); }
		public BarManager(IContainer container) : this() { container.Add(this); }
		public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
		public List<Bar> Bars { get; } = new List<Bar>();
		public BarItems Items { get; }
		public Control Form { get; set; }
		public int MaxItemId { get; set; }
		public bool AllowCustomization { get; set; }
		public bool AllowShowToolbarsPopup { get; set; }
		public bool AllowQuickCustomization { get; set; }
		public bool AllowDisposeItems { get; set; } = true;
		public Bar StatusBar { get; set; }
		public Bar MainMenu { get; set; }
		public object Images { get; set; }
		public object Controller { get; set; }
		public ToolTipController ToolTipController { get; set; }
		public event ItemClickEventHandler ItemClick;
		internal void RaiseItemClick(ItemClickEventArgs e) => ItemClick?.Invoke(this, e);
		public void BeginInit() { }
		public void EndInit()
		{
			foreach (BarDockControl dock in DockControls) { dock.Manager ??= this; dock.ShowBars(); }
		}
		public void BeginUpdate() { }
		public void EndUpdate() => EndInit();
	}

	/// <summary>The edge of the form where the manager's bars dock; holds their tool strips.</summary>
	public class BarDockControl : BaseStyleControl
	{
		public BarDockControl() { SetStyle(ControlStyles.Selectable, false); Size = Size.Empty; }
		public BarManager Manager { get; set; }
		public DockStyle BarDockStyle => Dock;
		internal void ShowBars()
		{
			if (Manager == null) return;
			BarDockStyle style = Dock switch { DockStyle.Top => XtraBars.BarDockStyle.Top, DockStyle.Bottom => XtraBars.BarDockStyle.Bottom, DockStyle.Left => XtraBars.BarDockStyle.Left, DockStyle.Right => XtraBars.BarDockStyle.Right, _ => XtraBars.BarDockStyle.None };
			Controls.Clear();
			int height = 0;
			foreach (Bar bar in Manager.Bars.Where(b => b.Visible && b.DockStyle == style))
			{
				var strip = bar == Manager.StatusBar ? new StatusStrip() : bar == Manager.MainMenu ? new MenuStrip() : new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
				strip.Dock = DockStyle.Top;
				bar.ItemLinks.Fill(strip.Items, bar == Manager.MainMenu, false);
				Controls.Add(strip);
				height += strip.PreferredSize.Height;
			}
			if (style is XtraBars.BarDockStyle.Top or XtraBars.BarDockStyle.Bottom) Height = height;
		}
	}

	public abstract class PopupMenuBase : Component
	{
		public BarManager Manager { get; set; }
	}

	/// <summary>A context menu of bar items, shown as a ContextMenuStrip.</summary>
	public class PopupMenu : PopupMenuBase, IDXDropDownControl, ISupportInitialize
	{
		ContextMenuStrip shown;
		public void BeginInit() { }
		public void EndInit() { }
		public PopupMenu() { ItemLinks = new BarItemLinkCollection(); }
		// The menu is built when it is shown, so a designer's initialization brackets have nothing to hold back.
		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
		public PopupMenu(IContainer container) : this() { container.Add(this); }
		public PopupMenu(BarManager manager) : this() { Manager = manager; }
		public string Name { get; set; }
		public BarItemLinkCollection ItemLinks { get; }
		public LinksInfo LinksPersistInfo => new LinksInfo(ItemLinks);
		public BarMenuAppearance MenuAppearance { get; } = new BarMenuAppearance();
		public string MenuCaption { get; set; }
		public bool ShowCaption { get; set; }
		public Ribbon.RibbonControl Ribbon { get; set; }
		public bool Visible => shown?.Visible ?? false;
		public event CancelEventHandler BeforePopup;
		public event EventHandler Popup;
		public event EventHandler CloseUp;
		public BarItemLink AddItem(BarItem item) => ItemLinks.Add(item);
		public void AddItems(BarItem[] items) { foreach (BarItem item in items) ItemLinks.Add(item); }
		public void ClearLinks() => ItemLinks.Clear();

		internal ContextMenuStrip BuildMenu()
		{
			var menu = new ContextMenuStrip();
			if (ShowCaption && !string.IsNullOrEmpty(MenuCaption)) menu.Items.Add(new ToolStripLabel(MenuCaption) { Font = new Font(menu.Font, FontStyle.Bold) });
			ItemLinks.Fill(menu.Items);
			menu.Opening += (_, _) => Popup?.Invoke(this, EventArgs.Empty);
			menu.Closed += (_, _) => CloseUp?.Invoke(this, EventArgs.Empty);
			return menu;
		}

		public void ShowPopup(Point screenPoint) => ShowPopup(Manager, screenPoint);
		public void ShowPopup(BarManager manager, Point screenPoint)
		{
			var e = new CancelEventArgs();
			OnBeforePopup(e);
			if (e.Cancel) return;
			shown?.Dispose();
			shown = BuildMenu();
			shown.Show(screenPoint);
		}
		protected virtual void OnBeforePopup(CancelEventArgs e) => BeforePopup?.Invoke(this, e);
		public void Show(Control control, Point location) => ShowPopup(control.PointToScreen(location));
		public void HidePopup() => shown?.Close();
		void IDXDropDownControl.Hide() => HidePopup();
	}

	public class BarMenuAppearance
	{
		public AppearanceObject HeaderItemAppearance { get; } = new AppearanceObject();
		public AppearanceObject SideStrip { get; } = new AppearanceObject();
		public AppearanceObject SideStripNonRecent { get; } = new AppearanceObject();
		public AppearanceObject MenuBar { get; } = new AppearanceObject();
		public AppearanceObject Menu { get; } = new AppearanceObject();
		public AppearanceObject MenuCaption { get; } = new AppearanceObject();
	}

	public class DockingProperties { public Docking2010.Views.DockingViewStyle ViewStyle { get; set; } }

	/// <summary>Appearance and paint style settings shared by bars and ribbons.</summary>
	public class BarAndDockingController : Component, ISupportInitialize
	{
		public BarAndDockingController() { PaintStyles = new Styles.BarManagerPaintStyleCollection(); }
		public void BeginInit() { }
		public void EndInit() { }
		public BarAndDockingController(IContainer container) : this() { container.Add(this); }
		public Styles.BarManagerPaintStyleCollection PaintStyles { get; }
		public DockingProperties PropertiesDocking { get; } = new DockingProperties();
		public BarAndDockingControllerAppearances AppearancesBar { get; } = new BarAndDockingControllerAppearances();
		public RibbonAppearances AppearancesRibbon { get; } = new RibbonAppearances();
		public BackstageViewAppearances AppearancesBackstageView { get; } = new BackstageViewAppearances();
		public LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new LookAndFeel.UserLookAndFeel();
		public string PaintStyleName { get; set; }
	}

	public class BarAndDockingControllerAppearances
	{
		public Font ItemsFont { get; set; }
		public AppearanceObject Bar { get; } = new AppearanceObject();
		public AppearanceObject MainMenu { get; } = new AppearanceObject();
		public BarMenuAppearance SubMenu { get; } = new BarMenuAppearance();
	}

	public class BarItemAppearances
	{
		public AppearanceObject Normal { get; } = new AppearanceObject();
		public AppearanceObject Hovered { get; } = new AppearanceObject();
		public AppearanceObject Pressed { get; } = new AppearanceObject();
		public AppearanceObject Disabled { get; } = new AppearanceObject();
	}

	public class RibbonAppearances
	{
		public AppearanceObject Item { get; } = new AppearanceObject();
		public AppearanceObject PageHeader { get; } = new AppearanceObject();
		public AppearanceObject PageGroupCaption { get; } = new AppearanceObject();
	}
	public class BackstageViewAppearances { public AppearanceObject Button { get; } = new AppearanceObject(); }
}

namespace DevExpress.XtraBars.Ribbon
{
	[Flags] public enum RibbonItemStyles { Default = 0, Large = 1, SmallWithText = 2, SmallWithoutText = 4, All = 7 }
	public enum RibbonPageGroupState { Auto, Expanded, Collapsed }
	public enum RibbonControlStyle { Default, Office2007, Office2010, Office2013, Office2019, OfficeUniversal, TabletOffice, MacOffice, Office }

	public class RibbonPageGroup : Component
	{
		public RibbonPageGroup() { ItemLinks = new BarItemLinkCollection(); }
		public RibbonPageGroup(string text) : this() { Text = text; }
		public string Name { get; set; }
		public string Text { get; set; }
		public bool Visible { get; set; } = true;
		public bool ShowCaptionButton { get; set; }
		public DefaultBoolean CaptionButtonVisible { get; set; }
		public RibbonPageGroupState State { get; set; }
		public BarItemLinkCollection ItemLinks { get; }
		public RibbonPage Page { get; internal set; }
	}

	public class RibbonPage : Component
	{
		public RibbonPage() { Groups = new RibbonPageGroupCollection(this); }
		public RibbonPage(string text) : this() { Text = text; }
		public string Name { get; set; }
		public string Text { get; set; }
		public bool Visible { get; set; } = true;
		public object Tag { get; set; }
		public RibbonPageGroupCollection Groups { get; }
		public RibbonControl Ribbon { get; internal set; }
	}

	public class RibbonPageGroupCollection : List<RibbonPageGroup>
	{
		readonly RibbonPage page;
		internal RibbonPageGroupCollection(RibbonPage page) { this.page = page; }
		public new void Add(RibbonPageGroup group) { group.Page = page; base.Add(group); }
		public void AddRange(RibbonPageGroup[] groups) { foreach (RibbonPageGroup group in groups) Add(group); }
	}

	public class RibbonPageCollection : List<RibbonPage>
	{
		readonly RibbonControl ribbon;
		internal RibbonPageCollection(RibbonControl ribbon) { this.ribbon = ribbon; }
		public new void Add(RibbonPage page) { page.Ribbon = ribbon; base.Add(page); ribbon.Rebuild(); }
		public void AddRange(RibbonPage[] pages) { foreach (RibbonPage page in pages) { page.Ribbon = ribbon; base.Add(page); } ribbon.Rebuild(); }
	}

	/// <summary>
	/// The ribbon: a tab per page, each a tool strip with the page's groups. The items wrap onto as many rows as the
	/// width needs, and the ribbon's height follows the selected page, so that every shown item is reachable.
	/// </summary>
	public class RibbonControl : BaseControl
	{
		readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
		int inits;
		public RibbonControl()
		{
			Pages = new RibbonPageCollection(this);
			Items = new BarItems(null);
			Controls.Add(tabs);
			Dock = DockStyle.Top;
			Height = 120;
			Items.Add(ExpandCollapseItem);
			tabs.SelectedIndexChanged += (_, _) => { fitHeight(); SelectedPageChanged?.Invoke(this, EventArgs.Empty); };
			tabs.MouseDoubleClick += (_, _) => ApplicationButtonDoubleClick?.Invoke(this, EventArgs.Empty);
		}
		public RibbonPageCollection Pages { get; }
		public BarItems Items { get; }
		public BarButtonItem ExpandCollapseItem { get; } = new BarButtonItem();
		public XtraEditors.Repository.RepositoryItemCollection RepositoryItems { get; } = new XtraEditors.Repository.RepositoryItemCollection();
		public object Controller { get; set; }
		public bool AllowMinimizeRibbon { get; set; }
		public VertAlignment ItemsVertAlign { get; set; }
		public int MaxItemId { get; set; }
		public RibbonControlStyle RibbonStyle { get; set; }
		public DefaultBoolean ShowApplicationButton { get; set; }
		public DefaultBoolean ShowDisplayOptionsMenuButton { get; set; }
		public DefaultBoolean ShowExpandCollapseButton { get; set; }
		public bool ShowGroupCaption { get; set; }
		public string ApplicationDocumentCaption { get; set; }
		public RibbonStatusBar StatusBar { get; set; }
		public event EventHandler ApplicationButtonDoubleClick;
		public event EventHandler SelectedPageChanged;
		public RibbonPage SelectedPage
		{
			get => tabs.SelectedTab?.Tag as RibbonPage;
			set { foreach (TabPage tab in tabs.TabPages) if (tab.Tag == value) tabs.SelectedTab = tab; }
		}
		public override void BeginInit() => inits++;
		public override void EndInit() { if (--inits <= 0) { inits = 0; Rebuild(); } }

		internal void Rebuild()
		{
			if (inits > 0) return;
			tabs.TabPages.Clear();
			foreach (RibbonPage page in Pages.Where(p => p.Visible))
			{
				var tab = new TabPage(page.Text) { Tag = page };
				var strip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, ImageScalingSize = new Size(32, 32), LayoutStyle = ToolStripLayoutStyle.Flow };
				strip.LayoutCompleted += (_, _) => fitHeight();
				// Group captions and caption buttons are not drawn; groups are only parted by
				// separators, whereas a DevExpress ribbon shows each group's caption under its
				// items.
				foreach (RibbonPageGroup group in page.Groups.Where(g => g.Visible))
				{
					if (strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
					foreach (BarItemLink link in group.ItemLinks)
					{
						bool large = (link.Item.RibbonStyle & RibbonItemStyles.Large) != 0;
						strip.Items.Add(link.Item.CreateToolStripItem(link, false, large));
					}
				}
				tab.Controls.Add(strip);
				tabs.TabPages.Add(tab);
			}
			fitHeight();
		}

		/// <summary>Sets the height to that of the tab headers and of the rows that the selected page's items were laid out in.</summary>
		void fitHeight()
		{
			if (tabs.SelectedIndex >= tabs.TabCount || tabs.SelectedTab is not { } tab || tab.Controls.OfType<ToolStrip>().FirstOrDefault() is not { } strip) return;
			int bottom = strip.Items.Cast<ToolStripItem>().Where(item => item.Available).Select(item => item.Bounds.Bottom + item.Margin.Bottom).DefaultIfEmpty(0).Max();
			int height = tabs.Height - tabs.DisplayRectangle.Height + tab.Padding.Vertical + bottom + strip.Padding.Bottom;
			if (bottom > 0 && height != Height) Height = height;
		}
	}

	public class RibbonStatusBar : BaseControl
	{
		readonly StatusStrip strip = new StatusStrip { Dock = DockStyle.Fill, SizingGrip = false };
		public RibbonStatusBar() { ItemLinks = new BarItemLinkCollection(); Controls.Add(strip); Dock = DockStyle.Bottom; Height = 24; }
		public BarItemLinkCollection ItemLinks { get; }
		public RibbonControl Ribbon { get; set; }
		public override void EndInit() => Refill();
		protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); Refill(); }
		void Refill() { strip.Items.Clear(); ItemLinks.Fill(strip.Items, false, false); }
	}

	public class RibbonForm : XtraForm
	{
		public RibbonControl Ribbon { get; set; }
		public RibbonStatusBar StatusBar { get; set; }
	}
}

namespace DevExpress.XtraBars.Docking2010.Views
{
	public enum DockingViewStyle { Default, Classic, Light }
}

namespace DevExpress.XtraBars.ViewInfo
{
	public enum BarLinkParts { Glyph, Caption, Shortcut, OpenArrow, Checked }

	/// <summary>Where the parts of a bar link are drawn.</summary>
	public class BarLinkViewInfo
	{
		public Dictionary<BarLinkParts, Rectangle> Rects { get; } = new Dictionary<BarLinkParts, Rectangle>();
		public string ShortCutDisplayText { get; set; }
		public Font Font { get; set; }
		public bool IsDrawPart(BarLinkParts part) => Rects.ContainsKey(part);
	}
	public class BarBaseButtonLinkViewInfo : BarLinkViewInfo { }
}

namespace DevExpress.XtraBars.Painters
{
	public enum BarLinkState { Normal, Highlighted, Pressed, Checked, Disabled }

	public class BarLinkPaintArgs
	{
		public BarLinkPaintArgs(Utils.Drawing.GraphicsCache cache, ViewInfo.BarLinkViewInfo linkInfo) { Cache = cache; LinkInfo = linkInfo; }
		public Utils.Drawing.GraphicsCache Cache { get; }
		public ViewInfo.BarLinkViewInfo LinkInfo { get; }
	}

	public class BarDrawParameters
	{
		public StringFormat ShortCutStringFormat { get; } = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };
	}

	public static class PaintHelper
	{
		/// <summary>
		/// The vertical argument is ignored and the text is always drawn horizontally, whereas
		/// DevExpress turns the text for vertical bars.
		/// </summary>
		public static void DrawString(Utils.Drawing.GraphicsCache cache, string text, Font font, Brush brush, Rectangle bounds, StringFormat format, bool vertical) => cache.Graphics.DrawString(text, font, brush, bounds, format);
	}

	/// <summary>Draws a bar link; the stand-in's tool strips draw themselves, so painters are kept for the paint style only.</summary>
	public abstract class BarLinkPainter
	{
		protected BarLinkPainter(Styles.BarManagerPaintStyle paintStyle) { PaintStyle = paintStyle; }
		public Styles.BarManagerPaintStyle PaintStyle { get; }
		public BarDrawParameters DrawParameters { get; } = new BarDrawParameters();
		/// <summary>
		/// The body is empty, so no shortcut text is drawn, whereas DevExpress draws the link's
		/// shortcut text.
		/// </summary>
		protected virtual void DrawLinkShortcut(BarLinkPaintArgs e, BarLinkState state) { }
	}
	public class BarButtonLinkPainter : BarLinkPainter { public BarButtonLinkPainter(Styles.BarManagerPaintStyle paintStyle) : base(paintStyle) { } }
	public class BarButtonOffice2003LinkPainter : BarButtonLinkPainter { public BarButtonOffice2003LinkPainter(Styles.BarManagerPaintStyle paintStyle) : base(paintStyle) { } }
	public class BarBaseButtonOffice2003LinkPainter : BarLinkPainter { public BarBaseButtonOffice2003LinkPainter(Styles.BarManagerPaintStyle paintStyle) : base(paintStyle) { } }
}

namespace DevExpress.XtraBars.Styles
{
	public class BarItemInfo
	{
		/// <summary>
		/// Only the name, caption, item type, link type and painter are kept; the image index, view
		/// info type, visibility and drop-down flag are dropped.
		/// </summary>
		public BarItemInfo(string name, string caption, int imageIndex, Type itemType, Type linkType, Type viewInfoType, Painters.BarLinkPainter painter, bool visible, bool hasDropDownButton)
		{ Name = name; Caption = caption; ItemType = itemType; LinkType = linkType; Painter = painter; }
		public string Name { get; }
		public string Caption { get; }
		public Type ItemType { get; }
		public Type LinkType { get; }
		public Painters.BarLinkPainter Painter { get; }
	}

	public class BarItemInfoCollection : List<BarItemInfo>
	{
		public BarItemInfo this[string name] => this.FirstOrDefault(info => info.Name == name);
	}

	/// <summary>A named look of the bars, with the painters it registers per item kind.</summary>
	public abstract class BarManagerPaintStyle
	{
		protected BarManagerPaintStyle(BarManagerPaintStyleCollection collection) { Collection = collection; }
		public BarManagerPaintStyleCollection Collection { get; }
		public abstract string Name { get; }
		public BarItemInfoCollection ItemInfoCollection
		{
			get
			{
				if (items == null) { items = new BarItemInfoCollection(); RegisterItemInfo(); }
				return items;
			}
		}
		BarItemInfoCollection items;
		public virtual Painters.BarButtonLinkPainter CreateButtonItemLinkPainter() => new Painters.BarButtonLinkPainter(this);
		protected virtual void RegisterItemInfo()
		{
			items.Add(new BarItemInfo("BarButtonItem", "Button", 0, typeof(BarButtonItem), typeof(BarItemLink), typeof(ViewInfo.BarBaseButtonLinkViewInfo), CreateButtonItemLinkPainter(), true, false));
			items.Add(new BarItemInfo("BarCheckItem", "Check", 9, typeof(BarCheckItem), typeof(BarCheckItemLink), typeof(ViewInfo.BarBaseButtonLinkViewInfo), new Painters.BarBaseButtonOffice2003LinkPainter(this), true, false));
		}
	}

	public class SkinBarManagerPaintStyle : BarManagerPaintStyle
	{
		public SkinBarManagerPaintStyle(BarManagerPaintStyleCollection collection) : base(collection) { }
		public override string Name => "Skin";
	}

	public class BarManagerPaintStyleCollection : List<BarManagerPaintStyle> { }
}
