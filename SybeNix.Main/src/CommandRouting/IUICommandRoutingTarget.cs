/*
 * A participant in UI command routing: it exposes a control to observe, reports through a ref flag
 * whether a command is enabled, executes commands, and refreshes its UI.
 */
using System.Windows.Forms;

namespace SybeNix.Main.CommandRouting
{
    public interface IUICommandRoutingTarget
    {
        Control ObservableControl { get; }

        UICommandResultInformation CheckCommandEnabled(
            ref bool isEnabled,
            UICommand command,
            UICommandEventArgs args);

        UICommandResultInformation ExecuteCommand(
            UICommand command,
            UICommandEventArgs args);

        void UpdateUI();
    }
}
