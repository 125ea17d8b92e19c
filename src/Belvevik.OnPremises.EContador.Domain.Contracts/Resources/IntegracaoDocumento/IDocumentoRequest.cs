/*
 * Declares preparing an ApiDocumentosRequest view model from a single IntegracaoDocumentos entity.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Documentos;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Documentos;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoDocumento
{
    public interface IDocumentoRequest
    {
        ApiDocumentosRequest PrepararDocumentoRequest(IntegracaoDocumentos doc);
    }
}
