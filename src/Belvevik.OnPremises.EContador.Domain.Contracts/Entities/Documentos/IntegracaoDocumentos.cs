/*
 * Describes one document to send through IApiDocumentosRepository and to update through
 * IIntegracaoDocumentosRepository. It holds file location, name and extension, due date and value,
 * tax-period fields, operator and origin system, plus the integration command and status.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using System;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Documentos
{
    public class IntegracaoDocumentos
    {
        public string Identificacao {get;set;}
        public ComandoIntegracao IntegracaoComando { get; set; }
        public StatusIntegracao Situacao { get; set; }
        public string Titulo {get;set;}
        public string EmpresaExternoId { get;set;}
        public string Descricao {get;set;}
        public int CategoriaDocumento {get;set;}
        public string CaminhoArquivo {get;set;}
        public string ArquivoNome {get;set;}
        public string ArquivoExtensao {get;set;}
        /// <summary>
        /// Vencimento, PeriodoApuracao and DataParaInicioDoCalculo are non-nullable, so an unset
        /// value reads as DateTime.MinValue.
        /// </summary>
        public DateTime Vencimento {get;set;}
        /// <summary>
        /// Valor is text, not a number, and no parsing happens here.
        /// </summary>
        public string Valor {get;set;}
        public int TipoDocumento {get;set;}
        public string DocumentoExternoId {get;set;}
        public string OperadorCodigo {get;set;}
        public string Executavel {get;set;}
        public DateTime PeriodoApuracao {get;set;}
        public string Observacao {get;set;}
        public string NumeroReferencia {get;set;}
        public string ReceitaCodigo {get;set;}
        public DateTime DataParaInicioDoCalculo {get;set;}
        public string SistemaOrigem { get;set;}
    }
}
