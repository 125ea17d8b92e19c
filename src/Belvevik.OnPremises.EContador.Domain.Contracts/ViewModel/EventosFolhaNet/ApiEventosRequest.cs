namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.EventosFolhaNet
{
    /// <summary>
    /// No JsonProperty attributes, so the output names follow the C# names under the serializer
    /// settings in use. These names differ from the keys ApiEventosReponse reads, such as
    /// "tipounidadeId". Unset ints go out as 0 and Ativo as false, not as missing values.
    /// </summary>
    public class ApiEventosRequest
    {
        /// <summary>
        /// Gets or sets the externo identifier.
        /// </summary>
        /// <value>
        /// The externo identifier.
        /// </value>
        public string ExternoId { get; set; }

        /// <summary>
        /// Gets or sets the codigo.
        /// </summary>
        /// <value>
        /// The codigo.
        /// </value>
        public string Codigo { get; set; }

        /// <summary>
        /// Gets or sets the nome.
        /// </summary>
        /// <value>
        /// The nome.
        /// </value>
        public string Nome { get; set; }

        /// <summary>
        /// Gets or sets the complemento.
        /// </summary>
        /// <value>
        /// The complemento.
        /// </value>
        public string Complemento { get; set; }

        /// <summary>
        /// Gets or sets the observacao.
        /// </summary>
        /// <value>
        /// The observacao.
        /// </value>
        public string Observacao { get; set; }

        /// <summary>
        /// Gets or sets the type of the unidade.
        /// </summary>
        /// <value>
        /// The type of the unidade.
        /// </value>
        public int TipoUnidade { get; set; }

        /// <summary>
        /// Gets or sets the type of the natureza.
        /// </summary>
        /// <value>
        /// The type of the natureza.
        /// </value>
        public int TipoNatureza { get; set; }

        /// <summary>
        /// Gets or sets the type of the evento.
        /// </summary>
        /// <value>
        /// The type of the evento.
        /// </value>
        public int TipoEvento { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ApiEventosRequest"/> is ativo.
        /// </summary>
        /// <value>
        ///   <c>true</c> if ativo; otherwise, <c>false</c>.
        /// </value>
        public bool Ativo { get; set; }

        /// <summary>
        /// Gets or sets the type configuracao.
        /// </summary>
        /// <value>
        /// The type configuracao.
        /// </value>
        public string TipoConfiguracao { get; set; }
    }
}
