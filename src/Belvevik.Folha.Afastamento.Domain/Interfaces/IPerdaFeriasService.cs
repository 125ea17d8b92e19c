/*
 * Computes vacation-period loss from a PerdaFeriasParam.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias;

namespace Belvevik.Folha.Afastamento.Domain.Interfaces
{
    public interface IPerdaFeriasService
    {
        AfastamentoInformacao RetornarPerdaFerias(PerdaFeriasParam perdaFeriasParam);
    }
}
