using System;

namespace Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias
{
    /// <summary>
    /// The strings start empty rather than null. Unset dates hold DateTime.MinValue. Nothing here
    /// requires PeriodoInicial to be on or before PeriodoFinal.
    /// </summary>
    public class PerdaFeriasParam
    {
        public string Proemp { get; set; } = string.Empty;
        public string BelvevikWin { get; set; } = string.Empty;
        public string EmpresaCodigo { get; set; } = string.Empty;
        public string FuncionarioCodigo { get; set; } = string.Empty;

        /// <summary>
        /// APURAÇÃO DOS DIAS A SERVIDOR, NO PERIODO INFORMADO.
        /// </summary>
        public DateTime PeriodoInicial { get; set; }
        /// <summary>
        /// APURAÇÃO DOS DIAS A SERVIDOR, NO PERIODO INFORMADO.
        /// </summary>
        public DateTime PeriodoFinal { get; set; }
    }
}
