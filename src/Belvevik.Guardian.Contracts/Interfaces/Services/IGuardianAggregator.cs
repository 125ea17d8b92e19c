using System;
using System.IO.Pipes;
using System.Threading.Tasks;
using Belvevik.Guardian.Contracts.Args;

namespace Belvevik.Guardian.Contracts.Interfaces.Services
{
    /// <summary>
    /// Integrações
    /// </summary>
    public interface IGuardianAggregator<TPipe> : IDisposable where TPipe : PipeStream
    {
        /// <summary>
        /// Name pipe
        /// </summary>
        string PipeName { get; }

        /// <summary>
        /// Pipe
        /// </summary>
        TPipe Pipe { get; }

        /// <summary>
        /// Start async Execute
        /// </summary>
        Action<IGuardianAggregator<TPipe>> AsyncReaderStart { get; }

        /// <summary>
        /// Verificar se esta conectado
        /// </summary>
        bool IsConnected();

        /// <summary>
        /// Eventhanddler
        /// </summary>
        /// <param name="dataReceived">dataReceived</param>
        void AddDataReceived(Action<GuardianEventArgs> dataReceived);

        /// <summary>
        /// Event Host Close
        /// </summary>
        /// <param name="pipeClosed">pipeClosed</param>
        void AddPipeClosed(Action pipeClosed);

        /// <summary>
        /// Event Host Conected
        /// </summary>
        /// <param name="pipeConnected">pipeConnected</param>
        void AddPipeConnected(Action<string> pipeConnected);

        /// <summary>
        /// Stop
        /// </summary>
        void StopGuardian();
        
        /// <summary>
        /// Enviar mensagem interativa
        /// </summary>
        /// <param name="value">Mensagem</param>
        Task WriteString(GuardianEventArgs value);

        /// <summary>
        /// Sends a plain text message over the pipe. The overload above takes a GuardianEventArgs,
        /// which carries raw data with its length, a message and the interaction type.
        /// </summary>
        Task WriteString(string value);

        /// <summary>
        /// Start Reader String Async
        /// </summary>
        void StartStringReaderAsync();

        /// <summary>
        /// Start Reader Byte
        /// </summary>
        void StartByteReaderAsync();

        /// <summary>
        /// Connect
        /// </summary>
        void Connect();

        /// <summary>
        /// Connectando
        /// </summary>
        Task ConnectAsync();
    }
}
