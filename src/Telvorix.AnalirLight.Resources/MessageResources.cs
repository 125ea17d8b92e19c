namespace Telvorix.AnalirLight.Resources
{
    /// <summary>
    /// Status and validation texts. The status texts are stored in the local SQLite history and compared
    /// with string.Equals: their text is data, do not change it.
    /// </summary>
    public static class MessageResources
    {
        public static string msgStoredCache => "Armazenado na fila local";
        public static string msgUpdatedInLocalDb => "Atualizado na fila local";
        public static string msgDeletedFromLocalCacheDb => "Removido da fila local";
        public static string msgSyncSuccess => "Sincronizado";
        public static string msgSyncFailRetry => "Falha na sincronização, nova tentativa agendada";
        public static string msgSyncFailed => "Falha na sincronização";
        public static string msgFileOrPathInvalid => "Arquivo ou caminho inválido";
        public static string msgAnoExercicio => "Ano de exercício inválido.";
        public static string msgFileNome => "Nome do arquivo inválido.";
        public static string msgDeclaranteCpf => "CPF do declarante inválido.";
        public static string msgDeclaranteCpfWithFileName => "O CPF do declarante não confere com o nome do arquivo.";
    }
}
