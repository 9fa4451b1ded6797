using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Runtime.Code.BusinessLogic;

namespace SybeNix.Main.Helper;

/// <summary>
/// Shows the information of an item (its identity, creation and change) read in a property grid, for
/// items whose edit form has no information page of its own, such as a test case's variant.
/// </summary>
public class GenericPropertyInformationForm : ExtendedFormBase
{
    private readonly ExtendedPropertyGridControl _propertyGrid = new() { Dock = DockStyle.Fill };

    private readonly FormBottomPanel _bottom = new();

    public GenericPropertyInformationForm()
    {
        var closeButton = new Button { Text = Properties.Resources.SR_Close, DialogResult = DialogResult.OK };
        _bottom.Controls.Add(closeButton);
        Controls.Add(_propertyGrid);
        Controls.Add(_bottom);
        AcceptButton = closeButton;
        CancelButton = closeButton;
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;
        ClientSize = new Size(500, 400);
        _bottom.Height = _bottom.GetPreferredSize(Size.Empty).Height;
        _bottom.NormalizeFooterLayout();
    }

    /// <summary>Shows the provider's information.</summary>
    public void Initialize(IPropertyGridInformationProvider provider) => BindInformationsToPropertyGrid(provider, _propertyGrid);
}
