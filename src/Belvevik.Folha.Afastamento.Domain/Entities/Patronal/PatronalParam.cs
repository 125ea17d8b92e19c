/*
 * Input for the patronal and thirteenth-salary queries. Dates are carried as strings, and every
 * string property defaults to empty rather than null.
 */
namespace Belvevik.Folha.Afastamento.Domain.Entities.Patronal
{
    public class PatronalParam
    {
        public string Proemp { get; set; } = string.Empty;

        public string BelvevikWin { get; set; } = string.Empty;
        
        public string EmpresaCodigo { get; set; } = string.Empty;

        public string FuncionarioCodigo { get; set; } = string.Empty;

        public string CompetenciaInicial { get; set; } = string.Empty;

        public string CompetenciaFinal { get; set; } = string.Empty;

        public string DesligamentoData { get; set; } = string.Empty;

        /// <summary>
        /// Passed through as the verificarParametroDesconsiraEvento argument of the occurrence and
        /// calculation services.
        /// </summary>
        public bool VerificarParametroDesconsiraEvento { get; set; }
    }
}
