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

        public System.Windows.Forms.IWin32Window Parent { get; }
        /// <summary>
        /// Overridden so the text passed in is reported; the base constructor receives none.
        /// </summary>
        public override string Message { get; }
        public System.Windows.Forms.MessageBoxIcon Icon { get; }
        /// <summary>
        /// Always OK; callers cannot choose other buttons.
        /// </summary>
        public System.Windows.Forms.MessageBoxButtons Buttons { get { return System.Windows.Forms.MessageBoxButtons.OK; } }
    }
}
