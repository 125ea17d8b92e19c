/*
 * Store for user integrations: add, update status, remove, list for a set of Proemp
 * configurations, and look up a user's companies or a company's users as strings.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories
{
    public interface IIntegracaoUsuarioRepository
    {
        int Add(IntegracaoUsuario entity);

        bool Update(StatusIntegracao situacao, int usuarioIntegracaoId);

        bool Remove(int id);

        IEnumerable<IntegracaoUsuario> GetUsuarios(List<ProempConfig> lstProemp);

        IEnumerable<string> GetUsuarioEmpresas(int idUsuario);

        IEnumerable<string> GetEmpresaUsuarios(int idEmpresa);
    }
}
