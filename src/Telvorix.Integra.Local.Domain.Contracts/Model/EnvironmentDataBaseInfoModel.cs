/*
 * Holds two flags for one database: Exists and CompactRunning.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class EnvironmentDataBaseInfoModel
    {
        public bool Exists { get; set; }

        public bool CompactRunning { get; set; }
    }
}
