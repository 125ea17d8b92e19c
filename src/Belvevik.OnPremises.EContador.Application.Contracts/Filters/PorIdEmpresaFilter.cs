/*
 * Holds one company identifier, taken from the constructor's codBtr argument and stored as
 * IdEmpresa.
 */
namespace Belvevik.OnPremises.EContador.Application.Contracts.Filters
{
    public class PorIdEmpresaFilter
    {
        public PorIdEmpresaFilter(string codBtr)
        {
            IdEmpresa = codBtr;
        }

        public string IdEmpresa { get; set; }
    }
}
