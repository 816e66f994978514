using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fendavel.RtrAgent.Tests
{
    /// <summary>
    /// A router's web interface on 127.0.0.1: answers the pages it holds, 404 for any other, and
    /// records each request line and the last request body.
    /// </summary>
    sealed class FakeWebRouter : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, string> Pages = new Dictionary<string, string>();
        public readonly List<string> Requests = new List<string>();
        public string LastBody;
        public readonly string Address;

        public FakeWebRouter()
        {
            int port = FreePort();
            Address = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                using (var reader = new StreamReader(context.Request.InputStream))
                    LastBody = reader.ReadToEnd();
                lock (Requests)
                    Requests.Add(context.Request.HttpMethod + " " + context.Request.RawUrl);
                string page;
                if (Pages.TryGetValue(context.Request.RawUrl, out page))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(page);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
