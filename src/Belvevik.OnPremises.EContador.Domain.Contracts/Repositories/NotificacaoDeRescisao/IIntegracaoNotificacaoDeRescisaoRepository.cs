/*
 * Local store for termination notifications. SalvarNotificacao takes the API response type
 * directly, and notifications can also be listed or removed by company and employee codes.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.NotificacaoDeRecisao;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.NotificacaoDeRecisao;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.NotificacaoDeRescisao
{
    public interface IIntegracaoNotificacaoDeRescisaoRepository
    {
        IEnumerable<IntegracaoNotificacaoDeRescisao> GetNotificacaoDeRescisao();

        void SalvarNotificacao(ApiNotificacaoDeRescisaoResponse notificacao);

        bool Remover(string empresaCodigo, string funcionarioCodigo);
    }
}
