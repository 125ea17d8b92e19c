/*
 * Holds one occurrence code string, empty unless set.
 */
namespace Belvevik.Folha.MedidasProvisorias.Domain.Entities.Repositories
{
    public class GpsProOcorrenciasViewModel
    {
        public string OcorrenciaCodigo13 { get; set; } = string.Empty;
    }
}
