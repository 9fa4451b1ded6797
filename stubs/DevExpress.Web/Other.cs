// Stand-in for the vendor's HTML editor, upload control and web chart (DevExpress.Web, DevExpress.XtraCharts.Web).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxHtmlEditor
{
    public class HtmlEditorSettings
    {
        public bool AllowDesignView { get; set; } = true;
        /// <summary>
        /// AllowHtmlView has no effect in this stub, which renders only the editable area. The
        /// library adds an HTML source view when it is true.
        /// </summary>
        public bool AllowHtmlView { get; set; }
        public bool AllowPreview { get; set; }
    }

    /// <summary>
    /// An HTML editor: a content-editable area whose HTML is posted in a hidden field; read-only when only the
    /// preview is allowed.
    /// </summary>
    public class ASPxHtmlEditor : ASPxWebControl, IPostBackDataHandler
    {
        public HtmlEditorSettings Settings { get; } = new HtmlEditorSettings();

        public string Html
        {
            get => (string)ViewState[nameof(Html)] ?? string.Empty;
            set => ViewState[nameof(Html)] = value;
        }

        protected override string ClientType => "HtmlEditor";

        private bool editable => Settings.AllowDesignView && !(Settings.AllowPreview && !Settings.AllowDesignView);

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page?.RegisterRequiresPostBack(this);
        }

        protected override void AddClientProperties(IDictionary<string, object> properties)
        {
            properties["input"] = ClientID + "_H";
            properties["area"] = ClientID + "_A";
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_H");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Html);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            // Written as it is: the writer's indentation would become part of the edited HTML.
            writer.Write("<div id=\"" + ClientID + "_A\" class=\"dx-html-editor\"" + (editable ? " contenteditable=\"true\"" : string.Empty) + ">" + Html + "</div>");
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            var posted = postCollection[postDataKey];
            if (!editable || posted == null || posted == Html)
                return false;
            Html = posted;
            return true;
        }

        public void RaisePostDataChangedEvent() { }
    }
}

namespace DevExpress.Web
{
    public class UploadedFile
    {
        private readonly HttpPostedFile _file;
        private byte[] _bytes;

        internal UploadedFile(HttpPostedFile file) => _file = file;

        public string FileName => Path.GetFileName(_file?.FileName ?? string.Empty);
        public long ContentLength => _file?.ContentLength ?? 0;
        public string ContentType => _file?.ContentType;
        /// <summary>
        /// Here IsValid checks only for a non-empty file. The library's UploadedFile.IsValid also
        /// reflects the control's validation settings, such as size and extension limits.
        /// </summary>
        public bool IsValid => _file != null && _file.ContentLength > 0;
        public Stream FileContent => _file.InputStream;

        public byte[] FileBytes
        {
            get
            {
                if (_bytes == null)
                {
                    using var memory = new MemoryStream();
                    _file.InputStream.Position = 0;
                    _file.InputStream.CopyTo(memory);
                    _bytes = memory.ToArray();
                }

                return _bytes;
            }
        }

        public void SaveAs(string fileName) => _file.SaveAs(fileName);
    }

    public class FilesUploadCompleteEventArgs : EventArgs { }

    public class FileUploadCompleteEventArgs : EventArgs
    {
        public FileUploadCompleteEventArgs(UploadedFile file) => UploadedFile = file;
        public UploadedFile UploadedFile { get; }
        public bool IsValid { get; set; } = true;
        public string CallbackData { get; set; }
        /// <summary>
        /// A handler may set IsValid, CallbackData and ErrorText, but this stub never reads them.
        /// The library reports them back to the client.
        /// </summary>
        public string ErrorText { get; set; }
    }

    /// <summary>
    /// A file input posted with the form (multipart); the files are handed to FilesUploadComplete and
    /// FileUploadComplete on the postback.
    /// </summary>
    public class ASPxUploadControl : ASPxWebControl, IPostBackDataHandler
    {
        private UploadedFile[] _files = new UploadedFile[0];

        public bool ShowUploadButton { get; set; }
        /// <summary>
        /// ShowProgressPanel and UploadMode are ignored here, and the file is always posted with
        /// the form. The library can instead upload in advanced mode and show a progress panel.
        /// </summary>
        public bool ShowProgressPanel { get; set; }
        public string UploadMode { get; set; }

        public UploadedFile[] UploadedFiles => _files;

        public event EventHandler<FilesUploadCompleteEventArgs> FilesUploadComplete;
        public event EventHandler<FileUploadCompleteEventArgs> FileUploadComplete;

        protected override string ClientType => "Upload";

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page?.RegisterRequiresPostBack(this);
            if (Page?.Form != null)
                Page.Form.Enctype = "multipart/form-data";
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_I");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            if (ShowUploadButton)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "submit");
                writer.RenderBeginTag(HtmlTextWriterTag.Button);
                writer.Write("Upload");
                writer.RenderEndTag();
            }
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            var file = Context?.Request.Files[postDataKey];
            // This stub takes only one file per control from the request. The library can accept
            // several files when multi-file selection is enabled.
            _files = file != null && file.ContentLength > 0 ? new[] { new UploadedFile(file) } : new UploadedFile[0];
            return _files.Length > 0;
        }

        public void RaisePostDataChangedEvent()
        {
            foreach (var file in _files)
                FileUploadComplete?.Invoke(this, new FileUploadCompleteEventArgs(file));
            FilesUploadComplete?.Invoke(this, new FilesUploadCompleteEventArgs());
        }
    }
}

