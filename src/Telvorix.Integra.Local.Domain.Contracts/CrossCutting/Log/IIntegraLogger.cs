/*
 * Logging contract in which every call names its caller, with debug, success, info, warning and
 * error levels. Errors take a message, an exception or both.
 */
using System;

namespace Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log
{
    public interface IIntegraLogger
    {
        void Debug(string caller, string message);
        void Success(string caller, string message);
        void Error(string caller, Exception exception);
        void Error(string caller, string message);
        void Error(string caller, string message, Exception exception);
        void Warning(string caller, string message);
        void Info(string caller, string message);
    }
}
