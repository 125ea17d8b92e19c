/*
 * Declares building an ApiUsuarioRequest from one user entity plus the strings in
 * lstUsuarioEmpresas.
 */
using System.Collections.Generic;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoUsuario
{
    public interface IUsuarioRequest
    {
        /// <summary>
        /// Qualified as Entities.IntegracaoUsuario because the enclosing namespace name would
        /// otherwise shadow the type.
        /// </summary>
        ApiUsuarioRequest RetornarUsuarioRequest(Entities.IntegracaoUsuario usuario, IEnumerable<string> lstUsuarioEmpresas);
    }
}
