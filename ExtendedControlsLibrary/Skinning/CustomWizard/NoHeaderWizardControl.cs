using DevExpress.XtraWizard;

namespace ExtendedControlsLibrary.Skinning.CustomWizard;

/// <summary>
/// A wizard whose pages show no header band.
/// </summary>
public class NoHeaderWizardControl : WizardControl
{
}
