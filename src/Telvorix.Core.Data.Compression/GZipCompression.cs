/*
 * Gzip-compresses UTF-8 text, byte arrays or streams and restores them, optionally carrying the
 * compressed bytes as Base64 text. Each string and byte-array overload converts its input and ends
 * in the Stream overload, which does the actual work. Base64 and UTF-8 are applied only at the
 * outer edges, so CompressToBase64 output round-trips through DecompressToString(string).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Telvorix.Core.Data.Compression.Contracts;

namespace Telvorix.Core.Data.Compression
{
    public class GZipCompression : IGZipCompression
    {
        #region Methods

        /// <summary>
        /// Overloads without a flag pass false, which selects CompressionLevel.Optimal.
        /// </summary>
        public string CompressToBase64(string input) => this.CompressToBase64(input, false);

        public string CompressToBase64(string input, bool fastest) => Convert.ToBase64String(this.Compress(input, fastest));


        public string CompressToBase64(byte[] input) => this.CompressToBase64(input, false);

        public string CompressToBase64(byte[] input, bool fastest) => Convert.ToBase64String(this.Compress(input, fastest));


        public byte[] Compress(string input) => this.Compress(input, false);

        public byte[] Compress(string input, bool fastest)
        {
            // UTF-8 here matches the decoding in DecompressToString.
            byte[] encoded = Encoding.UTF8.GetBytes(input);

            return this.Compress(encoded, fastest);
        }


        public byte[] Compress(byte[] input) => this.Compress(input, false);

        public byte[] Compress(byte[] input, bool fastest)
        {
            return this.Compress(new MemoryStream(input), fastest);
        }


        public byte[] Compress(Stream input) => this.Compress(input, false);

        public byte[] Compress(Stream input, bool fastest)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            using (MemoryStream output = new MemoryStream())
            {
                // The GZipStream must be disposed before ToArray, because disposing writes the
                // final compressed block and gzip footer.
                using (GZipStream gzipStream = new GZipStream(output, fastest ? CompressionLevel.Fastest : CompressionLevel.Optimal))
                {
                    // Reads from the stream's current position to its end and leaves the caller's
                    // stream open.
                    input.CopyTo(gzipStream);
                }

                // ToArray still works on a MemoryStream that was closed when the GZipStream was
                // disposed.
                return output.ToArray();
            }
        }


        public string DecompressToString(string input)
        {
            byte[] output = this.Decompress(input);

            return Encoding.UTF8.GetString(output, 0, output.Length);
        }

        public string DecompressToString(byte[] input)
        {
            byte[] output = this.Decompress(input);

            return Encoding.UTF8.GetString(output, 0, output.Length);
        }


        public byte[] Decompress(string input)
        {
            // Non-Base64 text makes this throw FormatException.
            var compressed = Convert.FromBase64String(input);

            return this.Decompress(compressed);
        }

        public byte[] Decompress(byte[] input)
        {
            var inputStream = new MemoryStream(input);

            return this.Decompress(inputStream);
        }

        public byte[] Decompress(Stream input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            using (MemoryStream output = new MemoryStream())
            {
                // Without leaveOpen, disposing the GZipStream also closes the caller's input
                // stream.
                using (GZipStream gzipStream = new GZipStream(input, CompressionMode.Decompress))
                {
                    gzipStream.CopyTo(output);
                }

                return output.ToArray();
            }
        }

        #endregion
    }
}
