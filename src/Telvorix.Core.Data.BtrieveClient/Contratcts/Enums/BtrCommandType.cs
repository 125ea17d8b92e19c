namespace Telvorix.Core.Data.BtrieveClient.Contratcts.Enums
{
    /// <summary>
    /// Define os tipos de retorno da operação ExecuteReader via picture
    /// </summary>
    public enum BtrCommandType
    {
        /// <summary>
        /// Executa a operação get extended
        /// </summary>
        GetExtended = 0,
        /// <summary>
        /// Executa a operação get
        /// </summary>
        Get = 1
    }
}
