using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestCases.ForWizard;

/// <summary>
/// The test result chooser of a result item: a drop-down of the project's test results by their titles, in their order.
/// </summary>
public class TestResultControl : XtraUserControl
{
    private readonly MyComboBoxEdit _comboBox = new() { Dock = DockStyle.Fill };

    public TestResultControl()
    {
        _comboBox.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
        _comboBox.SelectedIndexChanged += (_, e) => SelectedIndexChanged?.Invoke(this, e);
        Controls.Add(_comboBox);
        Height = _comboBox.Height;
    }

    public event EventHandler? SelectedIndexChanged;

    /// <summary>
    /// The chosen result, or null. Setting one first fills the list with the results of its project (or the current one).
    /// </summary>
    public TestResult? Value
    {
        get => (_comboBox.SelectedItem as ImageComboBoxItem)?.Value as TestResult;
        set
        {
            var project = value?.Project ?? MainHost.Current.CurrentProject;
            if (_comboBox.Properties.Items.Count == 0 && project != null) fill(project);
            _comboBox.SelectedIndex = value == null ? -1 : _comboBox.Properties.Items.Cast<ImageComboBoxItem>().ToList().FindIndex(item => Equals(item.Value, value));
        }
    }

    /// <summary>
    /// The width that shows the longest result title beside the drop-down button.
    /// </summary>
    public int RequiredSelectionWidth()
    {
        int widest = _comboBox.Properties.Items.Cast<ImageComboBoxItem>()
            .Select(item => TextRenderer.MeasureText(item.Description ?? string.Empty, Font).Width).DefaultIfEmpty(0).Max();
        return widest + SystemInformation.VerticalScrollBarWidth + Padding.Horizontal + 8;
    }

    private void fill(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
    {
        _comboBox.Properties.Items.BeginUpdate();
        try
        {
            foreach (var result in project.TestResultManager.GetAllTestResults())
                _comboBox.Properties.Items.Add(new ImageComboBoxItem(result.TitleIntelligent, result));
        }
        finally
        {
            _comboBox.Properties.Items.EndUpdate();
        }
    }
}
