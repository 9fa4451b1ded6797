using System.Windows.Forms;
using FenviTec.Runtime.Editor;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

public class CodeEditorTests
{
    [Fact]
    public void Keeps_and_returns_its_text_and_reports_changes()
    {
        using var editor = new ScintillaSyntaxColoringEditorControl("SQL");
        var changes = 0;
        editor.ContentTextChanged += (_, _) => changes++;

        editor.Text = "SELECT *\r\nFROM TestCases";

        Assert.Equal("SELECT *\r\nFROM TestCases", editor.Text);
        Assert.Equal(editor.Text, editor.ControlValue);
        Assert.Equal(1, changes);
        Assert.False(editor.IsModified);
    }

    [Fact]
    public void A_read_only_editor_passes_the_flag_to_its_text()
    {
        using var editor = new ScintillaSyntaxColoringEditorControl(false, "html") { ReadOnly = true };
        editor.ControlValue = 42;

        Assert.True(((TextBoxBase)editor.EditorControl).ReadOnly);
        Assert.Equal("42", editor.Text);
    }
}
