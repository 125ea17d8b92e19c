/*
 * Operation codes for the Btrieve call, stored as 16-bit values because the enum is based on
 * short.
 */
namespace Telvorix.Core.Data.BtrieveClient.Metadata.Enums
{
    /// <summary>
    /// Códigos das operações BTRCALL.
    /// </summary>
    public enum Function : short
    {
        /// <summary>
        /// Each value is set explicitly, so reordering or adding members leaves existing codes
        /// unchanged.
        /// </summary>
        Open = 0,
        Close = 1,
        Insert = 2,
        Update = 3,
        Delete = 4,
        GetEqual = 5,
        GetNext = 6,
        GetGreaterOrEqual = 9,
        GetFirst = 12,
        Create = 14,
        Stat = 15,
        BeginTransaction = 19,
        EndTransaction = 20,
        AbortTransaction = 21,
        StepNext = 24,
        Reset = 28,
        SetOwner = 29,
        StepFirst = 33,
        GetExtended = 36,
        BeginConcurrentTransaction = 1019
    }
}
