// Stand-in for Microsoft.Owin.Hosting (WebApp.Start) and Microsoft.Owin.Host.HttpListener, which are not served:
// an HttpListener on the URL whose requests run through the middlewares given to app.Use, in order, and end in the
// HttpMessageHandler given by app.UseWebApi (Web API's own System.Web.Http.HttpServer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using global::Owin;

namespace Microsoft.Owin.Hosting
{
    /// <summary>
    /// Start creates the startup class through its parameterless constructor, calls its
    /// Configuration(IAppBuilder) to collect the pipeline, and only then starts listening. Each
    /// request runs the middlewares in the order they were added, then the Web API handler, whose
    /// response is copied back to the listener. Unlike the Katana host, the context here exposes
    /// only the request URI, and the Keep-Alive, Transfer-Encoding and WWW-Authenticate response
    /// headers are dropped. Without a handler from UseWebApi a request gets 500 rather than 404,
    /// and any failure that leaves a request unanswered also ends as a bare 500.
    /// </summary>
    public static class WebApp
    {
        public static IDisposable Start<TStartup>(string url)
        {
            var host = new ListenerHost();
            typeof(TStartup).GetMethod("Configuration", new[] { typeof(IAppBuilder) })
                .Invoke(Activator.CreateInstance(typeof(TStartup)), new object[] { host });
            host.Start(url.EndsWith("/") ? url : url + "/");
            return host;
        }
    }

    internal class ListenerHost : IAppBuilder, IDisposable
    {
        private readonly List<Func<IOwinContext, Func<Task>, Task>> _middlewares = new List<Func<IOwinContext, Func<Task>, Task>>();
        private readonly HttpListener _listener = new HttpListener();
        private HttpMessageInvoker _invoker;

        public IAppBuilder Use(object middleware, params object[] args)
        {
            if (middleware is HttpMessageHandler handler)
                _invoker = new HttpMessageInvoker(handler);
            else
                _middlewares.Add((Func<IOwinContext, Func<Task>, Task>)middleware);
            return this;
        }

        public void Start(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            Task.Run(Listen);
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) when (!_listener.IsListening) { return; }
                catch (HttpListenerException) { continue; }
                Task.Run(() => Handle(context));
            }
        }

        private async Task Handle(HttpListenerContext listenerContext)
        {
            var context = new Context(listenerContext);
            try
            {
                await Invoke(0, context).ConfigureAwait(false);
            }
            catch (Exception) { }
            finally
            {
                // Also when a middleware swallowed the exception: the client must not wait for ever.
                if (!context.Answered)
                    try { listenerContext.Response.StatusCode = 500; } catch (Exception) { }
                try { listenerContext.Response.Close(); } catch (Exception) { }
            }
        }

        private Task Invoke(int index, Context context) =>
            index < _middlewares.Count
                ? _middlewares[index](context, () => Invoke(index + 1, context))
                : Send(context);

        private async Task Send(Context context)
        {
            HttpListenerRequest source = context.Listener.Request;
            var body = new MemoryStream();
            await source.InputStream.CopyToAsync(body).ConfigureAwait(false);
            using (var request = new HttpRequestMessage(new HttpMethod(source.HttpMethod), source.Url) { Content = new ByteArrayContent(body.ToArray()) })
            {
                foreach (string name in source.Headers.AllKeys)
                    if (!request.Headers.TryAddWithoutValidation(name, source.Headers.GetValues(name)))
                        request.Content.Headers.TryAddWithoutValidation(name, source.Headers.GetValues(name));

                using (HttpResponseMessage response = await _invoker.SendAsync(request, CancellationToken.None).ConfigureAwait(false))
                {
                    byte[] content = response.Content == null ? new byte[0] : await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    HttpListenerResponse target = context.Listener.Response;
                    target.StatusCode = (int)response.StatusCode;
                    var headers = response.Content == null ? response.Headers : response.Headers.Concat(response.Content.Headers);
                    foreach (var header in headers.Where(h => !Restricted.Contains(h.Key)))
                        target.Headers.Add(header.Key, string.Join(", ", header.Value));
                    target.ContentType = response.Content?.Headers.ContentType?.ToString();
                    target.ContentLength64 = content.Length;
                    context.Answered = true;
                    await target.OutputStream.WriteAsync(content, 0, content.Length).ConfigureAwait(false);
                }
            }
        }

        private static readonly HashSet<string> Restricted = new HashSet<string>(
            new[] { "Content-Length", "Content-Type", "Transfer-Encoding", "Keep-Alive", "WWW-Authenticate" }, StringComparer.OrdinalIgnoreCase);

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
            _invoker?.Dispose();
        }

        private class Context : IOwinContext, IOwinRequest
        {
            public Context(HttpListenerContext listener) => Listener = listener;
            public HttpListenerContext Listener { get; }
            public bool Answered { get; set; }
            public IOwinRequest Request => this;
            public Uri Uri => Listener.Request.Url;
        }
    }
}
