/*
 * Logs every exception that Web API routes to this handler, keyed by the full request URI, and
 * sets no response of its own.
 */
using System;
using System.Web.Http.ExceptionHandling;

namespace Telvorix.Integra.Local.API
{
    public class ApiExceptionHandler : ExceptionHandler
    {
        public override void Handle(ExceptionHandlerContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            Infra.IntegraLogger.Instance.Error(context.Request.RequestUri.AbsoluteUri, context.Exception);
        }
    }
}
