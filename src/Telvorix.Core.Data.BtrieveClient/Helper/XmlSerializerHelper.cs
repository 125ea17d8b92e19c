using System.IO;
using System.Xml.Serialization;

namespace Telvorix.Core.Data.BtrieveClient.Helper
{
    /// <summary>
    /// Lê e grava os dicionários (templates .DIR) como XML. O nome pode vir com a extensão do
    /// arquivo de dados (.BTR): o dicionário tem o mesmo nome com a extensão .DIR.
    /// </summary>
    public class XmlSerializerHelper
    {
        private const string Extension = ".DIR";
        private readonly string _pass;

        public XmlSerializerHelper() : this(null)
        {
        }

        public XmlSerializerHelper(string pass) => _pass = pass;

        public T Read<T>(string folder, string fileName) where T : class
        {
            var path = Path.Combine(folder ?? string.Empty, Path.ChangeExtension(fileName, Extension));
            if (!File.Exists(path))
                return null;

            using (var stream = File.OpenRead(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        public void Save<T>(T entity, string folder, string fileName, string extension)
        {
            var path = Path.Combine(folder ?? string.Empty, Path.ChangeExtension(fileName, extension));
            using (var stream = File.Create(path))
                new XmlSerializer(typeof(T)).Serialize(stream, entity);
        }
    }
}
