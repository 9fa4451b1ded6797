// Stand-in for the vendor's menus (DevExpress.Web.ASPxMenu, ASPxPopupMenu): items with sub-items rendered as nested
// lists; a click follows the item's URL, runs the client ItemClick handler or posts the item's name back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public class ItemImageProperties
    {
        public string Url { get; set; }
    }

    [ParseChildren(true)]
    public class MenuItem
    {
        public MenuItem() { }

        public MenuItem(string text) => Text = text;

        public MenuItem(string text, string name) : this(text) => Name = name;

        public string Name { get; set; }
        public string Text { get; set; }
        public string NavigateUrl { get; set; }
        public string Target { get; set; }
        /// <summary>
        /// The library shows an item's ToolTip and Image.Url, but this stub never renders either of
        /// them.
        /// </summary>
        public string ToolTip { get; set; }
        public bool BeginGroup { get; set; }
        public bool Visible { get; set; } = true;
        public bool ClientVisible { get; set; } = true;
        public bool ClientEnabled { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public object DataItem { get; set; }
        public ItemImageProperties Image { get; } = new ItemImageProperties();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public MenuItemCollection Items { get; } = new MenuItemCollection();
    }

    public class MenuItemCollection : List<MenuItem>
    {
        public MenuItem Add(string text)
        {
            var item = new MenuItem(text);
            Add(item);
            return item;
        }

        public MenuItem Add(string text, string name)
        {
            var item = new MenuItem(text, name);
            Add(item);
            return item;
        }

        /// <summary>The item of the name, searched through the sub-items too.</summary>
        public MenuItem FindByName(string name)
        {
            foreach (var item in this)
            {
                if (item.Name == name)
                    return item;
                var found = item.Items.FindByName(name);
                if (found != null)
                    return found;
            }

            return null;
        }
    }

    public class MenuItemEventArgs : EventArgs
    {
        public MenuItemEventArgs(MenuItem item) => Item = item;
        public MenuItem Item { get; }
    }

    public delegate void MenuItemEventHandler(object source, MenuItemEventArgs e);

    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxMenu : ASPxWebControl, IPostBackEventHandler
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public MenuItemCollection Items { get; } = new MenuItemCollection();

        /// <summary>
        /// This stub does not read ShowSubMenuShadow, GutterWidth or Orientation, so items always
        /// come out as the same nested lists. In the library, Orientation switches the menu between
        /// horizontal and vertical layout.
        /// </summary>
        public bool ShowSubMenuShadow { get; set; }
        public Unit GutterWidth { get; set; }
        public Orientation Orientation { get; set; }
        public bool AutoPostBack { get; set; }

        public event MenuItemEventHandler ItemClick;

        protected override string ClientType => "Menu";

        protected override void AddClientProperties(IDictionary<string, object> properties)
        {
            properties["postBack"] = Page?.ClientScript.GetPostBackEventReference(this, "__ITEM__");
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-menu");
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer) => renderItems(writer, Items);

        private void renderItems(HtmlTextWriter writer, MenuItemCollection items)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (var item in items.Where(i => i.Visible))
            {
                if (item.BeginGroup)
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-group");
                if (!item.ClientVisible)
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                writer.AddAttribute("data-name", item.Name ?? item.Text ?? string.Empty);
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                if (!string.IsNullOrEmpty(item.NavigateUrl))
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, ResolveClientUrl(item.NavigateUrl));
                if (!string.IsNullOrEmpty(item.Target))
                    writer.AddAttribute(HtmlTextWriterAttribute.Target, item.Target);
                if (!item.Enabled || !item.ClientEnabled)
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-disabled");
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.WriteEncodedText(item.Text ?? string.Empty);
                writer.RenderEndTag();
                if (item.Items.Count > 0)
                    renderItems(writer, item.Items);
                writer.RenderEndTag();
            }

            writer.RenderEndTag();
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            var item = Items.FindByName(eventArgument) ?? Items.FirstOrDefault(i => i.Text == eventArgument);
            if (item != null)
                ItemClick?.Invoke(this, new MenuItemEventArgs(item));
        }
    }

    /// <summary>A menu shown next to an element or at the mouse by the client object's Show methods.</summary>
    public class ASPxPopupMenu : ASPxMenu
    {
        public string PopupElementID { get; set; }
        public PopupVerticalAlign PopupVerticalAlign { get; set; }
        public PopupHorizontalAlign PopupHorizontalAlign { get; set; }
        /// <summary>
        /// PopupAction and both alignments are stored here but never passed to the client. The
        /// library uses them to decide when and where the popup menu appears.
        /// </summary>
        public string PopupAction { get; set; }

        protected override string ClientType => "PopupMenu";

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-popup-menu");
            base.AddAttributesToRender(writer);
        }

        protected override void AddClientProperties(IDictionary<string, object> properties)
        {
            base.AddClientProperties(properties);
            properties["popupElement"] = string.IsNullOrEmpty(PopupElementID) ? null : (NamingContainer?.FindControl(PopupElementID)?.ClientID ?? PopupElementID);
        }
    }
}
