/*
 * Contract for reading an employee's occurrence rows for the acquisition period in the parameters,
 * given a suspension code string; zero or more rows come back.
 */
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Repositories;
using System.Collections.Generic;

namespace Belvevik.Folha.MedidasProvisorias.Infra.Data.Interfaces.Repositories
{
    public interface IGpsFunc04Repository
    {
        IEnumerable<GpsFunc04ViewModel> GetFunc04PeriodoAquisitivoInicioFimComSuspensao(ParametrosViewModel parametros,
                                                                                string codigoSuspensao);
    }
}
