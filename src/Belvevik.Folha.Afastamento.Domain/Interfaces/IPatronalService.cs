/*
 * Both patronal operations read the same PatronalParam.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Patronal;
using Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias;

namespace Belvevik.Folha.Afastamento.Domain.Interfaces
{
    public interface IPatronalService
    {
        AfastamentoInformacao AvosDecimoPerdido(PatronalParam patronalParam);

        PatronalInformacaoViewModel RetornarQtdDiasMes(PatronalParam patronalParam);
    }
}
