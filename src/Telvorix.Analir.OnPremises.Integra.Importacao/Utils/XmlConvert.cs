/*
 * Deserializes XML into a model of type T with XmlSerializer, from a file read through a
 * StreamReader or an XmlReader, or from an XElement. Each call builds a new serializer, and the
 * result is null when the deserialized object is not a T.
 */
using Telvorix.Analir.OnPremises.Integra.Importacao.Model;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Utils
{
    public static class XmlConvert<T> where T : class
    {
        /// <summary>
        /// Serializa XML.
        /// </summary>
        /// <returns>Model declarado.</returns>
        public static T Serialize(string pathFile)
        {
            System.Xml.Serialization.XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            // The reader is disposed when the method returns, which closes the file.
            using (StreamReader streamReader = new StreamReader(pathFile))
            {
                return xmlSerializer.Deserialize(streamReader) as T;
            }
        }

        /// <summary>
        /// Serializa XML.
        /// </summary>
        /// <returns>Model declarado.</returns>
        public static T Serialize(XElement elementXml)
        {
            System.Xml.Serialization.XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

            // Reads the element and its content through the element's own reader, with no file
            // involved.
            return xmlSerializer.Deserialize(elementXml.CreateReader()) as T;
        }

        /// <summary>
        /// Serializa XML.
        /// </summary>
        /// <returns>Model declarado.</returns>
        public static T DeSerialize(string pathFile)
        {
            System.Xml.Serialization.XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (XmlReader reader = XmlReader.Create(pathFile))
            {
                return serializer.Deserialize(reader) as T;
            }
        }
    }
}
