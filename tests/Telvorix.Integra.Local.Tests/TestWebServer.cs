/*
 * Stands in for HTTP endpoints in tests. The constructor picks a free loopback port, starts an
 * HttpListener on it and runs Serve in the background. Serve logs each request's path and body
 * into Received and replies with whatever the test's function returns for them.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Telvorix.Integra.Local.Tests
{
    /// <summary>
    /// The maker's identity server and web APIs as a test sees them: an HttpListener on 127.0.0.1 that answers
    /// each path with the test's function and keeps the bodies it was sent.
    /// </summary>
    public sealed class TestWebServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<string, string, string> _answer;

        public TestWebServer(Func<string, string, string> answer)
        {
            _answer = answer;
            // Binding to port 0 makes the OS choose a free port, which is read and then released
            // so the HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = new Uri($"http://127.0.0.1:{port}/");
            _listener.Prefixes.Add(Address.ToString());
            _listener.Start();
            Task.Run(Serve);
        }

        public Uri Address { get; }

        public ConcurrentQueue<string> Received { get; } = new ConcurrentQueue<string>();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once the listener is closed, and any exception ends the
                // loop.
                try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { return; }

                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                // Each entry is the path, a space, then the body, so a test can match both in one
                // string.
                Received.Enqueue(context.Request.Url.AbsolutePath + " " + body);

                // The function gets the path and the body; returning null yields a 404 with an
                // empty body, and any other string a 200 JSON reply.
                var answer = _answer(context.Request.Url.AbsolutePath, body);
                var bytes = Encoding.UTF8.GetBytes(answer ?? string.Empty);
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Closing the listener makes the pending GetContextAsync in Serve fail, which stops the
        /// background loop.
        /// </summary>
        public void Dispose() => _listener.Close();
    }
}
