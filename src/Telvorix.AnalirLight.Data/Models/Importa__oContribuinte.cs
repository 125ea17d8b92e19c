/*
 * Plain holder for one record in which every member except AnoExercicio is a string, so
 * DataNascimento, CPF and phone parts keep their text unparsed and unvalidated.
 */
namespace Telvorix.AnalirLight.Data.Models
{
    public class ImportacaoContribuinte
    {
        public string Nome { get; set; }
        public string Apelido { get; set; }
        public string Email { get; set; }
        public string CPF { get; set; }
        public string DDD { get; set; }
        public string Celular { get; set; }
        public string NumReciboTransmitido { get; set; }
        public int AnoExercicio { get; set; }
        public string DataNascimento { get; set; }
    }
}
