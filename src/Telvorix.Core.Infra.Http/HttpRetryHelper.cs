/*
 * Runs synchronous HTTP work under Polly wait-and-retry policies, making up to three retries after
 * pauses of 1, 2 and 3 seconds.
 */
using Polly.Extensions.Http;
using Polly;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Telvorix.Core.Infra.Http
{
    public static class HttpRetryHelper
    {
        private static readonly IEnumerable<TimeSpan> _sleepDurations = new[]
        {
            TimeSpan.FromSeconds(1),
            TimeSpan.FromSeconds(2),
            TimeSpan.FromSeconds(3)
        };

        public static HttpResponseMessage Execute(Func<HttpResponseMessage> action)
        {
            // Retries on HttpRequestException, 5xx or 408 responses; once retries run out, the
            // last response is returned or the exception is rethrown.
            var retry = HttpPolicyExtensions
                .HandleTransientHttpError()
                .WaitAndRetry(sleepDurations: _sleepDurations, onRetry: OnRetry);

            return retry.Execute(() => action());
        }

        public static TResult Execute<TResult>(Func<TResult> action)
        {
            // Only HttpRequestException triggers a retry here, and any returned value passes
            // through unchanged.
            var retry = Policy
                .Handle<HttpRequestException>()
                .WaitAndRetry(sleepDurations: _sleepDurations, onRetry: OnRetry);

            return retry.Execute(action);
        }

        private static void OnRetry(DelegateResult<HttpResponseMessage> result, TimeSpan time, int count, Context context)
        {
        }

        private static void OnRetry(Exception ex, TimeSpan time, int count, Context context)
        {
        }
    }
}
