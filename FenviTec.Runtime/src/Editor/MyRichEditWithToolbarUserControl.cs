using System.Windows.Forms;
using FenviTec.Runtime.Configuration;

namespace FenviTec.Runtime.Editor
{
    /// <summary>
    /// The rich-text editor with a toolbar above it, shown when the configuration wants one. The toolbar
    /// appends the text modules of the configuration's information provider to the text.
    /// </summary>
    public class MyRichEditWithToolbarUserControl : MyRichEditWithoutAnyToolbarUserControl
    {
        private readonly ToolStrip _toolbar = new() { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, Visible = false };
        private readonly ToolStripDropDownButton _textModulesButton = new("Text modules");

        public MyRichEditWithToolbarUserControl()
        {
            _toolbar.Items.Add(_textModulesButton);
            _textModulesButton.DropDownOpening += (_, _) => fillTextModules();
            Controls.Add(_toolbar);
        }

        public override void Configure(MyRichEditControlConfiguration configuration)
        {
            base.Configure(configuration);
            _toolbar.Visible = configuration?.WantToolbar ?? false;
        }

        private void fillTextModules()
        {
            _textModulesButton.DropDownItems.Clear();
            var provider = Configuration?.ExternalInformationProvider;
            foreach (var module in provider?.GetTextModules() ?? [])
            {
                _textModulesButton.DropDownItems.Add(module.Name, null, (_, _) =>
                    Editor.Document.InsertHtmlText(Editor.Document.Range.End, provider.ExpandPlaceholders(module.Html)));
            }
        }
    }
}
