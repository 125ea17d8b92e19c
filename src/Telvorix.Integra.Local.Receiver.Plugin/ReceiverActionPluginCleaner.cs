namespace Telvorix.Integra.Local.Receiver.Plugin
{
    public static class ReceiverActionPluginCleaner
    {
        #region ## PUBLIC STATIC ##

        /// <summary>
        /// Libera a memória do payload.
        /// OBS: Esta operação é necessária para liberar a memória do payload retornado entre o domínio e o aplicativos.
        /// </summary>
        /// <param name="payload">Payload que será limpo</param>
        public static void CleanPayload(ReceiverActionPluginPayload payload)
        {
            // A null payload is ignored. Otherwise Clean drops the payload's references to its
            // data and metadata.
            if (payload != null)
                payload.Clean();
        }

        #endregion
    }
}
