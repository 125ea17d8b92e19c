/*
 * Base holding only an occurrence code, empty by default, for TabelaOcorrenciaViewModel.
 */
namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Base
{
    public class TabelaOcorrenciaBaseViewModel
    {
        public string OcorrenciaCodigo { get; set; } = string.Empty;
    }
}
