using System;
using System.Text;

namespace Telvorix.Integra.Local.Receiver.Plugin
{
    /// <summary>
    /// Representa o payload de uma execução
    /// </summary>
    public class ReceiverActionPluginPayload : MarshalByRefObject
    {
        #region ## CONSTRUCTORS ##

        /// <summary>
        /// Cria uma nova instância da classe <see cref="ReceiverActionPluginPayload"/>
        /// </summary>
        public ReceiverActionPluginPayload(byte[] data, ReceiverActionPluginPayloadMetadata metadata)
        {
            // The array is kept as given, without a copy. Later changes the caller makes to it are
            // visible through GetData.
            _data = data;
            Metadata = metadata;
        }


        #endregion

        #region ## PROPERTIES ##

        /// <summary>
        /// Obtém os metadados do payload para esta instância.
        /// </summary>
        public ReceiverActionPluginPayloadMetadata Metadata { get; private set; }

        #endregion

        #region ## PUBLIC METHODS ##

        /// <summary>
        /// Obtém os dados do payload desta instância.
        /// </summary>
        public byte[] GetData()
        {
            // Returns the stored array itself. After Clean it returns null.
            return _data;
        }

        /// <summary>
        /// Relata os dados codificados a partir da codificação informada.
        /// </summary>
        /// <param name="encoding">Codificação exemplo: UTF8, UNICODE ou  UTF32</param>
        public string EncodedData(Encoding encoding)
        {
            if (encoding == null)
                throw new ArgumentNullException("encoding");
            // After Clean the data is null, and Encoding.GetString throws ArgumentNullException.
            return encoding.GetString(GetData());
        }

        /// <summary>
        /// Relata os dados codificados a partir do nome de uma codificação conhecida.
        /// </summary>
        /// <param name="encoding">Nome da codificação. Exemplo: UTF-8, UNICODE ou UTF-32</param>
        public string EncodedData(string encoding)
        {
            // Encoding.GetEncoding throws ArgumentException for a name it does not recognise.
            return EncodedData(Encoding.GetEncoding(encoding));
        }

        /// <summary>
        /// Relata os dados codificados a partir da codificação UTF8.
        /// </summary>
        public string EncodedData()
        {
            return EncodedData(Encoding.UTF8);
        }

        #endregion

        #region ## INTERNAL METHODS ##

        /// <summary>
        /// Limpe os dados da memória
        /// </summary>
        internal void Clean()
        {
            // Both references are cleared, so Metadata becomes null. Callers must not use the
            // payload after it has been cleaned.
            Metadata = null;
            _data = null;
        }

        #endregion

        #region ## FIELDS ##

        private byte[] _data;

        #endregion
    }
}
