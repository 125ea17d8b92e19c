/*
 * Holds a path and a name as separate, unvalidated strings.
 */
namespace Telvorix.AnalirLight.Data.Models
{
    public class PublicationFile
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
    }
}
