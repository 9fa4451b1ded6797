using System;
using ScintillaNET;

namespace SybeNix.ReportDesigner.ExtendedControls
{
    /// <summary>
    /// The query editor of the report designer: FenviTec.Runtime's syntax-colouring code editor set to SQL, with
    /// its selection and the text a query run takes.
    /// </summary>
    public class ScintillaSyntaxColoringEditorControl : FenviTec.Runtime.Editor.ScintillaSyntaxColoringEditorControl
    {
        public ScintillaSyntaxColoringEditorControl()
            : base("SQL")
        {
            ContentTextChanged += (_, e) => SoruceTextChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raised on every change of the SQL text.
        /// </summary>
        public event EventHandler SoruceTextChanged;

        private Scintilla editor => (Scintilla)EditorControl;

        /// <summary>
        /// Setting it replaces the selection, or inserts at the caret when nothing is selected.
        /// </summary>
        public string SelectedText
        {
            get => editor.SelectedText;
            set => editor.SelectedText = value;
        }

        /// <summary>
        /// The selected part when there is one, so that one statement of several can be run; else the whole text.
        /// </summary>
        public string TextOrSelected => editor.SelectionLength > 0 ? editor.SelectedText : Text;
    }
}
