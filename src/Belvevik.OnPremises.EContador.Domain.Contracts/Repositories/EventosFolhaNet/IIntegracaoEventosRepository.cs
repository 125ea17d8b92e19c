/*
 * Lists payroll events to integrate and sets the StatusIntegracao of one event by id, returning a
 * bool.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.EventosFolhaNet
{
    public interface IIntegracaoEventosRepository
    {
        IEnumerable<IntegracaoEventos> RetornaIntegracoes();

        bool Atualizar(StatusIntegracao situacaoId, int eventoId);
    }
}