namespace DevExpress.XtraCharts
{
    using System.Drawing;
    using DevExpress.Utils;

    public enum ViewType { Pie, Doughnut, Bar, Line }

    public class BorderOptions { public DefaultBoolean Visibility { get; set; } }

    public class SeriesLabel
    {
        public BorderOptions Border { get; } = new BorderOptions();
        public string TextPattern { get; set; } = "{A}";
        public int MaxWidth { get; set; }
    }

    public class SeriesViewBase { }

    public enum FillMode { Empty, Solid, Gradient, Hatch }

    public class FillStyle { public FillMode FillMode { get; set; } }

    public class PieSeriesView : SeriesViewBase
    {
        public FillStyle FillStyle { get; } = new FillStyle();
        public int HoleRadiusPercent { get; set; }
        public bool RuntimeExploding { get; set; }
    }

    public class DoughnutSeriesView : PieSeriesView
    {
        public DoughnutSeriesView() => HoleRadiusPercent = 60;
    }

    public class Series
    {
        public Series() { }

        public Series(string name, ViewType viewType)
        {
            Name = name;
            View = viewType == ViewType.Doughnut ? new DoughnutSeriesView() : new PieSeriesView();
        }

        public string Name { get; set; }
        public SeriesViewBase View { get; set; } = new PieSeriesView();
        public List<SeriesPoint> Points { get; } = new List<SeriesPoint>();
        public DefaultBoolean LabelsVisibility { get; set; }
        public SeriesLabel Label { get; } = new SeriesLabel();
    }

    public class Legend { public DefaultBoolean Visibility { get; set; } }

    public class PaletteEntry
    {
        public PaletteEntry(Color color) => Color = color;
        public PaletteEntry(Color color, Color color2) : this(color) => Color2 = color2;
        public Color Color { get; }
        public Color Color2 { get; }
    }

    public class Palette : List<PaletteEntry>
    {
        public Palette(string name) => Name = name;
        public string Name { get; }
    }

    public class PaletteRepository : Dictionary<string, Palette>
    {
        public void RegisterPalette(Palette palette) => this[palette.Name] = palette;
    }
}

namespace DevExpress.XtraCharts.Web
{
    using System.Drawing;
    using DevExpress.Utils;

    /// <summary>
    /// A chart drawn as SVG: the first series as a pie (or doughnut) with one slice a point, coloured by the
    /// chosen palette or by the point's own colour.
    /// </summary>
    public class WebChartControl : DevExpress.Web.ASPxWebControl
    {
        public List<Series> Series { get; } = new List<Series>();
        /// <summary>
        /// This stub does not draw Legend, BorderOptions or BackColor2. The library draws the
        /// legend and the chart's border and background.
        /// </summary>
        public Legend Legend { get; } = new Legend();
        public BorderOptions BorderOptions { get; } = new BorderOptions();
        public PaletteRepository PaletteRepository { get; } = new PaletteRepository();
        public string PaletteName { get; set; }
        public Color BackColor2 { get; set; }

        protected override string ClientType => "Chart";

        protected override void RenderContents(HtmlTextWriter writer)
        {
            var series = Series.FirstOrDefault();
            var total = series?.Points.Sum(p => p.Values.FirstOrDefault()) ?? 0;
            var size = (int)(Height.IsEmpty ? 200 : Math.Min(Height.Value, Width.IsEmpty ? Height.Value : Width.Value));
            var text = new StringBuilder();
            text.AppendFormat(CultureInfo.InvariantCulture, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{0}\" height=\"{0}\" viewBox=\"-1 -1 2 2\" style=\"transform:rotate(-90deg)\">", size);
            if (total > 0)
            {
                var colors = PaletteName != null && PaletteRepository.TryGetValue(PaletteName, out var palette) ? palette.Select(e => e.Color).ToList() : new List<Color>();
                double start = 0;
                for (var i = 0; i < series.Points.Count; i++)
                {
                    var point = series.Points[i];
                    var fraction = point.Values.FirstOrDefault() / total;
                    var color = !point.Color.IsEmpty ? point.Color : colors.Count > 0 ? colors[i % colors.Count] : Color.FromArgb(70 + 40 * i % 180, 110, 160);
                    var end = start + fraction;
                    var large = fraction > 0.5 ? 1 : 0;
                    if (fraction >= 0.9999)
                        text.AppendFormat(CultureInfo.InvariantCulture, "<circle r=\"1\" fill=\"{0}\"><title>{1}</title></circle>", ColorTranslator.ToHtml(color), HttpUtility.HtmlEncode(point.Argument));
                    else
                        text.AppendFormat(CultureInfo.InvariantCulture, "<path d=\"M {0} {1} A 1 1 0 {2} 1 {3} {4} L 0 0\" fill=\"{5}\"><title>{6}</title></path>",
                            Math.Cos(2 * Math.PI * start), Math.Sin(2 * Math.PI * start), large, Math.Cos(2 * Math.PI * end), Math.Sin(2 * Math.PI * end), ColorTranslator.ToHtml(color), HttpUtility.HtmlEncode(point.Argument));
                    start = end;
                }

                if (series.View is PieSeriesView { HoleRadiusPercent: > 0 } view)
                    text.AppendFormat(CultureInfo.InvariantCulture, "<circle r=\"{0}\" fill=\"white\"/>", view.HoleRadiusPercent / 100.0);
            }

            text.Append("</svg>");
            writer.Write(text.ToString());
        }
    }
}
