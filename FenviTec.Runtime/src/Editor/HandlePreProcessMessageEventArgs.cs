/*
 * Carries a preprocessed window message and the base result, which handlers may overwrite to
 * change what PreProcessMessage returns.
 */
using System;
using System.Windows.Forms;

namespace FenviTec.Runtime.Editor
{
    public class HandlePreProcessMessageEventArgs : EventArgs
    {
        public HandlePreProcessMessageEventArgs(Message msg, bool result)
        {
            Msg = msg;
            Result = result;
        }

        public Message Msg { get; }

        public bool Result { get; set; }
    }
}
