namespace Belvevik.Guardian.Contracts.Interfaces.Configs
{
    /// <summary>
    /// Configurações do Monitor
    /// </summary>
    public interface IGuardianConfig
    {
        /// <summary>
        /// Tempo de espera para a proxima ação
        /// </summary>
        int WaitTimeForNextInteraction();
    }
}
