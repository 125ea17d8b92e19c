/*
 * Pad side. None (0) is the default, Left is 1 and Right is 2.
 */
namespace Telvorix.Core.Data.BtrieveClient.Metadata.Enums
{
    public enum PadPosition
    {
        None = 0,

        Left,

        Right
    }
}
