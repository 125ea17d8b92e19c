/*
 * Downloads termination notifications for a CRM code and CNPJ as API response objects.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.NotificacaoDeRecisao;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.NotificacaoDeRescisao
{
    public interface IApiNotificacaoDeRescisaoRepository
    {
        IEnumerable<ApiNotificacaoDeRescisaoResponse> BaixarNotificacaoDeRecissao(string codigoCrm, string cnpj);
    }
}
