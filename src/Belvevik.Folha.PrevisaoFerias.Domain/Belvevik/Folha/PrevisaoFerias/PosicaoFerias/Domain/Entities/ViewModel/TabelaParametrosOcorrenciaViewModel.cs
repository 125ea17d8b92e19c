/*
 * Parameter-table record keyed by a unique register code, holding twelve occurrence codes in
 * numbered slots 06, 07 and 80 to 89, each empty by default. The slot numbers carry no meaning in
 * this class beyond naming the property, so callers must pick the slot they need by name.
 */
namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel
{
    public class TabelaParametrosOcorrenciaViewModel
    {
        public string RegistroUnicoCodigo { get; set; } = string.Empty;
        public string OcorrenciaCodigo06 { get; set; } = string.Empty;
        public string OcorrenciaCodigo07 { get; set; } = string.Empty;
        public string OcorrenciaCodigo80 { get; set; } = string.Empty;
        public string OcorrenciaCodigo81 { get; set; } = string.Empty;
        public string OcorrenciaCodigo82 { get; set; } = string.Empty;
        public string OcorrenciaCodigo83 { get; set; } = string.Empty;
        public string OcorrenciaCodigo84 { get; set; } = string.Empty;
        public string OcorrenciaCodigo85 { get; set; } = string.Empty;
        public string OcorrenciaCodigo86 { get; set; } = string.Empty;
        public string OcorrenciaCodigo87 { get; set; } = string.Empty;
        public string OcorrenciaCodigo88 { get; set; } = string.Empty;
        public string OcorrenciaCodigo89 { get; set; } = string.Empty;
    }
}
