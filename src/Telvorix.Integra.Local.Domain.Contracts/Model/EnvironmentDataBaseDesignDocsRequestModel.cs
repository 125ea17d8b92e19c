/*
 * Request model naming one database by its Database string.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class EnvironmentDataBaseDesignDocsRequestModel
    {
        public string Database { get; set; }
    }
}
