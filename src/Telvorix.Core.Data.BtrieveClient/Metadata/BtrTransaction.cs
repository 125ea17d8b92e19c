/*
 * Transaction step codes with a short underlying type, so casts to and from Int16 are lossless.
 */
namespace Telvorix.Core.Data.BtrieveClient.Metadata
{
    public enum BtrTransaction : short
    {
        None = 0,

        Begin = 1819,

        Commit = 20,

        RollBack = 21

    }
}
