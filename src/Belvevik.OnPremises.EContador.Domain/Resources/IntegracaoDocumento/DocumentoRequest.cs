namespace Belvevik.OnPremises.EContador.Domain.Resources.IntegracaoDocumento
{
    using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Documentos;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.ArquivoBase64;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoDocumento;
    using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.Utilidades;
    using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Documentos;

    /// <summary>
    /// Camada que define as propriedades que serao usadas para fazer a interface entre as propriedades do Belvevik RM e API do EContador.
    /// </summary>
    public class DocumentoRequest : IDocumentoRequest
   {
      private readonly IArquivoBase64 _arquivoBase64;
      private readonly IUtilidadesDiversas _utilidadesDiversas;

      public DocumentoRequest(IArquivoBase64 arquivoBase64, IUtilidadesDiversas utilidadesDiversas)
      {
         _arquivoBase64 = arquivoBase64;
         _utilidadesDiversas = utilidadesDiversas;
      }

      /// <summary>
      /// Função para realizar a conversao entre o model do Belvevik RM e o objeto esperado pela API do ContadorVirtual.
      /// Retornando assim a model utilizada na integração com a API.
      /// </summary>
      /// <param name="doc">Model do Belvevik RM do Documento.</param>
      /// <returns>Retorna a ApiDocumentosRequest com as propriedades necessarias para fazer a chamada da API criar e/ou retornar sobre um Documento.</returns>
      public ApiDocumentosRequest PrepararDocumentoRequest(IntegracaoDocumentos doc)
      {
         // A null document yields an empty request whose null Arquivo the handler treats as a
         // missing file.
         if (doc == null)
         {
            return new ApiDocumentosRequest();
         }

         // Dates are sent as "yyyy-MM-dd'T'HH:mm" (seconds and offset dropped) when
         // ValidarDataPropriedadesDocumento accepts them, otherwise as empty. Guia is built only
         // for the guide type and is null otherwise.
         return new ApiDocumentosRequest
         {
            Titulo = doc.Titulo,
            EmpresaExternoId = doc.EmpresaExternoId,
            Descricao = doc.Descricao,
            CategoriaDocumento = doc.CategoriaDocumento,
            Arquivo = _arquivoBase64.RetornarArquivoBase64(doc.CaminhoArquivo),
            ArquivoNome = doc.ArquivoNome,
            ArquivoExtensao = doc.ArquivoExtensao,
            Vencimento = _utilidadesDiversas.ValidarDataPropriedadesDocumento(doc.Vencimento) ? doc.Vencimento.ToString("yyyy-MM-dd'T'HH:mm") : string.Empty,
            Valor = doc.Valor,
            Guia = GerarPropriedadesGuiaDocumento(doc.TipoDocumento.ToString()) ? RetornarGuiaDocumento(doc) : null,
            DocumentoExternoId = doc.DocumentoExternoId
         };
      }

      /// <summary>
      /// Prepara os dados das Propriedades do Documento.
      /// </summary>
      /// <param name="doc">Model do Belvevik RM do Documento.</param>
      /// <returns>Retorna o obejto GuiaDocumento.</returns>
      private ApiDocumentosRequest.PropriedadesGuia RetornarGuiaDocumento(IntegracaoDocumentos doc)
      {
         // Tipo repeats TipoDocumento, the same value that selected this branch.
         return new ApiDocumentosRequest.PropriedadesGuia
         {
            Tipo = doc.TipoDocumento,
            Propriedades = RetornarPropriedadesDocumento(doc)
         };
      }

      /// <summary>
      /// Prepara os dados do Documento que entraram como propriedades.
      /// </summary>
      /// <param name="doc">Model do Belvevik RM do Documento.</param>
      /// <returns>Retorna o objeto Propriedades.</returns>
      private ApiDocumentosRequest.Propriedades RetornarPropriedadesDocumento(IntegracaoDocumentos doc)
      {
         // Each date follows the same rule: formatted when accepted, empty otherwise.
         return new ApiDocumentosRequest.Propriedades
         {
            CodigoReceita = doc.ReceitaCodigo,
            DataParaInicioDoCalculo = _utilidadesDiversas.ValidarDataPropriedadesDocumento(doc.DataParaInicioDoCalculo) ? doc.DataParaInicioDoCalculo.ToString("yyyy-MM-dd'T'HH:mm") : string.Empty,
            NumeroReferencia = doc.NumeroReferencia,
            Observacao = doc.Observacao,
            PeriodoDeApuracao = _utilidadesDiversas.ValidarDataPropriedadesDocumento(doc.PeriodoApuracao) ? doc.PeriodoApuracao.ToString("yyyy-MM-dd'T'HH:mm") : string.Empty
         };
      }

      /// <summary>
      /// Verifica se o documento é do tipo Guia.
      /// </summary>
      /// <param name="tipoCategoriaDocumento">É o tipo do Documento.</param>
      /// <returns>Retorna true se for do tipo Guias e false se não for.</returns>
      private bool GerarPropriedadesGuiaDocumento(string tipoCategoriaDocumento)
      {
         // Compares the enum's ToString name with the resource text, so renaming the enum member
         // changes the result.
         if (tipoCategoriaDocumento != IntegracaoResource.DocumentoTipoGuias)
         {
            return false;
         }

         return true;
      }
   }
}
