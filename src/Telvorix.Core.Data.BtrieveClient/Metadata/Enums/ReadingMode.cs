namespace Telvorix.Core.Data.BtrieveClient.Metadata.Enums
{
    /// <summary>
    /// Códigos de modo de leitura de registro.
    /// </summary>
    public enum ReadingMode : short
    {
        /// <summary>
        /// Members are out of numeric order, and each number is fixed, so add new ones without
        /// renumbering.
        /// </summary>
        None = 0,

        GetFirst = 12,

        Stat = 15,

        ProximoExtended = 36,

        AnteriorExtended = 37,

        GetGE = 9,

        GetNext = 6,

        StepNext = 24,

        StepFirst = 33,

        StepLast = 34,

        StepPrevious = 35
    }
}
