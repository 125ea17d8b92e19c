/*
 * Interprets the raw text returned by the user API. RetornaApi turns it into a log message and
 * RetornaSituacao into a StatusIntegracao, each taking the integration command into account. Both
 * treat a null reply as empty, and an empty reply means success in both.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.Api;

namespace Belvevik.OnPremises.EContador.Domain.Resources.Api
{
    public class RetornoIntegracao : IRetornoIntegracao
    {
        public string RetornaApi(string retornoApi, ComandoIntegracao comando)
        {
            retornoApi = retornoApi ?? string.Empty;

            if (retornoApi.Length > 0)
            {
                // The literal text "null" is treated as a validation failure and replaced by a
                // fixed message asking that all fields be checked.
                if (retornoApi == "null")
                {
                    return "Favor verificar se todos os campos foram preenchidos corretamente.";
                }
                else if (ComandoIntegracao.Excluir == comando)
                {
                    // The API text is appended straight after the fixed error sentence, with no
                    // separator between them.
                    return "Erro na exclusão. Favor verificar se todos os campos foram informados corretamente." + retornoApi;
                }
                return retornoApi;
            }
            else
            {
                if (ComandoIntegracao.Excluir == comando)
                {
                    return "Exclusão realizada com sucesso.";
                }
                return "Integração realizada com sucesso.";
            }
        }

        public StatusIntegracao RetornaSituacao(string retornoApi, ComandoIntegracao comando)
        {
            retornoApi = retornoApi ?? string.Empty;
            // "No message available" is mapped to NaoIniciado like an empty reply, although
            // RetornaApi still returns that text unchanged as the message.
            if (retornoApi.Length == 0 || retornoApi == "No message available")
            {
                return StatusIntegracao.NaoIniciado;
            }
            else if (comando == ComandoIntegracao.Alterar)
            {
                return StatusIntegracao.ErroAtualizacao;
            }
            else if (comando == ComandoIntegracao.Excluir)
            {
                return StatusIntegracao.ErroExclusao;
            }
            return StatusIntegracao.ErroInclusao;
        }
    }
}
