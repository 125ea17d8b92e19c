using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Suspensao;

namespace Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936
{
    /// <summary>
    /// Build a ParametrosViewModel with RetornarParametros first, then pass it to the other two
    /// methods.
    /// </summary>
    public interface IInformacaoMedidaProvisoria936
    {
        /// <summary>
        ///     RetornarFuncionarioSuspenso
        /// </summary>
        /// <param name="parametros"></param>
        /// <returns></returns>
        SuspensaoViewModel RetornarFuncionarioSuspenso(ParametrosViewModel parametros);

        /// <summary>
        ///     PossuiSuspensao
        /// </summary>
        /// <param name="parametros"></param>
        /// <returns></returns>
        bool PossuiSuspensao(ParametrosViewModel parametros);

        /// <summary>
        ///     RetornarParametros
        /// </summary>
        /// <param name="dirG"></param>
        /// <param name="dirP"></param>
        /// <param name="empresaCodigo"></param>
        /// <param name="funcionarioCodigo"></param>
        /// <param name="periodoAquisitivoInicio"></param>
        /// <param name="periodoAquisitivoFim"></param>
        /// <param name="periodoAquisitivoComFerias">periodoAquisitivoComFeria - true retorna calculo de período com férias</param>
        /// <returns></returns>
        ParametrosViewModel RetornarParametros(
            string dirG,
            string dirP,
            string empresaCodigo,
            string funcionarioCodigo,
            string periodoAquisitivoInicio,
            string periodoAquisitivoFim,
            bool periodoAquisitivoComFerias);
    }
}
