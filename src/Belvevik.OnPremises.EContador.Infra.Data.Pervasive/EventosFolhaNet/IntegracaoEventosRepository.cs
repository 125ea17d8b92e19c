/*
 * Reads Eventos rows that still carry a pending integration command and records the integration
 * result for each event. RetornaIntegracoes returns rows whose IntegracaoComandoId differs from
 * ComandoIntegracao.NaoIntegrado, ordered by EventoId. Atualizar writes the status into
 * StatusIntegradorId and resets the command to NaoIntegrado, so the event drops out of later
 * reads. Both methods log failures and return false or an empty list instead of throwing.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.EventosFolhaNet;
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.EventosFolhaNet;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Telvorix.Core.Data.Contracts.Context;

namespace Belvevik.OnPremises.EContador.Infra.Data.Pervasive.EventosFolhaNet
{
    public class IntegracaoEventosRepository : IIntegracaoEventosRepository
    {
        #region Fields

        private readonly ILogging _logging;
        private readonly IContextManager _contextManager;

        #endregion

        #region ctor
        public IntegracaoEventosRepository(ILogging logging, IContextManager contextManager)
        {
            _logging = logging;
            _contextManager = contextManager;
        }
        #endregion

        #region Implementation of IIntegracaoEventosRepository

        public bool Atualizar(StatusIntegracao situacaoId, int eventoId)
        {
            try
            {
                // The status column here is StatusIntegradorId, which RetornaIntegracoes reads
                // back under the alias SituacaoId.
                string sql = @"UPDATE BELVEVIKECONT.Eventos SET
                                  IntegracaoComandoId = ?,
                                  StatusIntegradorId = ?
                               WHERE EventoId = ?";
                // SqlRetryHelper is written fully qualified because its namespace is not imported
                // in this file. The delegate rebuilds the command from _contextManager.Make on
                // each run and binds command, status and event id in the order of the ? markers.
                return Belvevik.OnPremises.EContador.Infra.Data.Pervasive.Helper.SqlRetryHelper.ExecuteAndCapture(() => Convert
                    .ToBoolean(_contextManager.Make
                                              .AddParameter("p0", ComandoIntegracao.NaoIntegrado, DbType.Int32)
                                              .AddParameter("p1", situacaoId, DbType.Int32)
                                              .AddParameter("p2", eventoId, DbType.Int32)
                                              .Execute(sql.ToString())));
            }
            catch (Exception e)
            {
                // Errors are logged under the class name and reported as false.
                _logging.TrackException(GetType().Name, e);
                return false;
            }
        }

        public IEnumerable<IntegracaoEventos> RetornaIntegracoes()
        {
            try
            {
                var make = _contextManager.Make;
                // Unlike Atualizar, this read is not passed through SqlRetryHelper. ORDER BY
                // EventoId returns the list in ascending id order.
                var sql = @"
                                SELECT
                                  EventoId,
                                  Codigo AS EventoCodigo,
                                  Descricao AS EventoDescricao,
                                  Complemento AS EventoComplemento,	
                                  Observacao AS EventoObservacao,	
                                  TipoUnidade AS EventoTipoUnidade,	
                                  TipoNatureza AS EventoTipoNatureza,	
                                  Tipo AS EventoTipo,	
                                  Ativo AS EventoAtivo,	
                                  StatusIntegradorId AS SituacaoId,
                                  IntegracaoComandoId
                                FROM BELVEVIKECONT.Eventos
                                WHERE IntegracaoComandoId <> ?
                                ORDER BY EventoId";

                make.AddParameter("p0", ComandoIntegracao.NaoIntegrado, DbType.Int32);
                return make.Include<IntegracaoEventos>().Read(sql).ToList();
            }
            catch (Exception e)
            {
                // An exception yields an empty list, the same result as having no pending events.
                _logging.TrackException(GetType().Name, e);
                return new List<IntegracaoEventos>();
            }
        }

        #endregion
    }
}
