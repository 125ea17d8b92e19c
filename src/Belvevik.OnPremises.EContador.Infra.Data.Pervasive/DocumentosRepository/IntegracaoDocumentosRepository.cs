/*
 * Lists documents awaiting integration, joined with their parameters, company, file extension,
 * source system and title, and records the integration result for one document. GetDocumentos
 * returns rows whose IntegracaoComandoId differs from ComandoIntegracao.NaoIntegrado. Update
 * writes the entity's Situacao and sets the command back to NaoIntegrado, matching the row by the
 * DocumentoExternoId that GetDocumentos filled from doc.DocumentoId. Neither method catches
 * exceptions, so database errors reach the caller.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Documentos;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Documentos;
using Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Telvorix.Core.Data.Contracts.Context;

namespace Belvevik.OnPremises.EContador.Infra.Data.Pervasive.DocumentosRepository
{
    public class IntegracaoDocumentosRepository : IIntegracaoDocumentosRepository
    {
        private readonly IContextManager _contextManager;

        public IntegracaoDocumentosRepository(IContextManager contextManager)
        {
            _contextManager = contextManager;
        }

        #region Implementation of IIntegracaoDocumentosRepository

        public IEnumerable<IntegracaoDocumentos> GetDocumentos()
        {
            var sql = new StringBuilder();
            var make = _contextManager.Make;

            // The aliases rename the columns. doc.DocumentoId comes back as DocumentoExternoId,
            // which Update later uses as its key, and the two Descricao columns are told apart as
            // Descricao and ArquivoExtensao.
            sql.Append(@" SELECT ");
            sql.Append(@" doc.Identificacao AS Identificacao, ");
            sql.Append(@" doc.IntegracaoComandoId AS IntegracaoComando, ");
            sql.Append(@" doc.SituacaoId as Situacao, ");
            sql.Append(@" emp.Codigo AS EmpresaExternoId, ");
            sql.Append(@" param.TituloRelatorio AS Titulo, ");
            sql.Append(@" param.Descricao AS Descricao, ");
            sql.Append(@" param.CategoriaTipoId AS CategoriaDocumento, ");
            sql.Append(@" param.CaminhoArquivo AS CaminhoArquivo, ");
            sql.Append(@" param.ArquivoNome AS ArquivoNome, ");
            sql.Append(@" ext.Descricao AS ArquivoExtensao, ");
            sql.Append(@" param.VencimentoData AS Vencimento, ");
            sql.Append(@" param.Valor AS Valor, ");
            sql.Append(@" tit.TituloDocumentoId AS TipoDocumento, ");
            sql.Append(@" doc.DocumentoId AS DocumentoExternoId, ");
            sql.Append(@" param.OperadorCodigo AS OperadorCodigo, ");
            sql.Append(@" param.Executavel AS Executavel, ");
            sql.Append(@" param.ApuracaoPeriodo AS PeriodoApuracao, ");
            sql.Append(@" param.Observacao AS Observacao, ");
            sql.Append(@" param.NumeroReferencia AS NumeroReferencia, ");
            sql.Append(@" param.ReceitaCodigo AS ReceitaCodigo, ");
            sql.Append(@" param.DataInicioCalculo AS DataParaInicioDoCalculo, ");
            sql.Append(@" sist.Descricao AS SistemaOrigem ");


            sql.Append(" FROM BELVEVIKECONT.Documento AS doc ");
            // Every join is inner, so a document is listed only when each related row exists.
            // TipoDocumento supplies no selected column and acts only as that filter. A document
            // with several ParametrosDoc rows appears once per row.
            sql.Append(" INNER JOIN BELVEVIKECONT.ParametrosDoc AS param ON param.DocumentoId = doc.DocumentoId ");
            sql.Append(" INNER JOIN BELVEVIKECONT.TipoDocumento AS tp ON tp.TipoDocumentoId = param.CategoriaTipoId ");
            sql.Append(" INNER JOIN BELVEVIKECONT.Extensao AS ext ON ext.ExtensaoId = param.ExtensaoId ");
            sql.Append(" INNER JOIN BELVEVIKECONT.Sistema AS sist ON sist.SistemaId = param.SistemaId ");
            sql.Append(" INNER JOIN BELVEVIKECONT.Empresa AS emp ON emp.EmpresaId = doc.EmpresaId ");
            sql.Append(" INNER JOIN BELVEVIKECONT.TituloDocumento AS tit ON tit.TituloDocumentoID = param.DocumentoTipoId ");
            sql.Append(" WHERE doc.IntegracaoComandoId <> ?");
            // The parameter is added to make before the delegate is created, so only the Read
            // itself runs inside SqlRetryHelper.ExecuteAndCapture.
            make.AddParameter("p0", ComandoIntegracao.NaoIntegrado, DbType.Int32);
            return SqlRetryHelper.ExecuteAndCapture(() => make.Include<IntegracaoDocumentos>().Read(sql.ToString()).ToList());
        }

        /// <summary>
        /// Throws ArgumentNullException for a null entity. Otherwise it runs the UPDATE once,
        /// directly rather than through SqlRetryHelper, and any database exception propagates.
        /// </summary>
        public void Update(IntegracaoDocumentos entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            var sql = new StringBuilder();
            var make = _contextManager.Make;

            sql.Append(@"UPDATE BELVEVIKECONT.Documento ");
            sql.Append(@" SET ");
            sql.Append(@" SituacaoId = ? ");
            sql.Append(@" ,IntegracaoComandoId = ? ");
            sql.Append(@" WHERE DocumentoId = ?");
            // Here SituacaoId comes before IntegracaoComandoId in the SET list, so p0 carries the
            // situation and p1 the reset command, the reverse of the other Update methods. The
            // order of the AddParameter calls must follow the ? markers.
            make.AddParameter("p0", entity.Situacao, DbType.Int32);
            make.AddParameter("p1", ComandoIntegracao.NaoIntegrado, DbType.Int32);
            // DocumentoExternoId holds the value GetDocumentos read from doc.DocumentoId, so an
            // entity taken from that read updates its own row.
            make.AddParameter("p2", entity.DocumentoExternoId, DbType.Int32);
            make.Execute(sql.ToString());
        }
        #endregion
    }
}
