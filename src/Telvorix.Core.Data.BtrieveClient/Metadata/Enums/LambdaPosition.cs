/*
 * Byte-sized tag with None as its default. Left, Right and Body are 1, 2 and 3.
 */
namespace Telvorix.Core.Data.BtrieveClient.Metadata.Enums
{
    public enum LambdaPosition : byte
    {
        None = 0,

        Left,

        Right,

        Body
    }
}
