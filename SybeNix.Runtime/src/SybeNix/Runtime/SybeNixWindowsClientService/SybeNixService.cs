using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace SybeNix.Runtime.SybeNixWindowsClientService
{
    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void DoWorkCompletedEventHandler(object sender, DoWorkCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    public delegate void SendEMailMessageCompletedEventHandler(object sender, AsyncCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.0.30319.17929")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    public class DoWorkCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal DoWorkCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public string Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return ((string)(results[0]));
            }
        }
    }
}
