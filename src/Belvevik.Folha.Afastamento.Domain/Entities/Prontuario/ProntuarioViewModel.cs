/*
 * Mutable record for one occurrence with code, id, description, CID code, start and end dates and
 * a day count; DiasAfastamento is stored as given, not derived from the two dates.
 */
using System;

namespace Belvevik.Folha.Afastamento.Domain.Entities.Prontuario
{
    public class ProntuarioViewModel
    {
        public string OcorrenciaCodigo { get; set; } = string.Empty;
        public string OcorrenciaId { get; set; } = string.Empty;
        public string OcorrenciaDescricao { get; set; } = string.Empty;
        public string CodigoCid { get; set; } = string.Empty;
        public DateTime DataInicio { get; set; }
        public DateTime Datafim { get; set; }
        public int DiasAfastamento { get; set; }
    }
}
