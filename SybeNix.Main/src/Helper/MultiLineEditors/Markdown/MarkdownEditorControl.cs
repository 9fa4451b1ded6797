/*
 * A Markdown-editing memo box that adds formatting commands through its context menu and keyboard
 * shortcuts. The first time the menu opens while editable, it gains an optional text-module
 * submenu (for the category passed to Initialize), Bold, Italic and Link items, and a Preview item
 * that renders the text as HTML in a dialog. OnKeyDown sends keys through doHandleShortcutKey
 * first, and Ctrl+Enter raises WantCloseDialogWithOK and clicks the form's accept button. When the
 * control first finds a DevExpressXtraFormBase host, it sends that form's F1 help to the Markdown
 * help command.
 */
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.General.Base;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using System;
using System.Windows.Forms;
using SybeNix.Main.AppHost;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Main.Helper.MultiLineEditors.Markdown;

public class MarkdownEditorControl : MyMemoEdit, IHtmlOrMarkdownEditor
{
    /// <summary>
    /// Cleared on the first editable menu opening, so the custom items are inserted only once and
    /// later openings add nothing.
    /// </summary>
    private bool _firstTime = true;
    /// <summary>
    /// Set by OnGotFocus and consumed by the next SelectAll call, which it suppresses once.
    /// </summary>
    private bool _gotFocus;
    private bool _formBound;
    /// <summary>
    /// Set through Initialize; null means no text-module submenu is offered.
    /// </summary>
    private TextModuleCategory? _category;

    private enum PasteMode
    {
        Normal,
        Text,
        MsWord,
    }

    private void Properties_BeforeShowMenu(object sender, BeforeShowMenuEventArgs e)
    {
        // Returns before _firstTime is cleared, so a read-only control adds its items the first
        // time the menu opens after it becomes editable.
        if (Properties.ReadOnly)
        {
            return;
        }

        if (_firstTime)
        {
            _firstTime = false;

            if (_category != null)
            {
                // The modules are fetched once and captured by the closures below, so modules
                // added later are not shown.
                HtmlEditorTextModuleCollection tms = new HtmlEditorTextModuleController(MainHost.Current.CurrentProject).GetHtmlEditorTextModulesByCategory(_category.Value);
                if (tms != null && tms.Count > 0)
                {
                    DXSubMenuItem d = new DXSubMenuItem(Resources.TextModules, (o, _) =>
                    {
                        DXSubMenuItem sm = (DXSubMenuItem)o;
                        // Items are added only while the submenu is empty, so running this handler
                        // again does not duplicate them.
                        if (sm.Items.Count <= 0)
                        {
                            tms.ForEach(tm => sm.Items.Add(new DXMenuItem(tm.Name, (_, _) =>
                            {
                                if (Properties.ReadOnly)
                                {
                                    return;
                                }

                                // Inserts the module's Html at the caret (any selection is kept,
                                // not replaced) and puts the caret after it, e.g. caret 5 and a
                                // 12-character Html leave the caret at 17.
                                int selectionStart = SelectionStart;
                                Text = Text.Insert(selectionStart, tm.Html);
                                SelectionStart = selectionStart + tm.Html.Length;
                            })));
                        }
                    });

                    e.Menu.Items.Insert(0, d);
                    // Starts a new group at the item that was first before the submenu was
                    // inserted.
                    if (e.Menu.Items.Count > 1)
                    {
                        e.Menu.Items[1].BeginGroup = true;
                    }
                }
            }

            // Inserts before the last existing item: with 5 items, Bold goes to index 4, Italic to
            // 5, Link to 6, and the former last item moves to 7.
            int offs = e.Menu.Items.Count - 1;

            DXMenuItem mi = new DXMenuItem(MarkdownResources.Bold, (_, _) => ExecuteBold())
            {
                BeginGroup = true
            };
            e.Menu.Items.Insert(offs, mi);

            offs++;
            mi = new DXMenuItem(MarkdownResources.Italic, (_, _) => ExecuteItalic());
            e.Menu.Items.Insert(offs, mi);
            offs++;

            mi = new DXMenuItem(MarkdownResources.Link, (_, _) => ExecuteInsertHyperlink());
            e.Menu.Items.Insert(offs, mi);

            // Preview is appended after every other item, in its own group.
            offs = e.Menu.Items.Count;

            mi = new DXMenuItem(MarkdownResources.Preview, (_, _) =>
            {
                ExecutePreview();
            })
            {
                BeginGroup = true
            };
            e.Menu.Items.Insert(offs, mi);
        }
    }

