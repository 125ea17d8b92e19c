/*
 * OWIN startup that builds the dependency container and connects it to Web API. It then sets up
 * routing, JSON media types and error logging, and finally mounts Web API. It runs inside
 * WebApp.Start, so AppConfig.Instance.CoreInjector is already set when Program creates ApiService.
 */
using Microsoft.Owin;
using Owin;
using System;
using System.Net.Http.Headers;
using System.Reflection;
using System.Web.Http;
using Telvorix.Core.Infra.CrossCutting.IoC;
using Telvorix.Core.Infra.CrossCutting.IoC.Bus;
using Telvorix.Integra.Local.CrossCutting.IoC;
using Telvorix.Integra.Local.Infra;
using Telvorix.Integra.Local.Infra.Data.Message;
using Telvorix.Integra.Local.Domain.Message.Command;

namespace Telvorix.Integra.Local.API
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            HttpConfiguration config = new HttpConfiguration();
            // Uses Singleton scope. Domain and repository types are taken from the assemblies that
            // contain MessageCommand and MessageRepository. Register points Web API's dependency
            // resolver at the container, so controller constructor arguments come from it.
            AppConfig.Instance.CoreInjector =
                CoreInjector.Init(new CoreInjectorOptions
                {
                    Scope = SimpleInjector.Lifestyle.Singleton,
                    DomainAssemblies = new Assembly[] {
                        typeof(MessageCommand).Assembly
                    },
                    RepositoryAssemblies = new Assembly[]
                    {
                        typeof(MessageRepository).Assembly
                    }
                })
                .AddBus()
                .AddCrossCutting()
                .AddRepository(AppConfig.Instance)
                .AddApplicationService()
                .Register(container => config.DependencyResolver =
                    new SimpleInjector.Integration.WebApi.SimpleInjectorWebApiDependencyResolver(container));

            // For example, a request to api/MessageSend reaches MessageSendController, and the
            // HTTP method chooses the action.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            //Permite enviar mensagem no formato de Json
            //Caso não seja enviado a mensagem virá nula
            config
                .Formatters
                .JsonFormatter
                .SupportedMediaTypes
                .Add(new MediaTypeHeaderValue("text/html"));

            // Replaces Web API's exception handler, so unhandled controller exceptions are logged
            // together with their URI.
            config.Services.Replace(typeof(System.Web.Http.ExceptionHandling.IExceptionHandler), new ApiExceptionHandler());
            // Registered before UseWebApi, so it wraps the whole Web API pipeline. An exception
            // that reaches it is logged and not rethrown.
            app.Use(async (ctx, next) =>
            {
                try
                {
                    await next();
                }
                catch (Exception ex)
                {
                    IntegraLogger.Instance.Error(ctx.Request.Uri.AbsoluteUri, ex);
                }
            });


            // Must come after the middleware above so that the middleware surrounds it.
            app.UseWebApi(config);
        }
    }
}
