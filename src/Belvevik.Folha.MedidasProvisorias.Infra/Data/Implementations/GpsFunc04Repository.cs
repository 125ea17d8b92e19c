/*
 * Reads the employee occurrence records from the GPSFUNC04 Btrieve file and returns them as a
 * list. Records are kept only when company, employee and occurrence code match exactly. The file
 * paths come from the parameters object with fixed subfolders appended. The options builder checks
 * those paths before BtrManager opens the file through the shared context manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Repositories;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.Builder;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.Interfaces.Repositories;
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;

namespace Belvevik.Folha.MedidasProvisorias.Infra.Data.Implementations
{
    public class GpsFunc04Repository : IGpsFunc04Repository
    {
        /// <summary>
        /// Data file name, looked up under the "\GPS\" folder.
        /// </summary>
        private const string ARQUIVODIRGFUNC04 = "GPSFUNC04.BTR";
        /// <summary>
        /// Template dictionary name, which must exist under the "\TemplateBTR\" folder or the
        /// options builder throws.
        /// </summary>
        private const string DICIONARIOTEMPLATEFUNC04 = "GPSFUNC04.DIR";
        private readonly IContextManager _contextManager;
        private readonly IOptionsBuilders _iOptionsBuilders;

        public GpsFunc04Repository(IContextManager contextManager, IOptionsBuilders iOptionsBuilders)
        {
            _contextManager = contextManager;
            _iOptionsBuilders = iOptionsBuilders;
        }

        public IEnumerable<GpsFunc04ViewModel> GetFunc04PeriodoAquisitivoInicioFimComSuspensao(ParametrosViewModel parametros, string codigoSuspensao)
        {
            if (parametros == null)
            {
                // A null parameters object throws before any path is built.
                throw new ArgumentNullException(string.Empty, "Objeto de parametros não foi preenchido.");
            }

            // For example, a DiretorioProEmp of "E" gives "E\GPS\". The trailing separator is
            // needed because the options builder concatenates without adding one.
            var temDiretorioGps = parametros.DiretorioProEmp + "\\GPS\\";
            var temDiretorioTemplete = parametros.DiretorioTempletes + "\\TemplateBTR\\";

            BtrOptions btrOptions = _iOptionsBuilders.CreateBtrOption(ARQUIVODIRGFUNC04, temDiretorioGps, temDiretorioTemplete, DICIONARIOTEMPLATEFUNC04);

            // The three conditions are joined with And, each an Equal comparison of string fields.
            // Null records are dropped from the result. ToList materializes the rows, so callers
            // receive a finished list rather than a pending query.
            return BtrManager.Initialize(btrOptions, _contextManager)
                         .CreateIfNotExists(btrOptions.FileName)
                         .Select<GpsFunc04ViewModel>(btrOptions.FileName)
                         .Where(w => w.EmpresaCodigo, BtrOperator.Equal, parametros.EmpresaCodigo, FieldDefinition.E_STRING)
                         .And(w => w.FuncionarioCodigo, BtrOperator.Equal, parametros.FuncionarioCodigo, FieldDefinition.E_STRING)
                         .And(w => w.OcorrenciaCodigo, BtrOperator.Equal, codigoSuspensao, FieldDefinition.E_STRING)
                         .GetAsync(record => record)
                         .Where(w => w != null)
                         .ToList();
        }
    }
}
