using System;
using System.Linq;
using FenviTec.Runtime.Configuration;
using SybeNix.Main.AppHost;
using SybeNix.Main.TemporaryFiles;
using SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace SybeNix.Main.Project;

/// <summary>
/// Provider of external informations (or: content customizer).
/// </summary>
/// <remarks>
/// <para>
/// This <see cref="IExternalInformationProvider"/> implementation customizes the
/// behaviour of the html editor window.
/// </para>
/// </remarks>
public class RichEditorInformationProvider : IExternalInformationProvider
{
  #region Singleton

  /// <summary>
  /// Lazy creation defers construction until first use and, by default, creates exactly one
  /// instance even with concurrent callers.
  /// </summary>
  private static readonly Lazy<RichEditorInformationProvider> CurrentInstance = new(() => new RichEditorInformationProvider());

  public static RichEditorInformationProvider Current => CurrentInstance.Value;

  #endregion

  #region Overrides

  public string RestorePerUserPerWorkstationValue(string name, string fallBackTo)
  {
    return ConvertHelper.ToString(PersistanceHelper.RestoreValue(name, fallBackTo));
  }

  /// <summary>
  /// Virtual so derived providers can narrow the set by category; the base returns modules of every
  /// category.
  /// </summary>
  public virtual TextModuleInfo[]? GetTextModules()
  {
    return DoGetTextModules(TextModuleCategory.Any);
  }

  #endregion

  /// <summary>
  /// Expands the placeholders. Works same as in Lua scripts and same as in HTML editor.
  /// e.g. "Hallo &lt;%xyz%&gt;" -> "Hallo world"
  /// </summary>
  /// <param name="text">The text to expand placeholders for.</param>
  /// <returns>Expanded placeholders.</returns>
  public string ExpandPlaceholders(string text)
  {
    // Null, empty and whitespace-only text is returned unchanged, so no current project is needed
    // for it.
    if (string.IsNullOrWhiteSpace(text))
    {
      return text;
    }

    // Requires an open project with loaded settings; the null-forgiving operators only silence the
    // compiler, and a missing project throws here.
    text = MainHost.Current.CurrentProject!.Settings!.ExpandTinyPlaceholders(text, null);

    return text;
  }

  /// <summary>
  /// Remembers the temporary file to delete upon exit.
  /// </summary>
  /// <param name="filePath">The file path.</param>
  public void RememberTemporaryFileToDeleteUponExit(string filePath)
  {
    // The second argument is passed as false for every file remembered through this provider.
    TemporaryFileManager.Instance.Remember(filePath, false);
  }

  /// <summary>
  /// Saves the per user per workstation value.
  /// </summary>
  /// <param name="name">The name.</param>
  /// <param name="value">The value.</param>
  public void SavePerUserPerWorkstationValue(string name, string value)
  {
    PersistanceHelper.SaveValue(name, value);
  }

  /// <summary>
  /// Builds a new controller on each call, so results reflect the project's current modules; only
  /// name and HTML are copied into the editor's type.
  /// </summary>
  protected TextModuleInfo[] DoGetTextModules(TextModuleCategory category)
  {
    var controller = new HtmlEditorTextModuleController(MainHost.Current.CurrentProject!);
    var textModules = controller.GetHtmlEditorTextModulesByCategory(category);

    return textModules.Select(module => new TextModuleInfo { Name = module.Name, Html = module.Html }).ToArray();
  }
}
