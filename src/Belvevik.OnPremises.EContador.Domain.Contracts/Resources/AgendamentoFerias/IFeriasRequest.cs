/*
 * Declares conversions between the IntegracaoFerias entity and API types: one from an
 * ApiFeriasResponse, and two that build requests back toward the API.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.AgendamentoFerias;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.AgendamentoFerias;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Resources.AgendamentoFerias
{
    public interface IFeriasRequest
    {
        IntegracaoFerias ConverterApiParaPerva(ApiFeriasResponse response);
        ApiFeriasConfirmarRequest ConverterPervaParaApi(IntegracaoFerias model);
        /// <summary>
        /// Returns object, so callers get no compile-time shape for this confirmation request.
        /// </summary>
        object ConverterPervaParaApiConfitmarAgendamento(IntegracaoFerias model);
    }
}
