/*
 * Declares GZip compression of strings, byte arrays and streams into bytes or Base64 text, and the
 * matching decompression.
 */
using System.IO;

namespace Telvorix.Core.Data.Compression.Contracts
{
    public interface IGZipCompression
    {
        string CompressToBase64(string input);

        /// <summary>
        /// Every input kind for compression has an overload with a fastest flag; decompression has
        /// none.
        /// </summary>
        string CompressToBase64(string input, bool fastest);

        string CompressToBase64(byte[] input);

        string CompressToBase64(byte[] input, bool fastest);

        byte[] Compress(string input);

        byte[] Compress(string input, bool fastest);

        byte[] Compress(byte[] input);

        byte[] Compress(byte[] input, bool fastest);

        byte[] Compress(Stream input);

        byte[] Compress(Stream input, bool fastest);

        string DecompressToString(string input);

        string DecompressToString(byte[] input);

        byte[] Decompress(string input);

        byte[] Decompress(byte[] input);

        byte[] Decompress(Stream input);
    }
}
