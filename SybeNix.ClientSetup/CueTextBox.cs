using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SybeNix.ClientSetup
{
    /// <summary>
    /// Eingabefeld mit dem Text, der angezeigt wird, wenn kein Text im Eingabefeld steht.
    /// </summary>
    [Designer("System.Windows.Forms.Design.TextBoxDesigner, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public class CueTextBox : TextBox
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam,
            [MarshalAs(UnmanagedType.LPWStr)] string lParam);

        private const int EmSetcuebanner = 0x1501;

        private string _mCueText;

        /// <summary>
        /// The text to be shown in the gray box if there's no text in the text box intself.
        /// </summary>
        [Localizable(true)]
        public string CueText
        {
            get { return _mCueText; }
            set
            {
                _mCueText = value;
                // Reading Handle creates the window handle if none exists yet. A wParam of 1 keeps
                // the cue visible while the box has focus, and null clears the cue.
                SendMessage(Handle, EmSetcuebanner, 1, value ?? String.Empty);
            }
        }
    }
}
