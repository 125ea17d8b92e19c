/*
 * Maps a JSON vacation record by lowercase keys, including nested empresa and funcionario objects
 * whose externoid keys fill EmpresaCodigo and FuncionarioCodigo.
 */
using System;
using Newtonsoft.Json;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.AgendamentoFerias
{
    public class ApiFeriasResponse
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Both range ends are nullable, so a missing or null "de" or "ate" leaves them null
        /// instead of DateTime.MinValue.
        /// </summary>
        [JsonProperty("de")]
        public DateTime? UsufruidoDe { get; set; }

        [JsonProperty("ate")]
        public DateTime? UsufruidoAte { get; set; }

        [JsonProperty("adiantamentodecimoterceiro")]
        public bool Adiantamento13 { get; set; }

        [JsonProperty("abonodata")]
        public DateTime? AbonoData { get; set; }

        /// <summary>
        /// Unlike AbonoData, this is not nullable, so a missing "abonodias" reads as 0.
        /// </summary>
        [JsonProperty("abonodias")]
        public int AbonoDias { get; set; }

        [JsonProperty("anotacoes")]
        public string Anotacao { get; set; }

        [JsonProperty("observacoes")]
        public string Observacao { get; set; }

        /// <summary>
        /// Erro and MensagemLog have no JsonProperty, so any JSON binding uses their own names;
        /// Erro starts false.
        /// </summary>
        public bool Erro { get; set; } = false;
        public string MensagemLog { get; set; }

        /// <summary>
        /// Created upfront, so Empresa.EmpresaCodigo can be read when the "empresa" key is absent.
        /// </summary>
        [JsonProperty("empresa")]
        public ApiFeriasResponseEmpresa Empresa { get; set; } = new ApiFeriasResponseEmpresa();

        [JsonProperty("funcionario")]
        public ApiFeriasResponseFuncionario Funcionario { get; set; } = new ApiFeriasResponseFuncionario();
    }

    public class ApiFeriasResponseEmpresa
    {
        [JsonProperty("externoid")]
        public string EmpresaCodigo { get; set; }
    }

    public class ApiFeriasResponseFuncionario
    {
        [JsonProperty("externoid")]
        public string FuncionarioCodigo { get; set; }
    }
}
