using System;
using System.Windows.Forms;

namespace SybeNix.ReportDesigner.Code
{
    /// <summary>
    /// Thrown to tell the user something in a plain message box rather than the error window.
    /// </summary>
    [Serializable]
    public class MessageBoxException : Exception
    {
        public MessageBoxException(IWin32Window parent, string message, MessageBoxIcon icon)
            : base(message)
        {
            Parent = parent;
            Icon = icon;
        }

        public IWin32Window Parent { get; }

        public MessageBoxIcon Icon { get; }

        public MessageBoxButtons Buttons => MessageBoxButtons.OK;
    }
}
