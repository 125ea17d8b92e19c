/*
 * Contract for the service steps around the suspension calculation. It has two yes/no checks on
 * the parameters, one of which also takes an event code string, a method that loads suspension
 * rows for the parameters, and a method that turns parameters and rows into a SuspensaoViewModel.
 */
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Repositories;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Suspensao;
using System.Collections.Generic;

namespace Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936.Services
{
    public interface IServicesMedidaProvisoria936
    {
        bool RetornarDesconsideraPeriodoSuspensao(ParametrosViewModel parametros);

        bool RetornarConsiderarCodigoSuspensao(ParametrosViewModel parametros,
                                               string eventoCodigoSuspensao);

        /// <summary>
        /// Takes rows in the same GpsFunc04ViewModel shape that RetornarAfastamentoSuspensao
        /// returns, so its output can be passed straight in.
        /// </summary>
        SuspensaoViewModel RetornarSuspensaoViewModel(
            ParametrosViewModel parametros,
            IEnumerable<GpsFunc04ViewModel> periodoTemSuspensao);

        IEnumerable<GpsFunc04ViewModel> RetornarAfastamentoSuspensao(ParametrosViewModel parametros);
    }
}
