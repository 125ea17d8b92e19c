/*
 * Names, by its Database string, the database whose info is asked for.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class EnvironmentDataBaseInfoRequestModel
    {
        public string Database { get; set; }
    }
}
