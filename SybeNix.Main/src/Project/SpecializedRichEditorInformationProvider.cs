/*
 * Narrows text modules to the one category given at construction, and falls back to all categories
 * when that category has none.
 */
using FenviTec.Runtime.Configuration;
using SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules;

namespace SybeNix.Main.Project;

public class SpecializedRichEditorInformationProvider : RichEditorInformationProvider
{
  #region Private Fields

  private TextModuleCategory _textModuleCategory;

  #endregion

  #region Construction

  public SpecializedRichEditorInformationProvider(TextModuleCategory textModuleCategory)
  {
    _textModuleCategory = textModuleCategory;
  }

  #endregion

  #region Overrides

  public override TextModuleInfo[]? GetTextModules()
  {
    var result = DoGetTextModules(_textModuleCategory);
    // A null or empty result, such as zero modules in the category, falls back to the base lookup
    // over every category.
    if (result is not { Length: > 0 })
    {
      result = base.GetTextModules();
    }
    return result;
  }

  #endregion
}
