/*
 * Carries what a message box needs as an exception: the owner window, the text, the icon and a
 * fixed OK button. Code that catches it can show it as a message box. The stored text overrides
 * the base Message.
 */
namespace SybeNix.Main.ErrorHandling
{
    [System.Serializable]
    public class MessageBoxException : System.Exception
    {
        public MessageBoxException(System.Windows.Forms.IWin32Window parent, string message, System.Windows.Forms.MessageBoxIcon icon)
        {
            this.Parent = parent;
            this.Message = message;
            this.Icon = icon;
        }

        /// <summary>
        /// An operation the user cancelled: it ends with no text to show.
        /// </summary>
        public MessageBoxException(System.Windows.Forms.IWin32Window parent)
            : this(parent, string.Empty, System.Windows.Forms.MessageBoxIcon.None)
        {
        }

        public System.Windows.Forms.IWin32Window Parent { get; }
        public override string Message { get; }
        public System.Windows.Forms.MessageBoxIcon Icon { get; }
        /// <summary>
        /// No constructor sets the buttons; this property always returns OK.
        /// </summary>
        public System.Windows.Forms.MessageBoxButtons Buttons { get { return System.Windows.Forms.MessageBoxButtons.OK; } }
    }
}
