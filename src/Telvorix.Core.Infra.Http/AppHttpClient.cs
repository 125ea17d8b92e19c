/*
 * Wraps one HttpClient with a five-minute timeout behind IAppHttpClient and releases it once
 * through the standard dispose pattern.
 */
using System;
using System.Net.Http;
using Telvorix.Core.Infra.Http.Contracts;

namespace Telvorix.Core.Infra.Http
{
    public class AppHttpClient : IAppHttpClient, IDisposable
    {
        private bool _disposedValue;

        public HttpClient Instance { get; }

        public AppHttpClient()
        {
            Instance = new HttpClient();
            // Sets a 300-second limit, replacing HttpClient's default timeout of 100 seconds.
            Instance.Timeout = TimeSpan.FromSeconds(300);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    Instance.Dispose();
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }
    }
}
