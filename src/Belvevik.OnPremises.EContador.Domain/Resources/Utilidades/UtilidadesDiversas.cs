/*
 * Helpers that delete a temporary integration file only when its status is Sucesso, and check that
 * a due date was actually set.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.Utilidades;
using System;
using System.IO;

namespace Belvevik.OnPremises.EContador.Domain.Resources.Utilidades
{
    public class UtilidadesDiversas : IUtilidadesDiversas
    {
        public void ExclusaoArquivoIntegracaoTemporario(StatusIntegracao statusIntegracao, string caminhoArquivo)
        {
            if(StatusIntegracao.Sucesso == statusIntegracao)
                File.Delete(caminhoArquivo);
        }

        public bool ValidarDataPropriedadesDocumento(DateTime vencimento)
        {
            // default(DateTime) falls in year 1, so any date in that year counts as unset.
            if(vencimento.Year == 1)
            {
                return false;
            }

            return true;
        }
    }
}
