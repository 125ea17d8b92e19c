using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Suspensao;

namespace Belvevik.Folha.MedidasProvisorias.Application.Interfaces
{
    /// <summary>
    /// Takes raw strings. The acquisition period dates are yyyyMMdd text, so 20200101 means 1
    /// January 2020.
    /// </summary>
    public interface IInformacaoMedidaProvisoria936AppService
    {
        /// <summary>
        ///     RetornarFuncionarioSuspenso
        /// </summary>
        /// <param name="dirG"></param>
        /// <param name="dirP"></param>
        /// <param name="empresaCodigo"></param>
        /// <param name="funcionarioCodigo"></param>
        /// <param name="periodoAquisitivoInicio">yyyyMMdd</param>
        /// <param name="periodoAquisitivoFim">yyyyMMdd</param>
        /// <param name="periodoAquisitivoComFerias">opicional - true retorna calculo de período com férias</param>
        /// <returns></returns>
        SuspensaoViewModel RetornarFuncionarioSuspenso(string dirG,
                                                       string dirP,
                                                       string empresaCodigo,
                                                       string funcionarioCodigo,
                                                       string periodoAquisitivoInicio,
                                                       string periodoAquisitivoFim,
                                                       bool periodoAquisitivoComFerias);

        /// <summary>
        ///     RetornarFuncionarioSuspenso
        /// </summary>
        /// <param name="dirG"></param>
        /// <param name="dirP"></param>
        /// <param name="empresaCodigo"></param>
        /// <param name="funcionarioCodigo"></param>
        /// <param name="periodoAquisitivoInicio">20200101</param>
        /// <param name="periodoAquisitivoFim">20200103</param>
        /// <returns></returns>
        SuspensaoViewModel RetornarFuncionarioSuspenso(string dirG,
                                                       string dirP,
                                                       string empresaCodigo,
                                                       string funcionarioCodigo,
                                                       string periodoAquisitivoInicio,
                                                       string periodoAquisitivoFim);

        /// <summary>
        ///     PossuiSuspensao
        /// </summary>
        /// <param name="dirG"></param>
        /// <param name="dirP"></param>
        /// <param name="empresaCodigo"></param>
        /// <param name="funcionarioCodigo"></param>
        /// <param name="periodoAquisitivoInicio">YYYYMMDD</param>
        /// <param name="periodoAquisitivoFim">YYYYMMDD</param>
        /// <returns>true or false</returns>
        bool PossuiSuspensao(string dirG,
                             string dirP,
                             string empresaCodigo,
                             string funcionarioCodigo,
                             string periodoAquisitivoInicio,
                             string periodoAquisitivoFim);
    }
}
