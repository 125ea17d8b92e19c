/*
 * Holds one user identifier, taken from the constructor's idUsu argument and stored as IdUsuario.
 */
namespace Belvevik.OnPremises.EContador.Application.Contracts.Filters
{
    public class PorIdUsuarioFilter
    {
        public PorIdUsuarioFilter(string idUsu)
        {
            IdUsuario = idUsu;
        }

        public string IdUsuario { get; set; }
    }
}
