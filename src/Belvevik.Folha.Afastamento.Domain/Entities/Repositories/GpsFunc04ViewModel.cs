/*
 * Tree-shaped mutable record of one employee occurrence. Dates, times, totals and several amounts
 * are kept as strings, so any parsing is up to callers. It also holds a list of linked records of
 * the same type and a nested complement object, and both start non-null, so a fresh instance can
 * be walked without null checks.
 */
using System.Collections.Generic;

namespace Belvevik.Folha.Afastamento.Domain.Entities.Repositories
{
    public class GpsFunc04ViewModel
    {
        public string NumeroIdentificacao { get; set; } = string.Empty;
        public string EmpresaCodigo { get; set; } = string.Empty;
        public string FuncionarioCodigo { get; set; } = string.Empty;
        public string OcorrenciaCodigo { get; set; } = string.Empty;
        public string OcorrenciaInicio { get; set; } = string.Empty;
        public string OcorrenciaFim { get; set; } = string.Empty;
        public bool AcidenteTrabalho { get; set; }
        public string OcorrenciaObservacao { get; set; } = string.Empty;
        public string OcorrenciaDescricaoMotivo { get; set; } = string.Empty;
        public string HoraInicio { get; set; } = string.Empty;
        public string HoraFinal { get; set; } = string.Empty;
        public string TotalDias { get; set; } = string.Empty;
        public string TotalHoras { get; set; } = string.Empty;
        public decimal ValorAuxilio { get; set; }
        public string DocumentoComprobatorioRegistrado { get; set; } = string.Empty;
        public string DivisaoRh { get; set; } = string.Empty;
        public string SalarioReferencia { get; set; } = string.Empty;
        public string EventoIntegracaoVariaveis { get; set; } = string.Empty;
        public string ValorIntegracaoVariaveis { get; set; } = string.Empty;
        public bool Valida { get; set; }
        public string CompetenciaLiberacaoParcicipacao { get; set; } = string.Empty;
        public string DataFinalLiberacaoParticipacao { get; set; } = string.Empty;
        public string CompetenciaAquisicaoVt { get; set; } = string.Empty;
        public string CompetenciaDescontoVt { get; set; } = string.Empty;
        public string CodigoCid { get; set; } = string.Empty;
        public string OcorrenciaBaixa { get; set; } = string.Empty;
        public string ExameToxicoCodigo { get; set; } = string.Empty;
        /// <summary>
        /// Set independently of OcorrenciasVinculadas; nothing here keeps this flag in agreement
        /// with whether the list has items.
        /// </summary>
        public bool TemOcorrenciasVinculadas { get; set; }
        /// <summary>
        /// Each linked record can hold its own linked list, so a walk over all occurrences must
        /// descend level by level; the default is an empty List.
        /// </summary>
        public IEnumerable<GpsFunc04ViewModel> OcorrenciasVinculadas { get; set; } = new List<GpsFunc04ViewModel>();
        /// <summary>
        /// Created with a new instance so the property is non-null right after construction.
        /// </summary>
        public GpsFunc04ComplViewModel GpsFunc04Compl { get; set; } = new GpsFunc04ComplViewModel();
    }
}
