// Stand-in for ZetaIpc's client: posts one request text to the IpcServer stand-in on a loopback port and returns its
// response text.
using System.Net;
using System.Text;

namespace ZetaIpc.Runtime.Client
{
    public sealed class IpcClient
    {
        private int _port;
        private int _timeoutMilliseconds;

        public void Initialize(int port, int timeoutMilliseconds = 10000)
        {
            _port = port;
            _timeoutMilliseconds = timeoutMilliseconds;
        }

        /// <summary>The server's response; a request no handler took (or a refused connection) throws a WebException.</summary>
        public string Send(string request)
        {
            var web = (HttpWebRequest)WebRequest.Create($"http://127.0.0.1:{_port}/");
            web.Method = "POST";
            web.Timeout = web.ReadWriteTimeout = _timeoutMilliseconds;
            web.Proxy = null;
            var bytes = Encoding.UTF8.GetBytes(request ?? string.Empty);
            using (var stream = web.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
            using var response = web.GetResponse();
            using var reader = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8);
            return reader.ReadToEnd();
        }
    }
}
