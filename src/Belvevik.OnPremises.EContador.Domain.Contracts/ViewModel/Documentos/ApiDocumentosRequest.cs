namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Documentos
{
    /// <summary>
    /// Nothing here enforces the rule that Guia is required for the Guia category. Guia has no
    /// initializer and stays null until set. Vencimento and Valor are strings, so callers supply
    /// the date and amount text already formatted.
    /// </summary>
    public class ApiDocumentosRequest
    {
        /// <summary>
        /// Titulo do documento.
        /// </summary>
        public string Titulo { get; set; }

        /// <summary>
        /// Gets or sets the empresa externo identifier.
        /// </summary>
        /// <value>
        /// The empresa externo identifier.
        /// </value>
        public string EmpresaExternoId { get; set; }

        /// <summary>
        /// Descrição de identificação do Documento.
        /// </summary>
        public string Descricao { get; set; }

        /// <summary>
        /// Tipo de Documento de acordo com a tabela de Categoria de Documento Parametrizável.
        /// </summary>
        public int CategoriaDocumento { get; set; }

        /// <summary>
        /// Base64 do PDF da Guia.
        /// </summary>
        public string Arquivo { get; set; }

        /// <summary>
        /// Gets or sets the name of the arquivo.
        /// </summary>
        /// <value>
        /// The name of the arquivo.
        /// </value>
        public string ArquivoNome { get; set; }

        /// <summary>
        /// Gets or sets the arquivo extensao.
        /// </summary>
        /// <value>
        /// The arquivo extensao.
        /// </value>
        public string ArquivoExtensao { get; set; }

        /// <summary>
        /// Data de Vencimento do Documento.
        /// </summary>
        public string Vencimento { get; set; }

        /// <summary>
        /// Valor do documento.
        /// </summary>
        public string Valor { get; set; }

        /// <summary>
        /// Guia de preenchimento obrigatório caso a categoria do documento seja Guia.
        /// </summary>
        public PropriedadesGuia Guia { get; set; }

        /// <summary>
        /// No JsonProperty here, so the serialized name follows the C# name under the serializer
        /// settings in use.
        /// </summary>
        public string DocumentoExternoId { get; set; }

        /// <summary>
        /// Every value in Propriedades is a string, including the date and period fields, so no
        /// format is checked here.
        /// </summary>
        public class PropriedadesGuia
        {
            public int Tipo { get; set; }
            public Propriedades Propriedades { get; set; }
        }

        public class Propriedades
        {
            public string CodigoReceita { get; set; }
            public string DataParaInicioDoCalculo { get; set; }
            public string NumeroReferencia { get; set; }
            public string Observacao { get; set; }
            public string PeriodoDeApuracao { get; set; }
        }
    }
}
