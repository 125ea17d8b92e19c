/*
 * Turns raw string inputs (two directory strings, company and employee codes, and acquisition
 * period bounds) into domain calls. Each public method first asks the injected domain object to
 * build a parameters object through RetornarParametros, then passes that object to the matching
 * domain method. PossuiSuspensao and the shorter RetornarFuncionarioSuspenso overload both pass
 * false for the with-vacation flag.
 */
using Belvevik.Folha.MedidasProvisorias.Application.Interfaces;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Suspensao;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936;

namespace Belvevik.Folha.MedidasProvisorias.Application.Implementations
{
    public class InformacaoMedidaProvisoria936AppService : IInformacaoMedidaProvisoria936AppService
    {
        /// <summary>
        /// The only state the service holds; every call goes through it twice, once to build
        /// parameters and once to compute.
        /// </summary>
        private readonly IInformacaoMedidaProvisoria936 _informacaoMedidaProvisoria936;

        public InformacaoMedidaProvisoria936AppService(IInformacaoMedidaProvisoria936 informacaoMedidaProvisoria936)
        {
            _informacaoMedidaProvisoria936 = informacaoMedidaProvisoria936;

        }

        public bool PossuiSuspensao(string dirG, string dirP, string empresaCodigo, string funcionarioCodigo, string periodoAquisitivoInicio,
            string periodoAquisitivoFim)
        {
            // A new parameters object is built on every call, so nothing from one request leaks
            // into the next.
            var parametros = _informacaoMedidaProvisoria936.RetornarParametros(dirG, dirP, empresaCodigo, funcionarioCodigo,
                periodoAquisitivoInicio, periodoAquisitivoFim, false);

            return _informacaoMedidaProvisoria936.PossuiSuspensao(parametros);
        }

        public SuspensaoViewModel RetornarFuncionarioSuspenso(string dirG, string dirP, string empresaCodigo, string funcionarioCodigo,
          string periodoAquisitivoInicio, string periodoAquisitivoFim, bool periodoAquisitivoComFerias)
        {
            var parametros = _informacaoMedidaProvisoria936.RetornarParametros(dirG, dirP, empresaCodigo, funcionarioCodigo,
                periodoAquisitivoInicio, periodoAquisitivoFim, periodoAquisitivoComFerias);

            return _informacaoMedidaProvisoria936.RetornarFuncionarioSuspenso(parametros);
        }
        /// <summary>
        /// Delegates to the overload above with the with-vacation flag set to false.
        /// </summary>
        public SuspensaoViewModel RetornarFuncionarioSuspenso(string dirG, string dirP, string empresaCodigo, string funcionarioCodigo,
            string periodoAquisitivoInicio, string periodoAquisitivoFim)
        {
            return RetornarFuncionarioSuspenso(dirG, dirP, empresaCodigo, funcionarioCodigo,
                periodoAquisitivoInicio, periodoAquisitivoFim, false);
        }
    }
}
