/*
 * Connection states. Open is 0, so an unset ConnectionState reads as Open.
 */
namespace Telvorix.Core.Data.BtrieveClient.Metadata.Enums
{
    public enum ConnectionState
    {
        Open = 0,

        Close = 1,

        Stop = 25
    }
}
