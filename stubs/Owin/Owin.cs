// Stand-in for the Owin package (Owin.IAppBuilder) and the app.Use / app.UseWebApi extensions
// (Microsoft.Owin, Microsoft.AspNet.WebApi.Owin), which are not served: only the members 019 calls.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Owin;

namespace Owin
{
    public interface IAppBuilder
    {
        /// <summary>Adds a middleware (<c>Func&lt;IOwinContext, Func&lt;Task&gt;, Task&gt;</c>) or the closing handler (<c>HttpMessageHandler</c>).</summary>
        IAppBuilder Use(object middleware, params object[] args);
    }

    public static class AppBuilderUseExtensions
    {
        public static IAppBuilder Use(this IAppBuilder app, Func<IOwinContext, Func<Task>, Task> handler) => app.Use((object)handler);
    }

    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration) => app.Use(new HttpServer(configuration));
    }
}

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        IOwinRequest Request { get; }
    }

    public interface IOwinRequest
    {
        Uri Uri { get; }
    }
}
