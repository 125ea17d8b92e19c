/*
 * Runs database work under a Polly policy that retries only on DbException, waiting 1, 2 and then
 * 3 seconds between tries, so an action runs at most four times; each retry writes the exception
 * message to the console.
 */
using Polly;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Helper
{
    public static class SqlRetryHelper
    {
        private static readonly IEnumerable<TimeSpan> SleepDurations = new[]
        {
            TimeSpan.FromSeconds(1),
            TimeSpan.FromSeconds(2),
            TimeSpan.FromSeconds(3),
        };

        public static void Execute(Action action)
        {
            Policy
                .Handle<DbException>()
                .WaitAndRetry(SleepDurations, OnRetry)
                .Execute(action);
        }

        public static TResult ExecuteAndCapture<TResult>(Func<TResult> action)
        {
            var result = Policy
                .Handle<DbException>()
                .WaitAndRetry(SleepDurations, OnRetry)
                .ExecuteAndCapture(action);

            // A run that still fails after the last retry is rethrown to the caller instead of
            // being returned as a captured outcome.
            switch (result.Outcome)
            {
                case OutcomeType.Failure:
                    throw result.FinalException;
                default:
                    return result.Result;
            }
        }

        private static void OnRetry(
            Exception ex,
            TimeSpan time,
            int count,
            Context context) =>
                Console.Write(ex.Message);
    }
}
