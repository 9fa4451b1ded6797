using DevExpress.XtraEditors;

namespace SybeNix.Main.Helper.ExtendedControl
{
    /// <summary>
    /// A list box that draws no dotted focus rectangle around the focused item; the selection alone shows it.
    /// </summary>
    public class ListBoxWithoutFocusRectangle : BaseListBoxControl
    {
        public ListBoxWithoutFocusRectangle() : base(new NoFocusCuesListBox())
        {
        }

        private sealed class NoFocusCuesListBox : ListBox
        {
            protected override bool ShowFocusCues => false;
        }
    }
}
