/*
 * Company record with CodigoEmpresa, GpsCodigoIbge and EnderecoUf, all strings that start empty.
 */
namespace Belvevik.Folha.Afastamento.Domain.Entities.Repositories
{
    public class PrgEmpresaViewModel
    {
        public string CodigoEmpresa { get; set; } = string.Empty;
        public string GpsCodigoIbge { get; set; } = string.Empty;
        public string EnderecoUf { get; set; } = string.Empty;
    }
}
