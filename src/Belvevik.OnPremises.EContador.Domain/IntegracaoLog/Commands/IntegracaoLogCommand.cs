/*
 * Command that carries one integration log entry: the constructor copies its arguments into a new
 * LogIntegracao that the base Command holds as its entity, which IntegracaoLogHandler adds to the
 * log repository.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities;
using Telvorix.Core.Domain.Messages;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoLog.Commands
{
    public class IntegracaoLogCommand : Command<LogIntegracao>
    {
        /// <summary>
        /// The last three ids default to null, so callers logging a document, contract or employee
        /// can leave out the vacation fields.
        /// </summary>
        public IntegracaoLogCommand(int idComandoIntegracao, int? idUsuario, int? idEmpresa, int? idProemp,
            string mensagem, int? idDocumento, int? idContrato, int? idFuncionario, int? idPrevisaoFerias = null, int? idFerias = null, int? idEventos = null)
            : base(new LogIntegracao
            {
                IntegracaoComandoId = idComandoIntegracao,
                UsuarioId = idUsuario,
                EmpresaId = idEmpresa,
                ProempConfigId = idProemp,
                Mensagem = mensagem,
                DocumentoId = idDocumento,
                ContratoId = idContrato,
                FuncionarioId = idFuncionario,
                PrevisaoFeriasId = idPrevisaoFerias,
                FeriasId = idFerias,
                EventosId = idEventos
            })
        {
        }

        /// <summary>
        /// Accepts every command, whatever its fields hold.
        /// </summary>
        public override bool IsValid()
        {
            return true;
        }
    }
}
