/*
 * Sends a document request for a CRM code, CNPJ and origin system, and returns a typed response.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Documentos;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Documentos
{
    public interface IApiDocumentosRepository
    {
        ApiDocumentosResponse CadastrarAtualizarApiDocumentos(string codigoCrm, string cnpj, string sistemaOrigem, ApiDocumentosRequest objDocumentosRequest);
    }
}
