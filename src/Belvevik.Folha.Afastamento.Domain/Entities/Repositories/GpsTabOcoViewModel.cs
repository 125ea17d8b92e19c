/*
 * Flat record describing an occurrence type: inclusion stamp, code and description, official code
 * fields, display colors, event codes and many indicator settings. Every member is a string that
 * starts empty, including ones that read like flags, counts or numbers, so nothing is parsed or
 * validated here and callers must interpret the text themselves.
 */
namespace Belvevik.Folha.Afastamento.Domain.Entities.Repositories
{
    public class GpsTabOcoViewModel
    {
        /// <summary>
        /// Date, time and operator of inclusion are three separate strings with no format enforced,
        /// so comparing them as dates or times needs parsing first.
        /// </summary>
        public string InclusaoData { get; set; } = string.Empty;
        public string InclusaoHora { get; set; } = string.Empty;
        public string InclusaoOperador { get; set; } = string.Empty;
        public string OcorrenciaCodigo { get; set; } = string.Empty;
        public string OcorrenciaDescricao { get; set; } = string.Empty;
        public string GfipCodigoOficial { get; set; } = string.Empty;
        public string TextoComplementarDataInicial { get; set; } = string.Empty;
        public string TextoComplementarDataFinal { get; set; } = string.Empty;
        /// <summary>
        /// The Indicador fields hold free text; which value means enabled is decided by consuming
        /// code, not here.
        /// </summary>
        public string IndicadorDataFinal { get; set; } = string.Empty;
        public string IndicadorDataInicio { get; set; } = string.Empty;
        public string IndicadorHoraInicio { get; set; } = string.Empty;
        public string IndicadorTotalDias { get; set; } = string.Empty;
        public string IndicadorTotalHoras { get; set; } = string.Empty;
        public string IndicadorMotivoDescricaoComplemento { get; set; } = string.Empty;
        public string IndicadorObservacaoComplemento { get; set; } = string.Empty;
        public string NotificaVencimento { get; set; } = string.Empty;
        public string TemDocumentoComprobatorio { get; set; } = string.Empty;
        public string TotalDiasControle { get; set; } = string.Empty;
        public string CorFundo { get; set; } = string.Empty;
        public string CorFonte { get; set; } = string.Empty;
        public string ArquivoDocumentoRelacionado { get; set; } = string.Empty;
        /// <summary>
        /// A string even though it reads as a count, so it must be parsed before any arithmetic.
        /// </summary>
        public string QuantidadeCopias { get; set; } = string.Empty;
        public string ApresentaOcorrencia { get; set; } = string.Empty;
        public string RaisCodigoOficial { get; set; } = string.Empty;
        public string EventoCodigo { get; set; } = string.Empty;
        public string ProPontoIntegracao { get; set; } = string.Empty;
        public string ValeTransporte { get; set; } = string.Empty;
        public string Beneficios { get; set; } = string.Empty;
        public string IndicadorCidCodigo { get; set; } = string.Empty;
        public string HomologNetCodigoOficial { get; set; } = string.Empty;
        public string DesconsideraAfastamentoMedia { get; set; } = string.Empty;
        public string OcorrenciaTipo { get; set; } = string.Empty;
        public string OcorrenciaMotivo { get; set; } = string.Empty;
        /// <summary>
        /// Six numbered event slots separate from EventoCodigo above; nothing here ties them
        /// together.
        /// </summary>
        public string Evento01 { get; set; } = string.Empty;
        public string Evento02 { get; set; } = string.Empty;
        public string Evento03 { get; set; } = string.Empty;
        public string Evento04 { get; set; } = string.Empty;
        public string Evento05 { get; set; } = string.Empty;
        public string Evento06 { get; set; } = string.Empty;
        public string ServicoMilitarEventoProvento { get; set; } = string.Empty;
        public string ServicoMilitarEventoDesconto { get; set; } = string.Empty;
        public string DesconsidarPeriodoSuspensoContrato { get; set; } = string.Empty;

    }
}
