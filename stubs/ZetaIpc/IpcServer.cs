// Stand-in for ZetaIpc's server: a loopback HTTP listener on a free port; each POSTed text is one request,
// handed to ReceivedRequest, and the handler's Response is sent back.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ZetaIpc.Runtime.Server
{
    public sealed class ReceivedRequestEventArgs : EventArgs
    {
        public ReceivedRequestEventArgs(string request) => Request = request;
        public string Request { get; }
        public string Response { get; set; }
        public bool Handled { get; set; }
    }

    public sealed class IpcServer : IDisposable
    {
        private HttpListener _listener;

        public int Port { get; private set; }

        public event EventHandler<ReceivedRequestEventArgs> ReceivedRequest;

        /// <summary>Listens on a free loopback port.</summary>
        public void Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            _listener.BeginGetContext(onContext, null);
        }

        private void onContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try { context = _listener.EndGetContext(ar); }
            catch (Exception) { return; }
            _listener.BeginGetContext(onContext, null);
            using (context.Response)
            {
                string request;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) request = reader.ReadToEnd();
                var args = new ReceivedRequestEventArgs(request);
                ReceivedRequest?.Invoke(this, args);
                var bytes = Encoding.UTF8.GetBytes(args.Handled ? args.Response ?? string.Empty : string.Empty);
                context.Response.StatusCode = args.Handled ? 200 : 404;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }

        public void Stop()
        {
            if (_listener == null) return;
            _listener.Close();
            _listener = null;
        }

        public void Dispose() => Stop();
    }
}
