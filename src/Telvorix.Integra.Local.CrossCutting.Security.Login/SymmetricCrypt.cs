/*
 * Encrypts and decrypts strings with AES in GCM mode through BouncyCastle. The public methods
 * decode the hex key and IV with HexToByte and pass them to byte-array overloads. Ciphertext is
 * the Base64 of the encrypted bytes followed by a 128-bit tag, with no associated data. Decryption
 * verifies the tag and returns UTF-8 text with trailing CR, LF and NUL removed.
 */
using System;
using System.Globalization;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Telvorix.Integra.Local.CrossCutting.Security.Login.Interfaces;

namespace Telvorix.Integra.Local.CrossCutting.Security.Login
{
    public class SymmetricCrypt : ISymmetricCrypt
    {
        /// <summary>
        /// Tag length in bits; 128 adds 16 bytes to each ciphertext and must match on both sides.
        /// </summary>
        private const int _macBitSize = 128;

        public SymmetricCrypt()
        {
        }

        /// <summary>
        /// The key must decode to 16, 24 or 32 bytes for AES, or initialisation throws.
        /// </summary>
        public string Encrypt(string plainText, string key, string iv)
        {
            var encryptedText = Encrypt(plainText, HexToByte(key), HexToByte(iv));
            return encryptedText;
        }

        public string Decrypt(string encryptedText, string key, string iv)
        {
            var plainText = Decrypt(encryptedText, HexToByte(key), HexToByte(iv));
            return plainText;
        }

        private static string Encrypt(string plainText, byte[] key, byte[] iv)
        {
            var cipherText = string.Empty;

            var plainBytes = Encoding.UTF8.GetBytes(plainText);
            var cipher = new GcmBlockCipher(new AesEngine());
            var parameters = new AeadParameters(new KeyParameter(key), _macBitSize, iv, null);
            cipher.Init(true, parameters);
            // For encryption, the output size is the plaintext length plus the tag: 10 bytes give
            // 26, which Base64 encodes as 36 characters.
            var cipherBytes = new byte[cipher.GetOutputSize(plainBytes.Length)];
            var returnBytes = cipher.ProcessBytes(plainBytes, 0, plainBytes.Length, cipherBytes, 0);
            cipher.DoFinal(cipherBytes, returnBytes);
            cipherText = Convert.ToBase64String(cipherBytes);

            return cipherText;
        }

        private static string Decrypt(string encryptedText, byte[] key, byte[] iv)
        {
            var plainText = string.Empty;

            var cipherBytes = Convert.FromBase64String(encryptedText);
            var cipher = new GcmBlockCipher(new AesEngine());
            var parameters = new AeadParameters(new KeyParameter(key), _macBitSize, iv, null);
            cipher.Init(false, parameters);
            // For decryption, the output size drops the 16 tag bytes; DoFinal throws
            // InvalidCipherTextException if the tag does not match.
            var plainBytes = new byte[cipher.GetOutputSize(cipherBytes.Length)];
            var returnBytes = cipher.ProcessBytes(cipherBytes, 0, cipherBytes.Length, plainBytes, 0);
            cipher.DoFinal(plainBytes, returnBytes);

            plainText = Encoding.UTF8.GetString(plainBytes);
            var caracteresIndesejadosChar = "\r\n\0".ToCharArray();
            // Strips any run of trailing CR, LF and NUL characters, including ones that were part
            // of the encrypted text.
            plainText = plainText.TrimEnd(caracteresIndesejadosChar);
            return plainText;
        }

        private static byte[] HexToByte(string hexStr)
        {
            if (hexStr == null)
            {
                throw new ArgumentNullException(nameof(hexStr));
            }

            // An odd-length string loses its last character, and a non-hex character makes
            // byte.Parse throw FormatException.
            var num = hexStr.Length / 2;
            var result = new byte[num];

            for (var i = 0; i < num; i++)
            {
                var low = byte.Parse(hexStr.Substring(2 * i, 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                var high = byte.Parse(hexStr.Substring((2 * i) + 1, 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                // The first character of each pair ends up in the high nibble: "1F" gives low 1
                // and high 15, and 15 | (1 << 4) = 31, which is 0x1F.
                var val = high | (low << 4);
                result[i] = (byte)val;
            }

            return result;
        }
    }
}
