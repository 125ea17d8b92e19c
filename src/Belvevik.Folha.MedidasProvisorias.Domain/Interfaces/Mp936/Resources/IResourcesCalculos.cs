/*
 * Contract for the avo calculations. One method returns the avo count for the parameters'
 * acquisition period given its suspension rows, and the other returns a
 * DataFeriasAquisicaoViewModel with the period bounds moved past those rows.
 */
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Repositories;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Suspensao;
using System.Collections.Generic;

namespace Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936.Resources
{
    public interface IResourcesCalculos
    {
        int TotalizarAvosSuspensao(ParametrosViewModel parametros, IEnumerable<GpsFunc04ViewModel> periodoTemSuspensao);
        DataFeriasAquisicaoViewModel RetornarNovoPeriodoAquisitivoSuspensao(ParametrosViewModel parametros, IEnumerable<GpsFunc04ViewModel> periodoTemSuspensao);
    }
}
