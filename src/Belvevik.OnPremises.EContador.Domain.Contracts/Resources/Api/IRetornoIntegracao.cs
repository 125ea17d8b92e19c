/*
 * Declares two readings of one raw API response string with its ComandoIntegracao: a
 * StatusIntegracao and a string.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Resources.Api
{
    public interface IRetornoIntegracao
    {
        StatusIntegracao RetornaSituacao(string retornoApi, ComandoIntegracao comando);
        string RetornaApi(string retornoApi, ComandoIntegracao comando); 
    }
}
