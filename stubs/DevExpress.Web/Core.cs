// Stand-in for the vendor's WebForms controls (DevExpress.Web), written from SybeNix.WebMain's callers. The controls are
// System.Web.UI controls rendering plain HTML; each writes a small init script for the client library in
// Scripts/dx.js (control objects by ClientInstanceName, client events, callbacks). Server callbacks use the page's
// own client-callback mechanism (ICallbackEventHandler).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

[assembly: WebResource("DevExpress.Web.Scripts.dx.js", "text/javascript")]

namespace DevExpress.Web
{
    /// <summary>
    /// The client-side event handlers of a control: JavaScript functions "function(s, e) { … }" by event name.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ClientSideEvents
    {
        internal readonly Dictionary<string, string> Handlers = new Dictionary<string, string>();

        private string get(string name) => Handlers.TryGetValue(name, out var value) ? value : string.Empty;
        private void set(string name, string value) => Handlers[name] = value;

        public string Init { get => get(nameof(Init)); set => set(nameof(Init), value); }
        public string Click { get => get(nameof(Click)); set => set(nameof(Click), value); }
        public string ItemClick { get => get(nameof(ItemClick)); set => set(nameof(ItemClick), value); }
        public string CloseUp { get => get(nameof(CloseUp)); set => set(nameof(CloseUp), value); }
        public string PopUp { get => get(nameof(PopUp)); set => set(nameof(PopUp), value); }
        public string BeginCallback { get => get(nameof(BeginCallback)); set => set(nameof(BeginCallback), value); }
        public string EndCallback { get => get(nameof(EndCallback)); set => set(nameof(EndCallback), value); }
        public string CallbackComplete { get => get(nameof(CallbackComplete)); set => set(nameof(CallbackComplete), value); }
        public string CallbackError { get => get(nameof(CallbackError)); set => set(nameof(CallbackError), value); }
        public string ValueChanged { get => get(nameof(ValueChanged)); set => set(nameof(ValueChanged), value); }
        public string SelectedIndexChanged { get => get(nameof(SelectedIndexChanged)); set => set(nameof(SelectedIndexChanged), value); }
        public string CheckedChanged { get => get(nameof(CheckedChanged)); set => set(nameof(CheckedChanged), value); }
        public string KeyDown { get => get(nameof(KeyDown)); set => set(nameof(KeyDown), value); }
        public string LostFocus { get => get(nameof(LostFocus)); set => set(nameof(LostFocus), value); }
        public string GotFocus { get => get(nameof(GotFocus)); set => set(nameof(GotFocus), value); }
        public string FocusedNodeChanged { get => get(nameof(FocusedNodeChanged)); set => set(nameof(FocusedNodeChanged), value); }
        public string NodeDblClick { get => get(nameof(NodeDblClick)); set => set(nameof(NodeDblClick), value); }
        public string FocusedRowChanged { get => get(nameof(FocusedRowChanged)); set => set(nameof(FocusedRowChanged), value); }
        public string RowDblClick { get => get(nameof(RowDblClick)); set => set(nameof(RowDblClick), value); }
        public string SelectionChanged { get => get(nameof(SelectionChanged)); set => set(nameof(SelectionChanged), value); }
        public string CustomizationWindowCloseUp { get => get(nameof(CustomizationWindowCloseUp)); set => set(nameof(CustomizationWindowCloseUp), value); }
        public string ActiveTabChanged { get => get(nameof(ActiveTabChanged)); set => set(nameof(ActiveTabChanged), value); }
        public string Tick { get => get(nameof(Tick)); set => set(nameof(Tick), value); }
        public string FileUploadComplete { get => get(nameof(FileUploadComplete)); set => set(nameof(FileUploadComplete), value); }
        public string TextChanged { get => get(nameof(TextChanged)); set => set(nameof(TextChanged), value); }
        public string Validation { get => get(nameof(Validation)); set => set(nameof(Validation), value); }
        public string PaneResized { get => get(nameof(PaneResized)); set => set(nameof(PaneResized), value); }
    }

    public class CallbackEventArgsBase : EventArgs
    {
        public CallbackEventArgsBase(string parameter) => Parameter = parameter;
        public string Parameter { get; }
    }

    public class CallbackEventArgs : CallbackEventArgsBase
    {
        public CallbackEventArgs(string parameter) : base(parameter) { }
        public string Result { get; set; }
    }

    public delegate void CallbackEventHandler(object source, CallbackEventArgs e);

    public delegate void CallbackEventHandlerBase(object sender, CallbackEventArgsBase e);

    /// <summary>
    /// Base of the controls: client instance name, client visibility and enabled state, custom client
    /// properties (JSProperties, names starting with "cp") and the init script of the client object.
    /// </summary>
    public abstract class ASPxWebControl : WebControl
    {
        private const string ScriptResourceName = "DevExpress.Web.Scripts.dx.js";
        private const string RedirectKey = "DevExpress.Web.RedirectOnCallback";

        /// <summary>
        /// Raised for an exception thrown while a callback was handled; the page's last error is that exception.
        /// </summary>
        public static event EventHandler CallbackError;

        protected ASPxWebControl() : base(HtmlTextWriterTag.Div) { }

