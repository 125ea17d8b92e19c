/*
 * Lets callers ask whether an employee has a suspension to account for, and fetch the recalculated
 * acquisition period for it. RetornarParametros builds the parameters object from raw strings. All
 * reads and calculations are delegated to the injected services object.
 * RetornarFuncionarioSuspenso runs the same check that PossuiSuspensao returns. When that check is
 * false it returns an empty SuspensaoViewModel without querying the employee's absence records.
 */
using System;
using System.Linq;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Repositories;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Suspensao;
using Belvevik.Folha.MedidasProvisorias.Domain.Extensions;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936.Services;

namespace Belvevik.Folha.MedidasProvisorias.Domain.Implementations.Mp936
{
    public class InformacaoMedidaProvisoria936Service : IInformacaoMedidaProvisoria936
    {
        /// <summary>
        /// The only collaborator. Every data read goes through it, and each call opens the
        /// underlying files again.
        /// </summary>
        private readonly IServicesMedidaProvisoria936 _iServicesMp936;

        public InformacaoMedidaProvisoria936Service(IServicesMedidaProvisoria936 iServices)
        {
            _iServicesMp936 = iServices;
        }

        public bool PossuiSuspensao(ParametrosViewModel parametros)
        {
            if (parametros == null)
            {
                // A null parameters object throws here instead of returning false. The validation
                // class returns false for null instead.
                throw new ArgumentNullException(string.Empty, "Objeto de parametros não foi preenchido.");
            }

            return _iServicesMp936.RetornarDesconsideraPeriodoSuspensao(parametros);
        }

        public SuspensaoViewModel RetornarFuncionarioSuspenso(ParametrosViewModel parametros)
        {
            if (parametros == null)
            {
                throw new ArgumentNullException(string.Empty, "Objeto de parametros não foi preenchido.");
            }

            // A false result also covers a missing parameters record, an empty suspension code and
            // a flag other than "1". In each of these cases the caller gets a default-constructed
            // view model.
            if (!_iServicesMp936.RetornarDesconsideraPeriodoSuspensao(parametros))
            {
                return new SuspensaoViewModel();
            }

            // ToList enumerates the query once. The same list then feeds both calculations inside
            // RetornarSuspensaoViewModel.
            var periodoTemSuspensao = _iServicesMp936.RetornarAfastamentoSuspensao(parametros).ToList();
            return _iServicesMp936.RetornarSuspensaoViewModel(parametros, periodoTemSuspensao);
        }

        public ParametrosViewModel RetornarParametros(string dirG,
                                                      string dirP,
                                                      string empresaCodigo,
                                                      string funcionarioCodigo,
                                                      string periodoAquisitivoInicio,
                                                      string periodoAquisitivoFim,
                                                      bool periodoAquisitivoComFerias)
        {
            // The directories are stored as given. The repositories later append "\GPS\" to
            // DiretorioProEmp and "\TemplateBTR\" to DiretorioTempletes. Both date strings go
            // through Helpers.ConverterFormatoData.
            return new ParametrosViewModel
            {
                DiretorioProEmp = dirG,
                DiretorioTempletes = dirP,
                EmpresaCodigo = empresaCodigo,
                FuncionarioCodigo = funcionarioCodigo,
                PeriodoAquisitivoInicio = Helpers.ConverterFormatoData(periodoAquisitivoInicio),
                PeriodoAquisitivoFinal = Helpers.ConverterFormatoData(periodoAquisitivoFim),
                PeriodoAquisitivoComFerias = periodoAquisitivoComFerias
            };
        }
    }
}
