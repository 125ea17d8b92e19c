/*
 * Reads an employee's occurrences from GPSFUNC04, attaches each one's complement from
 * GPSFUNC04COMPL by trimmed identification number, and follows the OcorrenciaAnterior links to
 * build chains. RetornarOcorrencias keeps records with an official code that overlap the period,
 * reduces them to chain heads and gives each head its predecessors and followers. Every read goes
 * through Select, so DirGps and DirTemplates must be set before any public call; a failed read is
 * recorded in the notification service and surfaces as null.
 */
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Belvevik.Folha.Afastamento.Domain.Entities.Repositories;
using Belvevik.Folha.Afastamento.Domain.Errors;
using Belvevik.Folha.Afastamento.Domain.Extensions;
using Belvevik.Folha.Afastamento.Infra.Data.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvevik.Folha.Afastamento.Infra.Data.Implementations.Repositories
{
    /// <summary>
    /// Ocorrências do funcionário (GPSFUNC04) com o complemento (GPSFUNC04COMPL); uma ocorrência vinculada
    /// aponta a anterior em GpsFunc04Compl.OcorrenciaAnterior.
    /// </summary>
    public class GpsFunc04Repository : IGpsFunc04Repository
    {
        public string DirGps { get; set; }
        public string DirTemplates { get; set; }

        private readonly IContextManager _contextManager;
        private readonly IGpsProOcorrenciasRepository _gpsProOcorrenciasRepository;
        private readonly INotificacaoErrosService _notificacaoErrosService;

        public GpsFunc04Repository(IContextManager contextManager, IGpsProOcorrenciasRepository gpsProOcorrenciasRepository, INotificacaoErrosService notificacaoErrosService)
        {
            _contextManager = contextManager;
            _gpsProOcorrenciasRepository = gpsProOcorrenciasRepository;
            _notificacaoErrosService = notificacaoErrosService;
        }

        public IEnumerable<GpsFunc04ViewModel> RetornarOcorrencias(string empresaCodigo, string funcionarioCodigo, DateTime dataInicio, DateTime dataFim, bool validarData = true)
        {
            // The injected repository keeps its own folders, so they are copied before GetModel,
            // which would otherwise fail on empty directories.
            _gpsProOcorrenciasRepository.DiretorioGps = DirGps;
            _gpsProOcorrenciasRepository.DiretorioTemplate = DirTemplates;
            // A null model makes OcorrenciaValida reject every record, so the method then returns
            // an empty list instead of null.
            var proOcorrencias = _gpsProOcorrenciasRepository.GetModel();

            var validas = Ler(empresaCodigo, funcionarioCodigo)?.Where(w => OcorrenciaValida(w.OcorrenciaCodigo, dataInicio, dataFim, w.OcorrenciaInicio, w.OcorrenciaFim, validarData, proOcorrencias)).ToList();
            if (validas == null)
                return null;

            //Uma vinculada é alcançada pela ocorrência que ela continua; cada ocorrência leva as anteriores e as seguintes até o fim do período.
            var ocorrencias = validas.Where(w => !validas.Any(a => Id(a.NumeroIdentificacao) == Id(w.GpsFunc04Compl.OcorrenciaAnterior))).ToList();
            foreach (var ocorrencia in ocorrencias)
            {
                var vinculadas = new List<GpsFunc04ViewModel>();
                // Predecessors are looked up among all of the employee's records, not only the
                // valid ones; followers are appended afterwards to the same list, limited to those
                // starting by dataFim.
                RetornarOcorrenciasAnteriores(ocorrencia.NumeroIdentificacao, ref vinculadas);
                RetornarOcorrenciasVinculadas(dataInicio, dataFim, ocorrencia.NumeroIdentificacao, ref vinculadas);
                // The head itself is not in OcorrenciasVinculadas; ordering by converted start
                // date hides whatever order the walks produced.
                ocorrencia.OcorrenciasVinculadas = vinculadas.OrderBy(o => o.OcorrenciaInicio.ConverterFormatoData().Date).ToList();

                foreach (var item in vinculadas.Append(ocorrencia))
                    item.AcidenteTrabalho = proOcorrencias.VerificarAcidenteTrabalho(item.OcorrenciaCodigo.Trim());
            }

            //Sem validar a data da ocorrência, basta que ela ou uma vinculada a ela toque o período.
            return ocorrencias.Where(w => validarData || w.OcorrenciasVinculadas.Append(w).Any(a => OcorrenciaValida(a.OcorrenciaCodigo, dataInicio, dataFim, a.OcorrenciaInicio, a.OcorrenciaFim, true, proOcorrencias))).ToList();
        }

        /// <summary>
        /// Returns the occurrence itself first, then its followers depth-first with no date limit;
        /// predecessors are not included, and an unknown identifier or failed read gives an empty
        /// list.
        /// </summary>
        public IEnumerable<GpsFunc04ViewModel> RetornarOcorrenciasVinculadas(string identificador)
        {
            var ocorrencias = new List<GpsFunc04ViewModel>();
            var principal = Buscar(identificador, out var todas);
            if (principal == null)
                return ocorrencias;

            ocorrencias.Add(principal);
            Vinculadas(todas, DateTime.MaxValue, identificador, ocorrencias);

            return ocorrencias;
        }

        /// <summary>
        /// Occurrences that ended strictly before dataInicio, sorted by the raw start string
        /// descending; records with a blank end are left out, and a failed read gives null.
        /// </summary>
        public IEnumerable<GpsFunc04ViewModel> RetornarOcorrenciasAnteriores(string empresaCodigo, string funcionarioCodigo, string ocorrenciaCodigo, DateTime dataInicio)
        {
            return Ler(empresaCodigo, funcionarioCodigo)?
                .Where(w => !string.IsNullOrWhiteSpace(w.OcorrenciaFim) && w.OcorrenciaFim.ConverterFormatoData().Date < dataInicio.Date)
                .OrderByDescending(o => o.OcorrenciaInicio)
                .ToList();
        }

        /// <summary>
        /// For a period of 1 to 31 March, an occurrence from 20 February to 2 March passes, one
        /// ending 29 February does not, and one with no end passes if it started by 31 March. A
        /// code rejected as non-official, or a null model, fails even when validarData is false.
        /// </summary>
        public bool OcorrenciaValida(string ocorrenciaCodigo, DateTime dataInicio, DateTime dataFim, string ocorrenciaInicio, string ocorrenciaFim, bool validarData, GpsProOcorrenciasViewModel proOcorrencias)
        {
            if (proOcorrencias == null || !proOcorrencias.VerificarOcorreciasOficiais(ocorrenciaCodigo?.Trim()))
                return false;

            return !validarData || (ocorrenciaInicio.ConverterFormatoData().Date <= dataFim.Date &&
                (string.IsNullOrWhiteSpace(ocorrenciaFim) || ocorrenciaFim.ConverterFormatoData().Date >= dataInicio.Date));
        }

        /// <summary>
        /// Appends followers of identificador depth-first, dropping any that start after dataFim
        /// together with everything chained after them; nothing is added when the identifier is not
        /// found.
        /// </summary>
        public void RetornarOcorrenciasVinculadas(DateTime dataInicio, DateTime dataFim, string identificador, ref List<GpsFunc04ViewModel> ocorrencias)
        {
            if (Buscar(identificador, out var todas) != null)
                Vinculadas(todas, dataFim, identificador, ocorrencias);
        }

        /// <summary>
        /// Walks backwards from the given record, adding the nearest predecessor first; it stops at
        /// a blank link or at a predecessor absent from the employee's records.
        /// </summary>
        public void RetornarOcorrenciasAnteriores(string numeroIdentificador, ref List<GpsFunc04ViewModel> ocorrencias)
        {
            var ocorrencia = Buscar(numeroIdentificador, out var todas);

            // Each pass adds one record or ends the loop, so the Count bound stops a chain that
            // links back on itself once the list holds as many records as the employee has.
            while (ocorrencia != null && !string.IsNullOrWhiteSpace(ocorrencia.GpsFunc04Compl.OcorrenciaAnterior) && ocorrencias.Count < todas.Count)
            {
                var anterior = ocorrencia.GpsFunc04Compl.OcorrenciaAnterior;
                ocorrencia = todas.FirstOrDefault(f => Id(f.NumeroIdentificacao) == Id(anterior));

                if (ocorrencia != null)
                    ocorrencias.Add(ocorrencia);
            }
        }

        /// <summary>
        /// Skipping records already collected keeps one from being added twice and stops the
        /// recursion going round a loop in the links.
        /// </summary>
        private static void Vinculadas(List<GpsFunc04ViewModel> todas, DateTime dataFim, string identificador, List<GpsFunc04ViewModel> ocorrencias)
        {
            foreach (var vinculada in todas.Where(w => Id(w.GpsFunc04Compl.OcorrenciaAnterior) == Id(identificador) &&
                                                       w.OcorrenciaInicio.ConverterFormatoData().Date <= dataFim.Date))
            {
                if (ocorrencias.Contains(vinculada))
                    continue;

                ocorrencias.Add(vinculada);
                Vinculadas(todas, dataFim, vinculada.NumeroIdentificacao, ocorrencias);
            }
        }

        /// <summary>
        /// The first query only learns the company and employee; the match is then taken from the
        /// reread full set, so it carries its complement and is the same object the chain walks
        /// find in todas.
        /// </summary>
        private GpsFunc04ViewModel Buscar(string identificador, out List<GpsFunc04ViewModel> todas)
        {
            todas = new List<GpsFunc04ViewModel>();

            var ocorrencia = Select<GpsFunc04ViewModel>("GPSFUNC04", s => s.Where(w => w.NumeroIdentificacao, BtrOperator.Equal, identificador, FieldDefinition.E_STRING).GetAsync())?.FirstOrDefault();
            if (ocorrencia == null)
                return null;

            todas = Ler(ocorrencia.EmpresaCodigo, ocorrencia.FuncionarioCodigo) ?? todas;

            return todas.FirstOrDefault(f => Id(f.NumeroIdentificacao) == Id(identificador));
        }

        private List<GpsFunc04ViewModel> Ler(string empresaCodigo, string funcionarioCodigo)
        {
            var ocorrencias = Select<GpsFunc04ViewModel>("GPSFUNC04", s => s.Where(w => w.EmpresaCodigo, BtrOperator.Equal, empresaCodigo, FieldDefinition.E_STRING)
                .And(a => a.FuncionarioCodigo, BtrOperator.Equal, funcionarioCodigo, FieldDefinition.E_STRING).GetAsync());
            var complementos = Select<GpsFunc04ComplViewModel>("GPSFUNC04COMPL", s => s.Where(w => w.EmpresaCodigo, BtrOperator.Equal, empresaCodigo, FieldDefinition.E_STRING)
                .And(a => a.FuncionarioCodigo, BtrOperator.Equal, funcionarioCodigo, FieldDefinition.E_STRING).GetAsync());

            if (ocorrencias == null || complementos == null)
                return null;

            foreach (var ocorrencia in ocorrencias)
            {
                ocorrencia.GpsFunc04Compl = complementos.FirstOrDefault(f => Id(f.NumeroIdentificacao) == Id(ocorrencia.NumeroIdentificacao)) ?? new GpsFunc04ComplViewModel();
            }

            // This pass must follow the first loop because it reads other records' complements; a
            // record is marked when any record names it as predecessor.
            foreach (var ocorrencia in ocorrencias)
            {
                ocorrencia.TemOcorrenciasVinculadas = ocorrencias.Any(a => Id(a.GpsFunc04Compl.OcorrenciaAnterior) == Id(ocorrencia.NumeroIdentificacao));
            }

            return ocorrencias;
        }

        /// <summary>
        /// Opens arquivo.BTR in DirGps with the arquivo.DIR template from DirTemplates, creating
        /// the file if missing. The ArgumentException for empty folders is thrown inside the try,
        /// so it is reported like any failure, under the class name plus -Get(), and null is
        /// returned.
        /// </summary>
        private List<T> Select<T>(string arquivo, Func<Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Wheres.IWhereBuilder<T>, IEnumerable<T>> consulta) where T : class, new()
        {
            try
            {
                if (string.IsNullOrEmpty(DirGps) || string.IsNullOrEmpty(DirTemplates))
                {
                    throw new ArgumentException(MensagensRC.ParametrosInvalidos);
                }

                var options = new BtrOptions
                {
                    FileName = arquivo + ".BTR",
                    Path = DirGps,
                    PathConfig = DirTemplates,
                    Template = arquivo + ".DIR"
                };

                return consulta(BtrManager.Initialize(options, _contextManager).CreateIfNotExists().Select<T>()).ToList();
            }
            catch (Exception ex)
            {
                _notificacaoErrosService.Adicionar(this.GetType().Name + "-Get()", ex.Message);

                return null;
            }
        }

        /// <summary>
        /// Trimmed identifier for comparisons; null or blank values all become one sentinel string,
        /// so two blank identifiers compare equal.
        /// </summary>
        private static string Id(string identificador) => string.IsNullOrWhiteSpace(identificador) ? "\0" : identificador.Trim();
    }
}
