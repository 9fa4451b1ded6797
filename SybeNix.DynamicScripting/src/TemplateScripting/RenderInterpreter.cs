/*
 * Renders template text that may contain embedded script by handing it to a lazily created
 * MixInterpreter, giving each render a fresh RenderScope that exposes the current project, user
 * and selected tree object to the script. RenderInterpreter owns the core interpreter and reuses
 * it across renders until disposed, and it also resolves "file" and "base64" includes for it.
 * RenderScope loads translations on demand through ScriptStringResourceController, which reads one
 * JSON file per resources folder and picks a value per key by language code with an "en" fallback.
 * RenderInterpreterLibrary is the helper object reached as "Library" from scripts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.DataProcessing;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.ObjectMetaInformation;
using SybeNix.Runtime.Code.BusinessLogic.Plugins;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Templates.Models;
using SybeNix.Runtime.Code.BusinessLogic.RunHost;
using SybeNix.Runtime.Code.BusinessLogic.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainerAnalysers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEvents;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestHistoryEntries;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Sys;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

using SybeNix.DynamicScripting.Code.Core;
using System.Configuration;
using Ralvenor.VoyagerLibrary.Core.Common;
using ZetaShortPaths;

namespace SybeNix.DynamicScripting.Code.TemplateScripting;

/// <summary>
/// Script-facing context for a single render; RenderInterpreter.Render builds a new instance for
/// every call, so the lazily created library and translation controller live only as long as that
/// render's scope.
/// </summary>
public sealed class RenderScope
{
    private readonly IRenderScopeContextProvider _renderScopeContext;
    private readonly IRenderAdditionalInfoProvider _additionalInfo;

    internal RenderScope(RenderInterpreter parent, IRenderScopeContextProvider renderScopeContext, IRenderAdditionalInfoProvider additionalInfo)
    {
        RenderInterpreter = parent;
        _renderScopeContext = renderScopeContext;
        _additionalInfo = additionalInfo;
    }

    private RenderInterpreterLibrary? _library;
    /// <summary>
    /// Created on first access and then reused for the rest of this scope.
    /// </summary>
    public RenderInterpreterLibrary Library => _library ??= new RenderInterpreterLibrary();

    public Project CurrentProject => RenderInterpreter.Project;
    public User CurrentUser => RenderInterpreter.User;
    /// <summary>
    /// Only the first selected object counts; with an empty selection this and every Current...
    /// property below is null.
    /// </summary>
    public DBObjectBase? CurrentSelectedTreeObject
    {
        get
        {
            var objects = _renderScopeContext.SelectedObjects;
            if (objects.Count > 0)
                return objects[0];
            return null;
        }
    }
    /// <summary>
    /// Each typed accessor is an "as" cast of the selected object, so it is null whenever the
    /// selection is of another type.
    /// </summary>
    public ReqFolder? CurrentReqFolder => CurrentSelectedTreeObject as ReqFolder;
    public ReqDocument? CurrentReqDocument => CurrentSelectedTreeObject as ReqDocument;
    public ReqChapter? CurrentReqChapter => CurrentSelectedTreeObject as ReqChapter;
    public TestPlan? CurrentTestPlan => CurrentSelectedTreeObject as TestPlan;
    public TestContainer? CurrentTestContainer => CurrentSelectedTreeObject as TestContainer;
    public TestUnit? CurrentTestUnit => CurrentSelectedTreeObject as TestUnit;
    public TestCase? CurrentTestCase => CurrentSelectedTreeObject as TestCase;
    public TestRun? CurrentTestRun => CurrentSelectedTreeObject as TestRun;
    public TestEnvironment? CurrentTestEnvironment => CurrentSelectedTreeObject as TestEnvironment;
    public PlannedTestCase? CurrentPlannedTestCase => CurrentSelectedTreeObject as PlannedTestCase;
    public IPlannedTestDescriptions? CurrentPlannedTestDescription => CurrentSelectedTreeObject as IPlannedTestDescriptions;
    public PlannedTestCaseVariant? CurrentPlannedTestCaseVariant => CurrentSelectedTreeObject as PlannedTestCaseVariant;
    public TestCaseVariant? CurrentTestCaseVariant => CurrentSelectedTreeObject as TestCaseVariant;
    public PlannedTestCaseResultItem? CurrentPlannedTestCaseResultItem => CurrentSelectedTreeObject as PlannedTestCaseResultItem;
    public PlannedTestUnit? CurrentPlannedTestUnit => CurrentSelectedTreeObject as PlannedTestUnit;
    public RenderInterpreter RenderInterpreter { get; }
    internal ScriptStringResourceController? StringResourceController { get; private set; }

    /// <summary>
    /// Builds the translation controller on first call from the resources folder and two-letter
    /// language code of the additional-info provider; without a provider or folder it throws, and
    /// later calls reuse the controller.
    /// </summary>
    public string Translate(string key, params object[] args)
    {
        if (StringResourceController == null)
        {
            var resourcesFolderPath = _additionalInfo?.ResourcesFolderPath;
            if (resourcesFolderPath == null)
                throw new Exception();
            StringResourceController = new ScriptStringResourceController(resourcesFolderPath, _additionalInfo?.GetLanguageCode2());
        }
        return StringResourceController.Translate(key, args);
    }

    /// <summary>
    /// Null, empty and whitespace-only text all yield the dash placeholder; the check after Trim is
    /// what catches the whitespace case, e.g. "   " gives "–" while " a " is returned untouched.
    /// </summary>
    public string GetStringOrEmptyPlaceholder(String text)
    {
        if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(text.Trim()))
            return text;
        return "–";
    }

    public string GetDateStringOrEmptyPlaceholder(DateTime date)
    {
        return StaticGetDateStringOrEmptyPlaceholder(date);
    }

    /// <summary>
    /// Static so the date formatting can be used without a scope; dates the SybeNix helper rejects
    /// give "–", others the current culture's short date.
    /// </summary>
    static public string StaticGetDateStringOrEmptyPlaceholder(DateTime date)
    {
        if (!SybeNix.Runtime.Code.Helper.SybeNixDateTimeHelper.IsDateValid(date))
            return "–";
        else
            return date.ToShortDateString();
    }
}

/// <summary>
/// Loads "global.translations.json" from a resources folder into a case-insensitive key-to-text map
/// the first time a translation is needed, and reloads it after CheckForChanges sees a newer write
/// time.
/// </summary>
internal sealed class ScriptStringResourceController
{
    /// <summary>
    /// Shape of the JSON file: each text has a key and a list of dictionaries mapping language
    /// codes to text.
    /// </summary>
    private sealed class TextsInformation
    {
        public string? Version { get; set; }
        public List<TextInformation>? Texts { get; set; }
    }

    private sealed class TextInformation
    {
        public string? Key { get; set; }
        public List<Dictionary<string, string>>? Values { get; set; }
    }

    private string? _languageCode2;
    private readonly FileInfo? _resourcesFilePath;
    private DateTime _lastModified;
    /// <summary>
    /// Set before the file is read, so a missing file counts as loaded and is not looked for again
    /// until CheckForChanges clears the flag.
    /// </summary>
    private bool _didLoad = false;
    private readonly Dictionary<string, string> _texts;

    public ScriptStringResourceController(DirectoryInfo resourcesBaseFolder, String? languageCode2)
    {
        _languageCode2 = languageCode2;
        _resourcesFilePath = resourcesBaseFolder.CombineFile("global.translations.json");
        _texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Does nothing before the first load. Because a missing file leaves _lastModified at its
    /// default, a file that appears later has a differing write time and triggers a reload.
    /// </summary>
    public void CheckForChanges()
    {
        if (!_didLoad)
            return;
        if (_resourcesFilePath.SafeExists())
        {
            _resourcesFilePath?.Refresh();
            if (_lastModified != _resourcesFilePath?.LastWriteTime)
                _didLoad = false; /// will re-load next time
        }
    }

    /// <summary>
    /// Keys that are null or empty are skipped; later entries with the same key overwrite earlier
    /// ones.
    /// </summary>
    private void ensureLoaded()
    {
        if (_didLoad)
            return;
        _didLoad = true;
        if (_resourcesFilePath?.Exists != true)
            return;
        _lastModified = _resourcesFilePath.LastWriteTime;

        TextsInformation? textInformations = Newtonsoft.Json.JsonConvert.DeserializeObject<TextsInformation>(_resourcesFilePath.ReadAllText(Encoding.UTF8));
        var textInformationList = textInformations?.Texts?.Where(text => !string.IsNullOrEmpty(text.Key)) ?? Array.Empty<TextInformation>();
        foreach (var textInformation in textInformationList)
        {
            // Picks the first dictionary that has the language code (the empty string when no code
            // is known), else the first that has "en", and stores that dictionary's first entry's
            // value; e.g. code "fr" with [{"de":"Hallo"},{"en":"Hello"}] stores "Hello".
            var textValues = textInformation.Values?.FirstOrDefault(v => v.ContainsKey(_languageCode2 ?? string.Empty))
                ??  textInformation.Values?.FirstOrDefault(v => v.ContainsKey("en"));
            if (textValues != null)
                _texts[textInformation.Key!] = textValues.First().Value;
        }
    }

    /// <summary>
    /// An unknown key is returned as is, without formatting; a known one is filled with
    /// string.Format, e.g. text "{0} items" with args 3 gives "3 items".
    /// </summary>
    public string Translate(string key, params object[] args)
    {
        ensureLoaded();
        if (!_texts.TryGetValue(key, out var text))
            return key;
        return string.Format(text, args);
    }
}

/// <summary>
/// Front end for rendering template text through a MixInterpreter, acting as its IInterpreterUser
/// to answer include requests.
/// </summary>
public class RenderInterpreter : IInterpreterUser, IDisposable
{
    #region fields

    private MixInterpreter? _coreInterpreter;
    private bool? _disableRenderScripting;

    #endregion

    #region constructor and dispose

    public RenderInterpreter(Project project, User user)
    {
        Project = project;
        User = user;
    }

    #endregion

    #region properties

    /// <summary>
    /// Reads the "disableRenderScripting" app setting once per instance with false as the fallback,
    /// so scripting stays enabled unless the setting turns it off.
    /// </summary>
    private bool IsScriptingEnabled
    {
        get
        {
            if (_disableRenderScripting == null)
            {
                _disableRenderScripting = ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["disableRenderScripting"], false);
            }
            return !_disableRenderScripting.Value;
        }
    }

    public Project Project { get; }
    public User User { get; }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
        doDispose();
        GC.SuppressFinalize(this);
    }

    #endregion

    #region public Methods

    /// <summary>
    /// Emits C# source for two helpers, he (HTML-encodes) and nl2br, and runs it through the
    /// interpreter's include expansion; before the first scripted render no interpreter exists and
    /// the result is empty.
    /// </summary>
    public string GetAdvancedLibrary()
    {
        var sb = new StringBuilder();

        sb.AppendLine($@"public static string he( string s ) {{");
        sb.AppendLine($@"    if(string.IsNullOrEmpty(s)) return s;");
        sb.AppendLine($@"    else return System.Net.WebUtility.HtmlEncode(s);");
        sb.AppendLine($@"}}");

        sb.AppendLine($@"public static string nl2br( string s ) {{");
        sb.AppendLine($@"    if(string.IsNullOrEmpty(s)) return s;");
        sb.AppendLine($@"    var start = s.IndexOf(""<"");");
        sb.AppendLine($@"    var end = s.IndexOf("">"");");
        // Text holding a "<" with a ">" after it is taken as HTML already and left alone, e.g.
        // "a<b>c"; "x > y < z" and plain multi-line text go to FormatMultiLine.
        sb.AppendLine($@"    if(start>=0 && end>start) return s;");
        sb.AppendLine($@"    else return {typeof(HtmlHelper).FullName}.{nameof(HtmlHelper.FormatMultiLine)}(s);");
        sb.AppendLine($@"}}");

        return _coreInterpreter?.ExpandIncludes(sb.ToString()) ?? string.Empty;
    }

    /// <summary>
    /// The include name has host placeholders expanded and is resolved to a full path; "file"
    /// returns the text content, "base64" the raw bytes encoded as Base64, and any other type
    /// throws. A null expansion becomes an empty path, which Path.GetFullPath rejects.
    /// </summary>
    public string OnNeedInclude(string includeType, string includeName)
    {
        if (includeType == "file")
        {
            return UnicodeString.ReadTextFile(new FileInfo(Path.GetFullPath(((IPlaceholdersExpander)Project.Context.Host).ExpandPlaceHolders(includeName) ?? string.Empty)));
        }
        if (includeType == "base64")
        {
            return Convert.ToBase64String(File.ReadAllBytes(Path.GetFullPath(((IPlaceholdersExpander)Project.Context.Host).ExpandPlaceHolders(includeName) ?? string.Empty)));
        }
        throw new Exception(string.Format(Properties.Resources.DynamicScripting_SR_RenderInterpreter_OnNeedInclude_UnknownMacroIncludeType, includeType));
    }

    private FileInfo? _filePathLoadedFrom;
    /// <summary>
    /// One-shot render: the interpreter is disposed as soon as the result is returned.
    /// </summary>
    public static string QuickRender(Project project, User user, FileInfo filePath, IRenderScopeContextProvider renderScopeContext, IRenderAdditionalInfoProvider? additionalInfo = default)
    {
        using var ri = new RenderInterpreter(project, user);
        return ri.Render(filePath, renderScopeContext, additionalInfo);
    }

    ~RenderInterpreter()
    {
        doDispose();
    }

    /// <summary>
    /// Records the file so the core interpreter can be told where the template came from, then
    /// renders its UTF-8 content.
    /// </summary>
    public string Render(FileInfo filePath, IRenderScopeContextProvider renderScopeContext, IRenderAdditionalInfoProvider? additionalInfo = default)
    {
        using (StreamReader sr = new StreamReader(filePath.FullName, Encoding.UTF8))
        {
            _filePathLoadedFrom = filePath;
            return Render(sr.ReadToEnd(), renderScopeContext, additionalInfo);
        }
    }

    /// <summary>
    /// Text without script markers, or any text while scripting is disabled, comes back unchanged
    /// and no interpreter is created.
    /// </summary>
    public string Render(string text, IRenderScopeContextProvider renderScopeContext, IRenderAdditionalInfoProvider? additionalInfo = default)
    {
        if (!MixInterpreter.ContainsScript(text) || !IsScriptingEnabled)
            return text;           ///  we don't need to invoke the render machine if no scripting is there

        // The core interpreter is created once and reused by later renders of this instance.
        CheckInitializeInterpreter();

        if (_coreInterpreter != null)
        {
            // The scope is replaced before the text is set and run, so the script sees this call's
            // selection and additional info rather than a previous call's.
            _coreInterpreter.Scope = new RenderScope(this, renderScopeContext, additionalInfo);
            _coreInterpreter.Scope.StringResourceController?.CheckForChanges();
            _coreInterpreter.SetTextToRun(text);
            _coreInterpreter.FilePathLoadedFrom = _filePathLoadedFrom;

            var result = _coreInterpreter.Run();

            checkFinalizeInterpreter();

            return result;
        }
        return string.Empty;
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Clearing the field after disposing lets both Dispose and the finalizer call this without
    /// disposing twice.
    /// </summary>
    private void doDispose()
    {
        if (_coreInterpreter != null)
        {
            _coreInterpreter.Dispose();
            _coreInterpreter = null;
        }
    }

    private void CheckInitializeInterpreter()
    {
        if (_coreInterpreter == null)
        {
            _coreInterpreter = new MixInterpreter(this);
        }
    }

    private static void checkFinalizeInterpreter()
    {
    }

    #endregion
}

/// <summary>
/// Helper object exposed to scripts under the name "Library", with the same value as its
/// alternative name.
/// </summary>
public class RenderInterpreterLibrary : IScriptObject
{
    public string NameForScript
    {
        get
        {
            return "Library";
        }
    }

    public string AlternativeNameForScript
    {
        get
        {
            return NameForScript;
        }
    }

    public string GetTestString()
    {
        return "Test";
    }
}
