using ScintillaNET;
using System;
using System.Windows.Forms;
using FenviTec.Runtime.Configuration;

namespace FenviTec.Runtime.Editor
{
    public class MyScintilla : Scintilla
    {
        /// <summary>
        /// This event is raised when base.PreProcessMessage receives a message
        /// So you can consume the event and prevent Scintilla native control from doing stuff
        /// (it's already handling too much keyboard events)
        /// </summary>
        public event EventHandler<HandlePreProcessMessageEventArgs> HandlePreProcessMessage;

        /// <summary>
        /// Base processing runs first, so handlers see its verdict in Result and may overwrite it;
        /// whatever Result holds after all handlers is what gets returned.
        /// </summary>
        public override bool PreProcessMessage(ref Message msg)
        {
            var result = base.PreProcessMessage(ref msg);
            var args = new HandlePreProcessMessageEventArgs(msg, result);
            HandlePreProcessMessage?.Invoke(this, args);
            return args.Result;
        }
    }
}
