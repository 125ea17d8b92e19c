/*
 * Lists documents to integrate, and writes back a whole IntegracaoDocumentos entity on update.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Documentos;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Documentos
{
    public interface IIntegracaoDocumentosRepository
    {
        IEnumerable<IntegracaoDocumentos> GetDocumentos();

        void Update(IntegracaoDocumentos entity);
    }
}
