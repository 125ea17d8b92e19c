using System;
using System.Collections.Generic;

namespace Belvevik.Guardian.Contracts.Interfaces.Services
{
    /// <summary>
    /// Serviço de log
    /// </summary>
    public interface IGuardianLogging
    {
        /// <summary>
        /// Log Debug
        /// </summary>
        /// <param name="caller">origem</param>
        /// <param name="message">mensagem</param>
        void Debug(string caller, string message);
        
        /// <summary>
        /// Log Success
        /// </summary>
        /// <param name="caller">origem</param>
        /// <param name="message">mensagem</param>
        void Success(string caller, string message);

        /// <summary>
        ///  Log Track Exception
        /// </summary>
        /// <param name="caller">origem</param>
        /// <param name="exception">exceção</param>
        void TrackException(string caller, Exception exception);
        
        /// <summary>
        ///  Log Track Exception
        /// </summary>
        /// <param name="caller">origem</param>
        /// <param name="message">mensagem</param>
        void TrackException(string caller, string message);

        /// <summary>
        /// Log Track Exception
        /// </summary>
        /// <param name="caller">origem</param>
        /// <param name="message">mensagem</param>
        /// <param name="exception">exceção</param>
        void TrackException(string caller, string message, Exception exception);
        
        /// <summary>
        /// Log Track Exception
        /// </summary>
        /// <param name="caller">origem</param>
        /// <param name="message">mensagem</param>
        /// <param name="exception">exceção</param>
        /// <param name="details">detalhes</param>
        void TrackException(string caller, string message, Exception exception, Dictionary<string, string> details);
        
        /// <summary>
        /// Log Warning 
        /// </summary>
        /// <param name="caller">origem</param>
        /// <param name="message">mensagem</param>
        void Warning(string caller, string message);
     
        /// <summary>
        /// Log Info
        /// </summary>
        /// <param name="caller">origem</param>
        /// <param name="message">mensagem</param>
        void Info(string caller, string message);
    }
}
