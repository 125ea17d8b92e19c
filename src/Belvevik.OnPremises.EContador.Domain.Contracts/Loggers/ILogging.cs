using System;
using System.Collections.Generic;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Loggers
{
    /// <summary>
    /// Logger contract. Every method takes caller first, so each entry names the method it came
    /// from. TrackException has four overloads: message only, exception only, message with
    /// exception, and message with exception plus a details dictionary of extra key and value
    /// pairs. Debug writes the separator line meant to bracket the other calls. DirLog is fixed
    /// once the logger is constructed.
    /// </summary>
    public interface ILogging
    {
        /// <summary>
        /// Retorna o diretório atual que foi configurado o log na aplicação.
        /// Ele vai ser setado no construtor.
        /// </summary>
        string DirLog { get; }

        /// <summary>
        /// Grava uma linha completa espaçada nas mensagens de Log.
        /// Usar esse método antes e depois de chamar os demais métodos que geram logs na aplicação.
        /// </summary>
        /// <param name="caller">Método que está sendo chamada</param>
        /// <param name="message">Mensagem para explicar o que foi feito até o momento</param>
        void Debug(string caller, string message);

        /// <summary>
        /// Grava um log de sucesso na execução da função que foi chamada.
        /// </summary>
        /// <param name="caller">Método que está sendo chamada</param>
        /// <param name="message">Mensagem para explicar o que foi feito até o momento</param>
        void Success(string caller, string message);

        /// <summary>
        /// Grava um Log de Exception na execução da função que foi chamada.
        /// </summary>
        /// <param name="caller">Método que está sendo chamada</param>
        /// <param name="exception">Ocorrência de uma excessão do sistema</param>
        void TrackException(string caller, Exception exception);

        /// <summary>
        /// Grava um orientação Log de Exception na execução da função que foi chamada.
        /// </summary>
        /// <param name="caller">Método que está sendo chamada</param>
        /// <param name="message">Mensagem</param>
        void TrackException(string caller, string message);


        /// <summary>
        /// Grava um orientação Log de Exception na execução da função que foi chamada.
        /// </summary>
        /// <param name="caller">Método que está sendo chamada</param>
        /// <param name="exception">Ocorrência de uma excessão do sistema</param>
        void TrackException(string caller, string message, Exception exception);


        /// <summary>
        /// Grava um orientação Log de Exception na execução da função que foi chamada.
        /// </summary>
        /// <param name="caller">Método que está sendo chamada</param>
        /// <param name="message">Mensagem</param>
        /// <param name="exception">Ocorrência de uma excessão do sistema</param>
        /// <param name="details">Detalhes descritos na dictionary</param>
        void TrackException(string caller, string message, Exception exception, Dictionary<string, string> details);
        /// <summary>
        /// Grava um log de aviso se algo não sair como o planejado.
        /// </summary>
        /// <param name="caller">Método que está sendo chamada</param>
        /// <param name="message">Mensagem para explicar o que foi feito até o momento</param>
        void Warning(string caller, string message);

        /// <summary>
        /// Grava um log de orientação durante o decorrer do processo.
        /// </summary>
        /// <param name="caller">Método que está sendo chamada</param>
        /// <param name="message">Mensagem para explicar o que foi feito até o momento</param>
        void Info(string caller, string message);
    }
}
