namespace Belvevik.Guardian.Contracts.Interfaces
{
    /// <summary>
    /// Runner
    /// </summary>
    public interface IGuardianRunner
    {
        /// <summary>
        /// Run Service
        /// </summary>
        void Run();

        /// <summary>
        /// Run Service Interactive
        /// </summary>
        /// <param name="args">argumentos</param>
        void RunInteractive(string[] args);
    }
}
