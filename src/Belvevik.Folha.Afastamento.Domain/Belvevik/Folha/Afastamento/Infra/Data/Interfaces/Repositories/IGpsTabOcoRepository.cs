/*
 * Answers yes or no questions about an occurrence code, found through the two directory paths.
 */
namespace Belvevik.Folha.Afastamento.Infra.Data.Interfaces.Repositories
{
    public interface IGpsTabOcoRepository
    {
        /// <summary>
        /// Takes only the code and no dates, so the answer cannot vary by period.
        /// </summary>
        bool RetornarConsideraOcorrencia(string codigo);

        bool RetonarOcorrenciaAuxilioSeguro(string codigo);

        string DiretorioGps { get; set; }

        string DiretorioTemplate { get; set; }
    }
}
