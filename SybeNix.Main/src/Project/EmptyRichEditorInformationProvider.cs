/*
 * Turns off text modules by overriding the lookup to return an empty array, so no project is
 * queried.
 */
using FenviTec.Runtime.Configuration;

namespace SybeNix.Main.Project;

public class EmptyRichEditorInformationProvider : RichEditorInformationProvider
{
  #region Overrides

  public override TextModuleInfo[] GetTextModules()
  {
    return [];
  }

  #endregion
}
