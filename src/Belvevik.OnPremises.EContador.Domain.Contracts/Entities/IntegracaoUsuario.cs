/*
 * Data shapes used by the integration flows: a user being synced, the parameter bundles for
 * company and user integration, and a link between a user and a company. Each parameter bundle
 * pairs the client configuration and its list of Proemp configs with the outgoing API request. It
 * also carries the client CRM and CNPJ as strings, the command to run and the id of the chosen
 * Proemp config.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Entities
{
    /// <summary>
    /// User record as tracked for integration, with its pending command, its status, its external
    /// id, and the client and Proemp settings it belongs to.
    /// </summary>
    public class IntegracaoUsuario
    {
        public int Id { get; set; }
        public string Codigo { get; set; }
        public ComandoIntegracao IntegracaoComando { get; set; }
        public StatusIntegracao Situacao { get; set; }
        public string ExternoId { get; set; }
        public string Nome { get; set; }
        public string Email { get; set; }
        public bool  Ativo { get; set; }

        public string Senha { get; set; }
        public System.Collections.Generic.IEnumerable<ProempConfig> ListaProemp { get; set; }
        public ClienteConfig ClienteConfig { get; set; }

        
        
    }
    
    public class ParametroEmpresa
    {
        public IEnumerable<ProempConfig> ListaProemp { get; set; }
        public ClienteConfig ClienteConfig { get; set; }
        public ApiEmpresasRequest empresaRequest { get; set; }
        public string clienteCrm { get; set; }
        public string clienteCnpj { get; set; }
        public int EmpresaIntegracaoId { get; set; }
        public ComandoIntegracao IntegracaoComando { get; set; }
        public int ProempConfigId { get; set; }

    }

    public class ParametroUsuario
    {
        public IEnumerable<ProempConfig> ListaProemp { get; set; }
        public ClienteConfig ClienteConfig { get; set; }
        public ApiUsuarioRequest usuarioRequest { get; set; }
        public string clienteCrm { get; set; }
        public string clienteCnpj { get; set; }
        public int UsuarioId { get; set; }
       public ComandoIntegracao IntegracaoComando { get; set; }
        public int ProempConfigId { get; set; }
    }
    /// <summary>
    /// Links a user id to a company code, both kept as strings.
    /// </summary>
    public class PermissaoEmpresa
    {
        public int PermissaoEmpId { get; set; }
        public string UsuarioId { get; set; }
        public string CodigoEmpresa { get; set; }
    }

}
