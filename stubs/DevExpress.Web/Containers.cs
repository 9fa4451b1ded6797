// Stand-in for the vendor's containers (DevExpress.Web): panels, callback panels, splitter, tab control, popup window,
// loading panel, hidden field, timer and callback control. Their parts (panes, tabs, contents) are child controls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    /// <summary>A container of controls inside a panel, pane, tab or popup window.</summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class ContentControl : WebControl
    {
        public ContentControl() : base(HtmlTextWriterTag.Div) { }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (ID != null)
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            var id = ID;
            ID = null;
            try { base.AddAttributesToRender(writer); } finally { ID = id; }
        }
    }

    public class PanelContent : ContentControl { }

    public class SplitterContentControl : ContentControl { }

    public class PopupControlContentControl : ContentControl { }

    /// <summary>Children of a container of the given type.</summary>
    public class ChildCollection<T> : IEnumerable<T> where T : Control
    {
        private readonly Control _owner;

        public ChildCollection(Control owner) => _owner = owner;

        private IEnumerable<T> items => _owner.Controls.OfType<T>();

        public int Count => items.Count();

        public T this[int index] => items.ElementAt(index);

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public void Add(T item) => _owner.Controls.Add(item);
    }

    [ParseChildren(false)]
    [PersistChildren(true)]
    public class ASPxPanel : ASPxWebControl
    {
        public ASPxPanel() { }

        public bool ScrollBars { get; set; }

        public ChildCollection<PanelContent> PanelCollection => new ChildCollection<PanelContent>(this);

        protected override string ClientType => "Panel";
    }

    public class ASPxCallbackPanel : ASPxPanel, ICallbackEventHandler
    {
        private string _callbackResult;

        public event CallbackEventHandlerBase Callback;

        public string SettingsLoadingPanel { get; set; }

        public bool HideContentOnCallback { get; set; }

        protected override string ClientType => "CallbackPanel";

        void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
        {
            try
            {
                Callback?.Invoke(this, new CallbackEventArgsBase(eventArgument));
                _callbackResult = WrapCallbackResult(RenderToString(RenderChildren));
            }
            catch (Exception exception)
            {
                _callbackResult = HandleCallbackError(exception);
            }
        }

        string ICallbackEventHandler.GetCallbackResult() => _callbackResult;
    }

    public enum Orientation { Horizontal, Vertical }

    /// <summary>
    /// A pane of a splitter: its content control and its own panes, laid out by the splitter.
    /// </summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class SplitterPane : WebControl
    {
        public SplitterPane() : base(HtmlTextWriterTag.Div) { }

        public string Name { get; set; }
        public Unit Size { get; set; }
        public Unit MinSize { get; set; }
        public Unit MaxSize { get; set; }
        public bool Collapsed { get; set; }
        public bool ShowCollapseBackwardButton { get; set; }
        public bool ShowCollapseForwardButton { get; set; }
        public bool AllowResize { get; set; } = true;
        public bool ShowSeparatorImage { get; set; }
        public string ScrollBars { get; set; }
        public string ContentUrl { get; set; }
        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        public ChildCollection<SplitterPane> Panes => new ChildCollection<SplitterPane>(this);

        public SplitterContentControl ContentCollection => Controls.OfType<SplitterContentControl>().FirstOrDefault();

        internal SplitterPane FindPane(string name)
        {
            foreach (var pane in Panes)
            {
                if (pane.Name == name)
                    return pane;
                var found = pane.FindPane(name);
                if (found != null)
                    return found;
            }

            return null;
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            var parentOrientation = (Parent as ASPxSplitter)?.Orientation ?? (Parent as SplitterPane)?.Orientation ?? Orientation.Horizontal;
            var size = Size.IsEmpty ? null : Size.ToString(CultureInfo.InvariantCulture);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-pane" + (Panes.Count > 0 ? (Orientation == Orientation.Vertical ? " dx-vertical" : " dx-horizontal") : string.Empty));
            if (size != null)
                writer.AddStyleAttribute("flex", "0 0 " + size);
            else
                writer.AddStyleAttribute("flex", "1 1 0");
            if (Collapsed)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            if (!string.IsNullOrEmpty(Name))
                writer.AddAttribute("data-pane", Name);
            base.AddAttributesToRender(writer);
        }
    }

    /// <summary>
    /// Panes side by side (or one above another), each holding a content control or further panes.
    /// </summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class ASPxSplitter : ASPxWebControl
    {
        public Orientation Orientation { get; set; } = Orientation.Horizontal;
        public bool FullscreenMode { get; set; }
        public bool AllowResize { get; set; }
        public bool EnableHierarchyRecreation { get; set; }

        public ChildCollection<SplitterPane> Panes => new ChildCollection<SplitterPane>(this);

        protected override string ClientType => "Splitter";

        public SplitterPane GetPaneByName(string name)
        {
            foreach (var pane in Panes)
            {
                if (pane.Name == name)
                    return pane;
                var found = pane.FindPane(name);
                if (found != null)
                    return found;
            }

            return null;
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-splitter " + (Orientation == Orientation.Vertical ? "dx-vertical" : "dx-horizontal") + (FullscreenMode ? " dx-fullscreen" : string.Empty));
            base.AddAttributesToRender(writer);
        }
    }

    /// <summary>A tab of a page control: its caption and its content.</summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class TabPage : WebControl
    {
        public TabPage() : base(HtmlTextWriterTag.Div) { }

        public string Name { get; set; }
        public string Text { get; set; }

        public bool ClientVisible
        {
            get => (bool?)ViewState[nameof(ClientVisible)] ?? true;
            set => ViewState[nameof(ClientVisible)] = value;
        }

        public int Index => Parent == null ? -1 : Parent.Controls.OfType<TabPage>().ToList().IndexOf(this);

        public ContentControl ContentCollection => Controls.OfType<ContentControl>().FirstOrDefault();

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-tab-page");
            writer.AddAttribute("data-tab", Index.ToString(CultureInfo.InvariantCulture));
            base.AddAttributesToRender(writer);
        }
    }

    public class TabPageCollection : ChildCollection<TabPage>
    {
        public TabPageCollection(Control owner) : base(owner) { }

        public TabPage FindByName(string name) => this.FirstOrDefault(t => t.Name == name);
    }

    [ParseChildren(false)]
    [PersistChildren(true)]
    public class ASPxPageControl : ASPxWebControl, IPostBackDataHandler
    {
        public TabPageCollection TabPages => new TabPageCollection(this);

        public int ActiveTabIndex
        {
            get => (int?)ViewState[nameof(ActiveTabIndex)] ?? 0;
            set => ViewState[nameof(ActiveTabIndex)] = value;
        }

        public TabPage ActiveTabPage
        {
            get => ActiveTabIndex >= 0 && ActiveTabIndex < TabPages.Count ? TabPages[ActiveTabIndex] : null;
            set => ActiveTabIndex = value?.Index ?? 0;
        }

        protected override string ClientType => "PageControl";

        protected override void AddClientProperties(IDictionary<string, object> properties)
        {
            properties["activeTab"] = ActiveTabIndex;
            properties["tabsVisible"] = TabPages.Select(t => t.ClientVisible).ToArray();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page?.RegisterRequiresPostBack(this);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_T");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, ActiveTabIndex.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-tabs");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            foreach (var tab in TabPages.Where(t => t.Visible))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
                writer.AddAttribute("data-tab", tab.Index.ToString(CultureInfo.InvariantCulture));
                writer.AddAttribute(HtmlTextWriterAttribute.Class, tab.Index == ActiveTabIndex ? "dx-tab dx-tab-active" : "dx-tab");
                if (!tab.ClientVisible)
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                writer.RenderBeginTag(HtmlTextWriterTag.Button);
                writer.WriteEncodedText(tab.Text ?? tab.Name ?? string.Empty);
                writer.RenderEndTag();
            }

            writer.RenderEndTag();
            RenderChildren(writer);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (int.TryParse(postCollection[postDataKey], out var index))
                ActiveTabIndex = index;
            return false;
        }

        public void RaisePostDataChangedEvent() { }
    }

    public enum PopupHorizontalAlign { NotSet, LeftSides, RightSides, Center, OutsideLeft, OutsideRight, WindowCenter }

    public enum PopupVerticalAlign { NotSet, Above, Below, TopSides, BottomSides, Middle, WindowCenter }

    public class PopupWindowCallbackArgs : CallbackEventArgsBase
    {
        public PopupWindowCallbackArgs(string parameter) : base(parameter) { }
    }

    public delegate void PopupWindowCallbackEventHandler(object source, PopupWindowCallbackArgs e);

    /// <summary>
    /// A window over the page holding its content control; shown on load or by the client object's Show().
    /// </summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class ASPxPopupControl : ASPxWebControl, ICallbackEventHandler
    {
        private string _callbackResult;

        public string HeaderText { get; set; }
        public bool ShowOnPageLoad { get; set; }
        public bool Modal { get; set; }
        public bool ShowHeader { get; set; } = true;
        public bool ShowCloseButton { get; set; } = true;
        public bool AllowDragging { get; set; }
        public string ContentUrl { get; set; }
        public PopupHorizontalAlign PopupHorizontalAlign { get; set; }
        public PopupVerticalAlign PopupVerticalAlign { get; set; }
        public string PopupElementID { get; set; }
        public string CloseAction { get; set; }

        public event PopupWindowCallbackEventHandler WindowCallback;

        public ChildCollection<PopupControlContentControl> ContentCollection => new ChildCollection<PopupControlContentControl>(this);

        protected override string ClientType => "Popup";

        protected override void AddClientProperties(IDictionary<string, object> properties)
        {
            properties["showOnLoad"] = ShowOnPageLoad;
            properties["modal"] = Modal;
            properties["contentUrl"] = string.IsNullOrEmpty(ContentUrl) ? null : ResolveClientUrl(ContentUrl);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-popup");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (ShowHeader)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-popup-header");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.WriteEncodedText(HeaderText ?? string.Empty);
                if (ShowCloseButton)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-popup-close");
                    writer.RenderBeginTag(HtmlTextWriterTag.Button);
                    writer.Write("&times;");
                    writer.RenderEndTag();
                }

                writer.RenderEndTag();
            }

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-popup-content");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            if (!string.IsNullOrEmpty(ContentUrl))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveClientUrl(ContentUrl));
                writer.RenderBeginTag(HtmlTextWriterTag.Iframe);
                writer.RenderEndTag();
            }

            RenderChildren(writer);
            writer.RenderEndTag();
        }

        void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
        {
            try
            {
                WindowCallback?.Invoke(this, new PopupWindowCallbackArgs(eventArgument));
                _callbackResult = WrapCallbackResult(RenderToString(RenderChildren));
            }
            catch (Exception exception)
            {
                _callbackResult = HandleCallbackError(exception);
            }
        }

        string ICallbackEventHandler.GetCallbackResult() => _callbackResult;
    }

    public class ASPxLoadingPanel : ASPxWebControl
    {
        public string Text { get; set; } = "Loading…";
        public bool Modal { get; set; }
        public string ContainerElementID { get; set; }

        protected override string ClientType => "LoadingPanel";

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-loading");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer) => writer.WriteEncodedText(Text);
    }

    /// <summary>
    /// Named values kept on the page: posted with the form as JSON and readable and writable on the client.
    /// </summary>
    public class ASPxHiddenField : ASPxWebControl, IPostBackDataHandler
    {
        private Dictionary<string, object> _values = new Dictionary<string, object>();

        public ASPxHiddenField() : base(HtmlTextWriterTag.Input) { }

        protected override string ClientType => "HiddenField";

        public object this[string key]
        {
            get => Get(key);
            set => Set(key, value);
        }

        /// <summary>
        /// The values; on a postback read before the posted data is loaded (in Init), the posted values.
        /// </summary>
        private Dictionary<string, object> values
        {
            get
            {
                if (_values.Count == 0 && Page != null && Page.IsPostBack)
                    deserialize(Page.Request.Form[UniqueID]);
                return _values;
            }
        }

        public void Add(string key, object value) => _values[key] = value;
        public void Set(string key, object value) => _values[key] = value;
        public object Get(string key) => values.TryGetValue(key, out var value) ? value : null;
        public bool Contains(string key) => values.ContainsKey(key);
        public bool TryGet(string key, out object value) => values.TryGetValue(key, out value);
        public void Remove(string key) => _values.Remove(key);
        public void Clear() => _values.Clear();
        public int Count => _values.Count;

        protected override object SaveViewState() => new Pair(base.SaveViewState(), serialize());

        protected override void LoadViewState(object savedState)
        {
            var pair = (Pair)savedState;
            base.LoadViewState(pair.First);
            deserialize((string)pair.Second);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page?.RegisterRequiresPostBack(this);
        }

        private string serialize() => new JavaScriptSerializer().Serialize(_values);

        private void deserialize(string json)
        {
            if (!string.IsNullOrEmpty(json))
                _values = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json) ?? new Dictionary<string, object>();
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, serialize());
        }

        protected override void RenderContents(HtmlTextWriter writer) { }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            deserialize(postCollection[postDataKey]);
            return false;
        }

        public void RaisePostDataChangedEvent() { }
    }

    public class ASPxTimer : ASPxWebControl
    {
        public int Interval { get; set; } = 60000;

        public event EventHandler Tick;

        protected override string ClientType => "Timer";

        protected override void AddClientProperties(IDictionary<string, object> properties) => properties["interval"] = Interval;

        internal void OnTick() => Tick?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A callback without markup: the client object's PerformCallback(parameter) raises Callback, whose Result
    /// the client's CallbackComplete handler gets.
    /// </summary>
    public class ASPxCallback : ASPxCallbackControl
    {
        public event CallbackEventHandler Callback;

        protected override string ClientType => "Callback";

        protected override object HandleCallback(string argument)
        {
            var args = new CallbackEventArgs(argument);
            Callback?.Invoke(this, args);
            return args.Result;
        }
    }
}
