using DevExpress.XtraBars;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;

/// <summary>
/// Beschreibt den Kontext, in dem die TreeItemHolder verwendet werden.
/// </summary>
public class TreeItemHolderContext
{
    public TreeItemHolderContext(BarManager barManager)
    {
        // Everything defaults to enabled except the additional columns and the dependency check,
        // which start switched off.
        BarManager = barManager;
        AllowPopupMenus = true;
        AllowDoubleClick = true;
        DisplayTestCases = true;
        DisplayTestContainerChildren = true;
        DisplayTestPlanChildren = true;
        DisplayTestCaseVariants = true;
        DisplayReqChapters = true;
        ShowAdditionalColumns = false;
    }

    #region Properties

    /// <summary>
    /// Hält alle zugrundeliegenden BarManager
    /// </summary>
    public BarManager BarManager { get; }

    /// <summary>
    /// Steuert, ob Popup-Menüs zugelassen werden sollen.
    /// </summary>
    public bool AllowPopupMenus { get; set; }

    /// <summary>
    /// Steuert, ob Doppelklicks zugelassen werden sollen.
    /// </summary>
    public bool AllowDoubleClick { get; set; }

    /// <summary>
    /// Steuert, ob der Tree vorausgewählte Eigenschaften zeigt.
    /// Beeinflusst zum Beispiel die Anzeige des Requirement-Element Knotens.
    /// </summary>
    public object? Tag { get; set; } = null;

    /// <summary>
    /// Gibt an, ob Testfälle angezeigt werden sollen.
    /// </summary>
    public bool DisplayTestCases { get; set; }

    /// <summary>
    /// Gibt an, ob Testfall-Varianten angezeigt werden sollen.
    /// </summary>
    public bool DisplayTestCaseVariants { get; set; }

    /// <summary>
    /// Gibt an, ob Testpläne Kind-Elemente verwalten können.
    /// </summary>
    public bool DisplayTestPlanChildren { get; set; }

    /// <summary>
    /// Gibt an, ob Testcontainer und -units verwendet werden dürfen.
    /// </summary>
    public bool DisplayTestContainerChildren { get; set; }

    /// <summary>
    /// Gibt an, ob Requirement-Chapter verwendet werden dürfen.
    /// </summary>
    public bool DisplayReqChapters { get; set; }

    /// <summary>
    /// Gibt an, ob ggf. zusätzliche Spalten angezeigt werden sollen.
    /// </summary>
    public bool ShowAdditionalColumns { get; set; }

    /// <summary>
    /// Gibt an, ob die Ausführbarkeit von TestCases geprüft und angezeigt werden soll.
    /// CheckDependenciesTestCaseId lässt sich diese folgendermaßen auslösen:
    ///     CheckDependenciesTestCaseId = -1 --> Abhängigkeit von allen TestCases wird angezeigt.
    ///     CheckDependenciesTestCaseId &lt; -1 --> Abhängigkeit aller TestCases von der eigenen TestCaseId (wird fürs Delete gebraucht)
    /// </summary>
    public bool CheckDependencies { get; set; }

    /// <summary>
    /// Gibt die Id des TestCases an von denen die Ausführbarkeit geprüft werden soll.
    /// </summary>
    public int CheckDependenciesTestCaseId { get; set; }

    #endregion Properties

    #region tree popup menu - Events

    /// <summary>
    /// Ereignis wird von den TreeNodes geworfen, wenn ein Popup-Menü benötigt wird
    /// </summary>
    public event EventHandler<NeedPopupMenuEventArgs>? NeedPopupMenu;

    /// <summary>
    /// Internal entry point so that the tree nodes can raise the event without being able to
    /// override its dispatch.
    /// </summary>
    internal void NotifyNeedPopupMenu(NeedPopupMenuEventArgs e)
    {
        OnNeedPopupMenu(e);
    }

    protected virtual void OnNeedPopupMenu(NeedPopupMenuEventArgs e)
    {
        // With no subscriber no menu is requested and the event args stay unchanged.
        NeedPopupMenu?.Invoke(this, e);
    }

    #endregion tree popup menu - Events

} //class TreeItemHolderContext
