/*
 * Flat row of a weekly work schedule for one company and journey code. It holds a day type for
 * each weekday and Monday's schedule text. It also holds one schedule code with its description
 * and its entry, lunch-out, lunch-return and exit times, all as strings.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Btrieve
{
	public class GpsJornSemanalModel
	{
		public string EmpresaCodigo { get; set; }

		public string JornadaCodigo { get; set; }

		public string TipoSegunda { get; set; }

		public string HorariosSegunda { get; set; }

		public string TipoTerca { get; set; }

		public string TipoQuarta { get; set; }

		public string TipoQuinta { get; set; }

		public string TipoSexta { get; set; }

		public string TipoSabado { get; set; }

		public string TipoDomingo { get; set; }

		public string HorarioCodigo { get; set; }

		public string HorarioDescricao { get; set; }

		public string Entrada { get; set; }

		public string SaidaAlmoco { get; set; }

		public string RetornoAlmoco { get; set; }

		public string Saida { get; set; }
	}
}
