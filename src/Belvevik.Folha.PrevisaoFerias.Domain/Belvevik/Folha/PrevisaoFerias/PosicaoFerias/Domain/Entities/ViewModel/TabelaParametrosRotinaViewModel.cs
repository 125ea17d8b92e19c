/*
 * Routine parameter record: user code, program number and a parameters string, all empty by
 * default.
 */
namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel
{
    public class TabelaParametrosRotinaViewModel
    {
        public string UsuarioCodigo { get; set; } = string.Empty;
        public string ProgramaNumero { get; set; } = string.Empty;
        public string ProgramasParametros { get; set; } = string.Empty;
    }
}
