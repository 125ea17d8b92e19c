/*
 * Key-value cache row: text key up to 150 characters, byte-array value.
 */
using SQLite;

namespace Telvorix.AnalirLight.Persistence.Models
{
    public class Cache
    {
        [PrimaryKey, MaxLength(150)]
        public string Key { get; set; }
        public byte[] Value { get; set; }
    }
}
