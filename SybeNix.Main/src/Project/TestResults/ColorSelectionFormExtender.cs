/*
 * Gives the color editor fixed answers: no color schemes, a selectable "no color" option, and
 * unchanged display text and lookup order. Per-user, per-workstation values are kept through
 * PersistanceHelper.
 */
using System.Collections.Generic;
using System.Drawing;
using ZetaColorEditor.Runtime;
using ZetaColorEditor.Runtime.ColorSchemes;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace SybeNix.Main.Project.TestResults;

public class ColorSelectionFormExtender : IExternalColorEditorInformationProvider
{
  #region Overrides

  public IColorScheme[] ColorSchemes => null;

  public bool AllowNoColorSelectable { get; private set; } = true;

  public void FormatDisplayText(Color color, ref string displayText)
  {
  }

  public void AdjustColorSettingLookupOrder(IList<ColorLookupElement> lookupOrder)
  {
  }

  public string RestorePerUserPerWorkstationValue(string name, string fallBackTo)
  {
    // The stored value is converted to a string, and fallBackTo is passed on as the default.
    return ConvertHelper.ToString(PersistanceHelper.RestoreValue(name, fallBackTo));
  }

  public void SavePerUserPerWorkstationValue(string name, string value)
  {
    PersistanceHelper.SaveValue(name, value);
  }

  #endregion
}
