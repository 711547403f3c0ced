// Stand-in for the Cassini web server, which can't be had here: it serves the static files under
// physicalPath at virtualPath through the framework's HttpListener. It runs no ASP.NET pages.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web;

namespace Cassini
{
    public class Server
    {
        private static readonly string[] defaultPages = { "default.htm", "default.html", "index.htm", "index.html" };
        private readonly string _virtualPath;
        private readonly string _physicalPath;
        private readonly HttpListener _listener = new HttpListener();

        public int Port { get; private set; }

        public Server(int port, string virtualPath, string physicalPath, bool requireLocalHostConnect)
        {
            _virtualPath = virtualPath.TrimEnd('/') + "/";
            _physicalPath = physicalPath;
            Port = port != 0 ? port : FreePort();
            _listener.Prefixes.Add("http://" + (requireLocalHostConnect ? "localhost" : "+") + ":" + Port + _virtualPath);
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            var file = FindFile(Uri.UnescapeDataString(context.Request.Url.AbsolutePath));
            if (file == null)
            {
                response.StatusCode = 404;
            }
            else
            {
                response.ContentType = MimeMapping.GetMimeMapping(file);
                var content = File.ReadAllBytes(file);
                response.OutputStream.Write(content, 0, content.Length);
            }
            response.Close();
        }

        private string FindFile(string path)
        {
            var root = Path.GetFullPath(_physicalPath);
            var full = Path.GetFullPath(Path.Combine(root, path.Substring(_virtualPath.Length)));
            if (!full.StartsWith(root))
            {
                return null;
            }
            // A folder that has none of the default pages gives 404 in this stub. Cassini instead
            // answers such a request with a listing of the folder.
            if (Directory.Exists(full))
            {
                full = Array.Find(Array.ConvertAll(defaultPages, page => Path.Combine(full, page)), File.Exists);
            }
            return full != null && File.Exists(full) ? full : null;
        }
    }
}
