/*
 * One taxpayer's status record, serialized as-is into its per-CPF JSON file.
 */
namespace Telvorix.Analir.OnPremises.Integra.Status.Model
{
    public class StatusModel
    {
        public string CpfContribuinte { get; set; }
        public int Status { get; set; }
        public int AnoExercicio { get; set; } 
    }
}
