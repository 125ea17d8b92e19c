/*
 * One occurrence row for an employee. The calculation code reads OcorrenciaInicio and
 * OcorrenciaFim as yyyyMMdd strings and treats an empty value as a missing date.
 */
namespace Belvevik.Folha.MedidasProvisorias.Domain.Entities.Repositories
{
    public class GpsFunc04ViewModel
    {
        public string NumeroIdentificacao { get; set; } = string.Empty;
        public string EmpresaCodigo { get; set; } = string.Empty;
        public string FuncionarioCodigo { get; set; } = string.Empty;
        public string OcorrenciaCodigo { get; set; } = string.Empty;
        public string OcorrenciaInicio { get; set; } = string.Empty;
        public string OcorrenciaFim { get; set; } = string.Empty;
        public int TotalDias { get; set; }
    }
}
