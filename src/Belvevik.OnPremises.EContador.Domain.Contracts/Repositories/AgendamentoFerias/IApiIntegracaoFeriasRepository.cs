/*
 * Contract for the remote vacation API, with each call scoped by CRM code and CNPJ. It downloads
 * schedules, confirms a schedule (with an untyped request) or a vacation, and has one method that
 * annuls, cancels or deletes by id according to a FeriasComandos value.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.AgendamentoFerias;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.AgendamentoFerias
{
    public interface IApiIntegracaoFeriasRepository
    {
        IEnumerable<ApiFeriasResponse> BaixarAgendamentos(string codigoCrm, string cnpj);

        ApiFeriasResponse ConfirmarAgendamento(string codigoCrm, string cnpj, object apiRequest);
        ApiFeriasResponse ConfirmarFerias(string codigoCrm, string cnpj, ApiFeriasConfirmarRequest apiRequest);
        ApiFeriasResponse AnularCancelarExcluirFerias(string codigoCrm, string cnpj, int id, FeriasComandos comando);
    }
}