    public MarkdownEditorControl()
    {
        // Skipped in the designer, so no cue text or menu handler is set there.
        if (!DesignModeHelper.IsDesignMode)
        {
            CueText = Resources.MarkdownCueText;

            Properties.BeforeShowMenu += Properties_BeforeShowMenu;
        }
    }

    protected override void OnGotFocus(EventArgs e)
    {
        _gotFocus = true;

        base.OnGotFocus(e);
    }

    public override void SelectAll()
    {
        // The first SelectAll after the control gains focus is skipped, which keeps the caret
        // where it was; the flag is reset either way, so later calls select everything.
        if (!_gotFocus)
        {
            base.SelectAll();
        }

        _gotFocus = false;
    }

    public string GetRawText(string externalImagesFolderPath, ImagesFolderPathPlaceHolderUsage useImagesFolderPathPlaceHolder, OldImagesDeletion canDeleteOldImages)
    {
        // Only the trimmed editor text is returned; the image-folder arguments do not change the
        // result.
        return Text.Trim();
    }

    void IHtmlOrMarkdownEditor.SetRawText(string text, string externalImagesFolderPath, string externalImagesFolderUrl, ImagesFolderPathPlaceHolderUsage useImagesFolderPathPlaceHolder, OldImagesDeletion canDeleteOldImages)
    {
        Text = text;
    }

    void IHtmlOrMarkdownEditor.Initialize(TextModuleCategory? category)
    {
        _category = category;
    }

    void IHtmlOrMarkdownEditor.ManuallySetFocus()
    {
        Focus();
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Shortcuts are checked before Enter handling, and a handled shortcut never reaches the
        // base control.
        if (doHandleShortcutKey(e, false))
        {
            e.Handled = true;
            return;
        }

        if (e.KeyCode == Keys.Enter)
        {
            if (e != null && e.Control && !e.Alt && !e.Shift)
            {
                closeDialogWithOK();
                return;
            }

            // handleEnterKey returns false, so a plain Enter falls through to the base control.
            if (e != null && !e.Alt && !e.Shift && !e.Control && handleEnterKey())
            {
                return;
            }
        }

        base.OnKeyDown(e);
    }

    public event EventHandler WantCloseDialogWithOK;

    private void closeDialogWithOK()
    {
        // The event is raised first; the accept button is then clicked unless it is a Control that
        // is disabled, and an accept button that is not a Control counts as enabled.
        WantCloseDialogWithOK?.Invoke(this, EventArgs.Empty);

        Form? fc = FindForm();
        if (fc?.AcceptButton != null && (fc.AcceptButton as Control)?.Enabled != false)
        {
            fc.AcceptButton.PerformClick();
        }
    }
    private static bool handleEnterKey()
	{
		return false;
	}

