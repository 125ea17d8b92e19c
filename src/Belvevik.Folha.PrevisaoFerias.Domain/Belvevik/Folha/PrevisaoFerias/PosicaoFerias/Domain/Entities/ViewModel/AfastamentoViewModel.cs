/*
 * One leave occurrence for an employee, keeping the raw start and end strings beside their
 * DateTime forms, with the end nullable so a leave without an end can be held. It also carries the
 * days away and the occurrence table rows in Taboco.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Base;
using System;
using System.Collections.Generic;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel
{
    public class AfastamentoViewModel : AfastamentoBaseViewModel
    {
        public IEnumerable<TabelaOcorrenciaViewModel> Taboco { get; set; }
        public string OcorrenciaCodigo { get; set; } = string.Empty;
        public string OcorrenciaInicio { get; set; } = string.Empty;
        public string OcorrenciaFim { get; set; } = string.Empty;
        public DateTime OcorrenciaInicioConvertido { get; set; }
        /// <summary>
        /// Nullable, unlike OcorrenciaInicioConvertido, which is always a value.
        /// </summary>
        public DateTime? OcorrenciaFimConvertido { get; set; }
        public string FinalAfastamento { get; set; } = string.Empty;
        public int DiasAfastado { get; set; }
    }
}