        protected ASPxWebControl(HtmlTextWriterTag tag) : base(tag) { }

        public string ClientInstanceName
        {
            get => (string)ViewState[nameof(ClientInstanceName)] ?? string.Empty;
            set => ViewState[nameof(ClientInstanceName)] = value;
        }

        public bool ClientVisible
        {
            get => (bool?)ViewState[nameof(ClientVisible)] ?? true;
            set => ViewState[nameof(ClientVisible)] = value;
        }

        public bool ClientEnabled
        {
            get => (bool?)ViewState[nameof(ClientEnabled)] ?? true;
            set => ViewState[nameof(ClientEnabled)] = value;
        }

        public string Theme { get; set; }

        public bool EnableCallbackAnimation { get; set; }

        public Dictionary<string, object> JSProperties { get; } = new Dictionary<string, object>();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ClientSideEvents ClientSideEvents { get; } = new ClientSideEvents();

        /// <summary>The name of the client class in Scripts/dx.js.</summary>
        protected virtual string ClientType => "Control";

        /// <summary>Client properties beside the JSProperties.</summary>
        protected virtual void AddClientProperties(IDictionary<string, object> properties) { }

        /// <summary>
        /// Registers the client library on the page.
        /// </summary>
        public static void RegisterBaseScript(Page page)
        {
            if (page != null)
                page.ClientScript.RegisterClientScriptResource(typeof(ASPxWebControl), ScriptResourceName);
        }

        /// <summary>
        /// Sends the browser to the URL: at the end of a callback the client library follows it; outside a
        /// callback the response redirects.
        /// </summary>
        public static void RedirectOnCallback(string url)
        {
            var context = HttpContext.Current;
            var resolved = url != null && url.StartsWith("~") ? VirtualPathUtility.ToAbsolute(url) : url;
            if (context.Handler is Page page && page.IsCallback)
            {
                context.Items[RedirectKey] = resolved;
                return;
            }

            context.Response.Redirect(resolved, false);
        }

        /// <summary>
        /// The callback's answer as the client library reads it: the result and, where one was asked for, the
        /// address to go to.
        /// </summary>
        internal static string WrapCallbackResult(object result)
        {
            var redirect = HttpContext.Current?.Items[RedirectKey] as string;
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(new Dictionary<string, object> { ["result"] = result, ["redirect"] = redirect });
        }

        internal static string HandleCallbackError(Exception exception)
        {
            var context = HttpContext.Current;
            context?.AddError(exception);
            try
            {
                CallbackError?.Invoke(null, EventArgs.Empty);
            }
            finally
            {
                context?.ClearError();
            }

            return new JavaScriptSerializer().Serialize(new Dictionary<string, object> { ["error"] = exception.GetBaseException().Message });
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            RegisterBaseScript(Page);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            if (!ClientVisible)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            var id = ID;
            ID = null;
            try
            {
                base.AddAttributesToRender(writer);
            }
            finally
            {
                ID = id;
            }
        }

        public override void RenderControl(HtmlTextWriter writer)
        {
            if (!Visible)
                return;
            base.RenderControl(writer);
            RenderClientObject(writer);
        }

        /// <summary>
        /// The init script of the client object.
        /// </summary>
        protected void RenderClientObject(HtmlTextWriter writer)
        {
            var properties = new Dictionary<string, object>
            {
                ["type"] = ClientType,
                ["id"] = ClientID,
                ["uniqueId"] = UniqueID,
                ["name"] = ClientInstanceName,
                ["visible"] = ClientVisible,
                ["enabled"] = ClientEnabled && Enabled,
                ["events"] = ClientSideEvents.Handlers.Where(h => !string.IsNullOrWhiteSpace(h.Value)).ToDictionary(h => h.Key, h => h.Value),
            };
            foreach (var property in JSProperties)
                properties[property.Key] = property.Value;
            AddClientProperties(properties);
            writer.Write("<script type=\"text/javascript\">dx.create(");
            writer.Write(new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(properties).Replace("</", "<\\/"));
            writer.Write(");</script>");
        }

        internal static string RenderToString(Action<HtmlTextWriter> render)
        {
            var text = new System.IO.StringWriter();
            using (var writer = new HtmlTextWriter(text))
                render(writer);
            return text.ToString();
        }
    }

    /// <summary>
    /// A control whose client object asks the server through a callback (PerformCallback) and whose answer is
    /// the result of <see cref="GetCallbackResult"/>.
    /// </summary>
    public abstract class ASPxCallbackControl : ASPxWebControl, ICallbackEventHandler
    {
        private string _callbackResult;

        protected ASPxCallbackControl() { }

        protected ASPxCallbackControl(HtmlTextWriterTag tag) : base(tag) { }

        void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
        {
            try
            {
                _callbackResult = WrapCallbackResult(HandleCallback(eventArgument));
            }
            catch (Exception exception)
            {
                _callbackResult = HandleCallbackError(exception);
            }
        }

        string ICallbackEventHandler.GetCallbackResult() => _callbackResult;

        /// <summary>
        /// Handles the client's argument and gives the result the client object gets.
        /// </summary>
        protected abstract object HandleCallback(string argument);
    }

}
