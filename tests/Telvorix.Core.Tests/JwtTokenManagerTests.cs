/*
 * Runs a small HTTP token endpoint on a free loopback port and drives JwtTokenManager against it.
 * Client credentials are fetched once and then cached. An authorization code is exchanged, and
 * after CleanCache the refresh token from the first response is used. The password grant is
 * refused. The endpoint records every request body so tests can count requests and inspect the
 * form fields sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Models;
using Telvorix.Core.Infra.CrossCutting.Security.Jwt;
using Xunit;

namespace Telvorix.Core.Tests
{
    public sealed class TokenEndpoint : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public TokenEndpoint()
        {
            // Binding to port 0 lets the system choose a free port. The probe is stopped so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = $"http://127.0.0.1:{port}/connect/token";
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            // Serve runs in the background and is not awaited.
            Task.Run(Serve);
        }

        public string Address { get; }

        public List<string> Requests { get; } = new List<string>();

        private async Task Serve()
        {
            // Once Dispose closes the listener, GetContextAsync throws, and the catch ends the
            // loop.
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch { return; }

                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                lock (Requests) Requests.Add(body);
                // The Base64 padding is trimmed, so the access token has three dot-separated
                // parts. Its middle part carries the sub and Col claims.
                var payload = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"sub\":\"maquina\",\"Col\":\"42\"}")).TrimEnd('=');
                // The count is read after the body is added, so the first response carries s1 and
                // refresh token r1, and the second carries s2 and r2.
                var json = $"{{\"access_token\":\"h.{payload}.s{Requests.Count}\",\"expires_in\":3600,\"refresh_token\":\"r{Requests.Count}\"}}";
                var bytes = Encoding.UTF8.GetBytes(json);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }

    public class JwtTokenManagerTests
    {
        [Fact]
        public async Task ClientCredentialsTokenIsFetchedOnceThenServedFromCache()
        {
            using (var endpoint = new TokenEndpoint())
            using (var manager = new JwtTokenManager())
            {
                var options = new JwtTokenOptions { Address = endpoint.Address, ClientId = "integra", ClientSecret = "segredo", Scope = "integra", GrantType = JwtTokenGrantType.ClientCredentials };

                var first = await manager.GetToken(options);
                // Served from the cache, so the endpoint still sees only one request.
                var second = await manager.GetToken(options);
                var info = await manager.GetTokenInfo(options);

                Assert.StartsWith("h.", first);
                Assert.Equal(first, second);
                // GetTokenInfo reads the claims from the token's middle part, where Col is "42".
                Assert.True(info.TryGetClaim("Col", out string col));
                Assert.Equal("42", col);
                var request = Assert.Single(endpoint.Requests);
                Assert.Contains("grant_type=client_credentials", request);
                Assert.Contains("client_secret=segredo", request);
            }
        }

        [Fact]
        public async Task AuthorizationCodeIsExchangedAndTheRefreshTokenKeptInTheOptions()
        {
            using (var endpoint = new TokenEndpoint())
            using (var manager = new JwtTokenManager())
            {
                var options = new JwtTokenOptions { Address = endpoint.Address, ClientId = "integra", GrantType = JwtTokenGrantType.AuthorizationCode, AuthorizationCode = "codigo", RedirectUri = "http://127.0.0.1/cb" };

                await manager.GetToken(options);
                // CleanCache drops the cached token. The next GetToken then sends
                // grant_type=refresh_token with r1 from the first response.
                manager.CleanCache(options);
                await manager.GetToken(options);

                Assert.Equal(HttpStatusCode.OK, manager.GetLastStatusCode(options));
                Assert.Contains("grant_type=authorization_code", endpoint.Requests[0]);
                Assert.Contains("code=codigo", endpoint.Requests[0]);
                Assert.Contains("grant_type=refresh_token", endpoint.Requests[1]);
                Assert.Contains("refresh_token=r1", endpoint.Requests[1]);
            }
        }

        [Fact]
        public async Task PasswordGrantIsRefused()
        {
            using (var manager = new JwtTokenManager())
            {
                // No endpoint is started here. The test only expects the password grant to raise
                // InvalidOperationException.
                var options = new JwtTokenOptions { Address = "http://127.0.0.1:9/connect/token", ClientId = "senha", GrantType = JwtTokenGrantType.Password };

                await Assert.ThrowsAsync<InvalidOperationException>(() => manager.GetToken(options));
            }
        }
    }
}
