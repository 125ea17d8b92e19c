using Newtonsoft.Json;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Funcionarios
{
    /// <summary>
    /// Only Demissao has an explicit "demissao" name. The other two use their C# names. Demissao is
    /// a plain string, so no date format is enforced here.
    /// </summary>
    public class ApiFuncionariosDemitirRequest
    {
        /// <summary>
        /// Gets or sets the empresa externo identifier.
        /// </summary>
        /// <value>
        /// The empresa externo identifier.
        /// </value>
        public string EmpresaExternoId { get; set; }

        /// <summary>
        /// Gets or sets the externo identifier.
        /// </summary>
        /// <value>
        /// The externo identifier.
        /// </value>
        public string ExternoId { get; set; }

        /// <summary>
        /// Gets or sets the demissao.
        /// </summary>
        /// <value>
        /// The demissao.
        /// </value>
        [JsonProperty("demissao")]
        public string Demissao { get; set; }
    }
}