    /// <summary>
    /// The order of checks matters: Ctrl+Shift+V and Ctrl+Shift+K are tested before Ctrl+V and
    /// Ctrl+K, whose tests do not exclude Shift. With onlyCheck true, the method only reports
    /// whether the key is a shortcut and runs nothing.
    /// </summary>
    private bool doHandleShortcutKey(KeyEventArgs e, bool onlyCheck)
    {
        if (e != null && e.KeyCode == Keys.V && e.Control && e.Shift)
        {
            if (!onlyCheck)
            {
                handlePaste(PasteMode.Text);
            }

            return true;
        }

        if (e != null && e.KeyCode == Keys.V && e.Control)
        {
            if (!onlyCheck)
            {
                handlePaste(PasteMode.Normal);
            }

            return true;
        }

        if (e != null && e.KeyCode == Keys.W && e.Control && e.Shift)
        {
            if (!onlyCheck)
            {
                handlePaste(PasteMode.MsWord);
            }

            return true;
        }

        if (e != null && ((e.KeyCode == Keys.I && e.Control) || (e.KeyCode == Keys.K && e.Control && e.Shift)))
        {
            if (!onlyCheck)
            {
                ExecuteItalic();
            }

            return true;
        }

        if (e != null && ((e.KeyCode == Keys.B && e.Control) || (e.KeyCode == Keys.F && e.Control && e.Shift)))
        {
            if (!onlyCheck)
            {
                ExecuteBold();
            }

            return true;
        }

        if (e != null && e.KeyCode == Keys.K && e.Control)
        {
            if (!onlyCheck)
            {
                ExecuteInsertHyperlink();
            }

            return true;
        }

        if (e != null && e.KeyCode == Keys.A && e.Control)
        {
            if (!onlyCheck)
            {
                SelectAll();
            }

            return true;
        }

        if (e != null && e.KeyCode == Keys.P && e.Control)
		{
			if (!onlyCheck)
			{
				ExecutePreview();
            }

			return true;
		}

		// F1 matches with any modifier keys.
		if (e.KeyCode == Keys.F1)
		{
			if (!onlyCheck)
			{
                ShowMarkdownHelp();
            }

			return true;
		}

		return false;
	}

    private void ShowMarkdownHelp()
    {
        MainHost.Current.ExecuteOnlineCommand(@"CmdMarkdownHelp");
    }

	private void ExecutePreview()
    {
		using MarkdownEditorControlPreviewForm fc = new();
        fc.SetText(htmlText);
        fc.ShowDialog(this);
    }

    /// <summary>
    /// Converted again on each access, so the preview always shows the current text.
    /// </summary>
    private string htmlText => MarkdownToHtmlConverter.Convert(Text);

    private void ExecuteInsertHyperlink()
    {
        if (Properties.ReadOnly)
        {
            return;
        }

        string txt = SelectedText?.Trim();
        if (string.IsNullOrEmpty(txt))
        {
            txt = Resources.MarkdownLinkText;
        }

        SelectedText = @"[" + txt + @"](http://example.org)";
    }

    private void ExecuteBold()
    {
        if (Properties.ReadOnly)
        {
            return;
        }

        string txt = SelectedText?.Trim();
        if (string.IsNullOrEmpty(txt))
        {
            txt = Resources.MarkdownBold;
        }

        // Wraps the trimmed selection, or a placeholder, as "**text**", replacing the selection.
        SelectedText = @"**" + txt + @"**";
    }

    private void ExecuteItalic()
    {
        if (Properties.ReadOnly)
        {
            return;
        }

        string txt = SelectedText?.Trim();
        if (string.IsNullOrEmpty(txt))
        {
            txt = Resources.MarkdownItalic;
        }

        // A single asterisk on each side marks italics, e.g. "word" becomes "*word*".
        SelectedText = @"*" + txt + @"*";
    }

    private void handlePaste(PasteMode pasteMode)
    {
    }

    protected override void OnParentChanged(EventArgs e)
    {
        base.OnParentChanged(e);

        // The hosting form may not be found until the control is parented or shown, so binding is
        // attempted on both events.
        checkBindForm();
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);

        checkBindForm();
    }

    private void checkBindForm()
    {
        // _formBound is set only once a DevExpressXtraFormBase is found; other hosts are checked
        // again on later parent or visibility changes.
        if (!_formBound)
        {
            if (FindForm() is DevExpressXtraFormBase fc)
            {
                _formBound = true;

                // Turns off the form's own F1 help so F1 opens the Markdown help through
                // HelpRequested instead.
                fc.AllowF1Help = false;
                fc.HelpRequested += (_, _) =>
                {
					ShowMarkdownHelp();
				};
            }
        }
    }
}
