/*
 * Finds the vacation record of an employee in GPSFUNC05.BTR: either the latest acquisition period
 * ending on or after a date, or the latest one starting on or before it. Both public methods
 * validate the directories, build the options and filter by company, employee and a date bound.
 * Each then sorts descending and passes the list to RetornarUltimaFerias. That method picks the
 * first record and sums discounted and allowance days over every record sharing its acquisition
 * start.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Helpers;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Builder;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Repository
{
    public class FeriasRepository : IFeriasRepository
    {
        private const string ARQUIVOBTRFUNC05 = "GPSFUNC05.BTR";
        private const string DICIONARIOTEMPLATEFUNC05 = "GPSFUNC05.DIR";

        private readonly IContextManager _contextManager;
        private readonly IOptionsBuilders _iOptionsBuilders;

        public FeriasRepository(IContextManager contextManager, IOptionsBuilders iOptionsBuilders)
        {
            _contextManager = contextManager;
            _iOptionsBuilders = iOptionsBuilders;
        }

        /// <summary>
        /// An empty directory throws ArgumentNullException before any file access. Null is returned
        /// when no record passes the filter.
        /// </summary>
        public FeriasViewModel GetUltimoPeriodoFim(string diretorioGps, string diretorioTemplate, string empresaCodigo, string funcionarioCodigo, DateTime periodoFim)
        {
            if (string.IsNullOrEmpty(diretorioGps))
            {
                throw new ArgumentNullException(nameof(diretorioGps), "Diretório da proemp não foi preenchido.");
            }

            if (string.IsNullOrEmpty(diretorioTemplate))
            {
                throw new ArgumentNullException(nameof(diretorioTemplate), "Diretório do TemplateBTR não foi preenchido.");
            }

            var diretorioGpsUtilizar = diretorioGps + "\\GPS\\";
            var diretorioTemplateUtilizar = diretorioTemplate + "\\TemplateBTR\\";

            // The date is written as ddMMyyyy and passed through Helpers.InverterData to produce
            // the text compared with PeriodoAquisitivoFim.
            var filtro = Helpers.InverterData(periodoFim.ToString("ddMMyyyy"));

            // The query keeps records whose period end is on or after filtro, then sorts
            // descending by period end, Competencia and IdentificadorFerias. The first element is
            // therefore the latest period and, among ties, the latest competence and identifier.
            var ferias =
                BtrManager
                    .Initialize(_iOptionsBuilders.CreateBtrOption(ARQUIVOBTRFUNC05, diretorioGpsUtilizar, diretorioTemplateUtilizar, DICIONARIOTEMPLATEFUNC05)
                    , _contextManager).CreateIfNotExists()
                    .Select<FeriasViewModel>()
                    .Where(f => f.EmpresaCodigo, BtrOperator.Equal, empresaCodigo, FieldDefinition.BtrVariant)
                    .And(f => f.FuncionarioCodigo, BtrOperator.Equal, funcionarioCodigo, FieldDefinition.BtrVariant)
                    .And(f => f.PeriodoAquisitivoFim, BtrOperator.GreaterThanOrEqual, filtro, FieldDefinition.BtrVariant)
                    .GetAsync()
                    .OrderByDescending(p => p.PeriodoAquisitivoFim)
                    .ThenByDescending(c => c.Competencia)
                    .ThenByDescending(i => i.IdentificadorFerias).ToList();

            return RetornarUltimaFerias(ferias);
        }

        public FeriasViewModel GetUltimoPeriodoInicio(string diretorioGps, string diretorioTemplate, string empresaCodigo, string funcionarioCodigo, DateTime periodoInico)
        {
            if (string.IsNullOrEmpty(diretorioGps))
            {
                throw new ArgumentNullException(nameof(diretorioGps), "Diretório da proemp não foi preenchido.");
            }

            if (string.IsNullOrEmpty(diretorioTemplate))
            {
                throw new ArgumentNullException(nameof(diretorioTemplate), "Diretório do TemplateBTR não foi preenchido.");
            }

            var diretorioGpsUtilizar = diretorioGps + "\\GPS\\";
            var diretorioTemplateUtilizar = diretorioTemplate + "\\TemplateBTR\\";

            // Same conversion as above, here used as an upper bound on PeriodoAquisitivoInicio.
            var filtro = Helpers.InverterData(periodoInico.ToString("ddMMyyyy"));

            // Sorting by period start first makes RetornarUltimaFerias pick the period starting
            // closest to, but not after, the given date.
            var ferias =
                BtrManager
                    .Initialize(_iOptionsBuilders.CreateBtrOption(ARQUIVOBTRFUNC05, diretorioGpsUtilizar, diretorioTemplateUtilizar, DICIONARIOTEMPLATEFUNC05)
                    , _contextManager).CreateIfNotExists()
                    .Select<FeriasViewModel>()
                    .Where(f => f.EmpresaCodigo, BtrOperator.Equal, empresaCodigo, FieldDefinition.BtrVariant)
                    .And(f => f.FuncionarioCodigo, BtrOperator.Equal, funcionarioCodigo, FieldDefinition.BtrVariant)
                    .And(f => f.PeriodoAquisitivoInicio, BtrOperator.MenorOuIgualQue, filtro, FieldDefinition.BtrVariant)
                    .GetAsync()
                    .OrderByDescending(p => p.PeriodoAquisitivoInicio)
                    .ThenByDescending(c => c.Competencia)
                    .ThenByDescending(i => i.IdentificadorFerias).ToList();

            return RetornarUltimaFerias(ferias);
        }


        /// <summary>
        /// Mutates and returns the first record. An empty list yields null, since the predicate
        /// below never runs on it.
        /// </summary>
        private FeriasViewModel RetornarUltimaFerias(IEnumerable<FeriasViewModel> ferias)
        {
            if (ferias == null)
            {
                return null;
            }


            var ultimaFerias = ferias.FirstOrDefault();

            // The first record matches its own start date, so its values are counted too, and the
            // sums are added to whatever the totals already hold. Example: two records with the
            // same start and 3 and 2 discounted days raise FeriasDiasDescontadasFaltasTotal by 5.
            ferias.Where(f => f.PeriodoAquisitivoInicio == ultimaFerias.PeriodoAquisitivoInicio).ToList().ForEach(f =>
            {
                ultimaFerias.FeriasDiasDescontadasFaltasTotal += f.FeriasDiasDescontadasFaltas;
                ultimaFerias.AbonoDiasDescontadosFaltasTotal += f.AbonoDiasDescontadosFaltas;
                ultimaFerias.DiasAbonoDobroTotal += f.DiasAbonoDobro;
            });

            return ultimaFerias;
        }
    }
}
