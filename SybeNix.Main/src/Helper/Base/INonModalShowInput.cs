/*
 * Holds the result of a non-modal show and raises or relays a cancelable FormClosing event.
 */
using System.ComponentModel;

namespace SybeNix.Main.Helper.Base
{
    public interface INonModalShowInput
    {
        INonModalShowResult Result { get; set; }

        event CancelEventHandler FormClosing;

        void NotifyFormClosing(object sender, CancelEventArgs e);
    }
}
