namespace Belvevik.Guardian.Contracts.Interfaces.Services
{
    /// <summary>
    /// Contract for the hosted service: its Windows service name, plus starting and stopping the
    /// interactive run.
    /// </summary>
    public interface IGuardianService
    {
        /// <summary>
        /// Nome do serviço do windows
        /// </summary>
        string ServiceName { get; set; }
        
        /// <summary>
        /// Parar execução interativa
        /// </summary>
        void StopInteractive();
        
        /// <summary>
        /// STart execução interativa
        /// </summary>
        /// <param name="args">argumentos</param>
        void StartInteractive(string[] args);
    }
}
