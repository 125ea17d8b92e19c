/*
 * Caches a Keycloak access token for the accounts API in variables the caller owns, passed by ref.
 * RetornaTokenContasKeycloak requests a new token only when the stored expiry has passed or the
 * token is blank, and sets the expiry 60 seconds before the lifetime the server reports.
 */
using Keycloak;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories;
using System;

namespace Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Communications
{
    public class ContasTokenCommunication : IApiContasRepository
    {
        private readonly IAuthenticator _iAuthenticator;

        public ContasTokenCommunication(IAuthenticator iAuthenticator)
        {
            _iAuthenticator = iAuthenticator;
        }

        private string GetContasTokenKeycloak(string url, string user, string password)
        {
            var autenticate = _iAuthenticator.Get(url, user, password);
            return autenticate.AccessToken;
        }


        public int TimeExpireInTokenKeycloak(string url, string user, string password)
        {
            var autenticate = _iAuthenticator.Get(url, user, password);
            return autenticate.ExpiresIn;
        }

        public void RetornaTokenContasKeycloak(string url, string user, string password,
            ref DateTime tempoExpira, ref string sTokenContas)
        {
            // A default DateTime expiry or a token cleared to empty forces a new request. The
            // token and its lifetime come from two separate Get calls.
            if (ConsultaNovoToken(DateTime.Now, tempoExpira) || string.IsNullOrWhiteSpace(sTokenContas))
            {
                sTokenContas = GetContasTokenKeycloak(url, user, password);
                tempoExpira = DateTime.Now.AddSeconds(RetornaQuantidadeDeSegundosTokenExpira(url, user, password));
            }
        }

        public int RetornaQuantidadeDeSegundosTokenExpira(string url, string user, string password)
        {
            // Worked example: ExpiresIn 300 gives 240 seconds. A lifetime under 60 gives a
            // negative value, so the next call refreshes again.
            return TimeExpireInTokenKeycloak(url, user, password) - 60;
        }

        private bool ConsultaNovoToken(DateTime tempoAtual, DateTime tempoExpira)
        {
            return tempoAtual > tempoExpira;
        }
    }
}
