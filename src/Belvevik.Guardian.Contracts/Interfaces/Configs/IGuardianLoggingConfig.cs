namespace Belvevik.Guardian.Contracts.Interfaces.Configs
{
    /// <summary>
    /// Configurações do Logging
    /// </summary>
    public interface IGuardianLoggingConfig
    {
        /// <summary>
        /// Recuperar valor pelo parametro
        /// </summary>
        string GetByName(string name);

        /// <summary>
        /// DiretorioDoLog
        /// </summary>
        string GetLogPath();

        /// <summary>
        /// Nome do arquivo de log
        /// </summary>
        string GetLog();

        /// <summary>
        /// Converter o valor em inteiro
        /// </summary>
        /// <param name="name">nome do paramento</param>
        /// <param name="defaults">valor padrão</param>
        /// <returns>valor</returns>
        int TryParse(string name, int defaults);

        /// <summary>
        /// Retorna o nivel do Log
        /// </summary>
        int GetLevel();
    }
}
