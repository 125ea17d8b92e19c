/*
 * Declares two helpers: removing a temporary integration file given a StatusIntegracao, and
 * checking a document's due date.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using System;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Resources.Utilidades
{
    public interface IUtilidadesDiversas
    {
        void ExclusaoArquivoIntegracaoTemporario(StatusIntegracao statusIntegracao, string caminhoArquivo);
        bool ValidarDataPropriedadesDocumento(DateTime vencimento);
    }

}
