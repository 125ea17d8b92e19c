/*
 * Settings that hold a command timeout and a scope string for data access.
 */
namespace Telvorix.Core.Data.Contracts.Config
{
    public class DataConfig
    {
        public int CommandTimeout { get; set; }
        public string Scope { get; set; }
    }
}
