namespace Telvorix.Core.Data.BtrieveClient.Metadata.Enums
{
    /// <summary>
    /// Enum para o inicio da busca.
    /// </summary>
    public enum StartSearch
    {
        /// <summary>
        /// An unset StartSearch field defaults to UC.
        /// </summary>
        UC = 0,

        EG = 1
    }
}
