namespace Belvevik.Guardian.Contracts.Enums
{
    /// <summary>
    /// Tipos de interações realizadas na comunicação Monitor x Agentes
    /// </summary>
    public enum TypeInteraction : byte
    {
        /// <summary>
        /// Default
        /// </summary>
        None = 0,

        /// <summary>
        /// Comando para Resetar Agente
        /// </summary>
        Reset,

        /// <summary>
        /// Resposta da ultima interacao
        /// </summary>
        Response,
    }
}
