/*
 * Run options for a vacation position query: the concession limit rule, which position types to
 * report, the reference date, and whether to integrate a protocol under a history code.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Enums;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Parametros
{
    public class FeriasPosicaoParameter
    {
        public ConcessaoLimite ConcessaoLimite { get; set; }
        public FeriasPosicaoTipo FeriasTipo { get; set; }
        public DateTime DataReferencia { get; set; }

        public bool IntegrarProtocolo { get; set; }

        public string ProtocoloHistoricoCodigo { get; set; } = string.Empty;
    }
}
