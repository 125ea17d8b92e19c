/*
 * Key-value cache row like Cache, but storing its value as text.
 */
using SQLite;

namespace Telvorix.AnalirLight.Persistence.Models
{
    public class CacheNew
    {
        [PrimaryKey, MaxLength(150)]
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
