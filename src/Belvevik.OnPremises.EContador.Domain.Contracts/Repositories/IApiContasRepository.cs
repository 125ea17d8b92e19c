/*
 * Token calls against a Keycloak URL with user and password. RetornaTokenContasKeycloak writes the
 * token and its expiry into the caller's variables through ref.
 */
using System;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories
{
    public interface IApiContasRepository
    {
        int TimeExpireInTokenKeycloak(string url, string user, string password);
        void RetornaTokenContasKeycloak(string url, string user, string password, ref DateTime tempoExpira, ref string sTokenContas);
        int RetornaQuantidadeDeSegundosTokenExpira(string url, string user, string password);
    }
}
