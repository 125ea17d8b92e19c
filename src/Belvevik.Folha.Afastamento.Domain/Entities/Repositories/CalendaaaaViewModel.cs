/*
 * Holds one calendar entry as plain settable properties: month, day of month, weekday, holiday
 * fields, screen row and column, and a Sunday-holiday flag. String properties start empty, not
 * null.
 */
namespace Belvevik.Folha.Afastamento.Domain.Entities.Repositories
{
    public class CalendaaaaViewModel
    {
        public string TipoCalendario { get; set; } = string.Empty;
        public string CodigoAcesso { get; set; } = string.Empty;
        public int Mes { get; set; }
        public int DiaMes { get; set; }
        public int DiaSemana { get; set; }
        public string Feriado { get; set; } = string.Empty;
        public string DescricaoFeriado { get; set; } = string.Empty;
        public int NumeroLinhaTela { get; set; }
        public int NumeroColunaTela { get; set; }
        public bool FeriadoDomingo { get; set; }
    }
}
