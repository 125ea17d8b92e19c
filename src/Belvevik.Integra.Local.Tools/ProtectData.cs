/*
 * Encrypts and decrypts data with Windows DPAPI in machine scope and exposes the operations to COM
 * clients. The string methods encode text as UTF-8, pass it to the byte methods and carry the
 * ciphertext as Base64. A string returned by ProtectDataForCurrentMachine is therefore the input
 * UnprotectDataForCurrentMachine expects.
 */
#region

using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

#endregion

namespace Belvevik.Integra.Local.Tools
{
    public interface IProtectData
    {
        string ProtectDataForCurrentMachine(string data);
        string UnprotectDataForCurrentMachine(string data);
        byte[] ProtectDataForCurrentMachine(byte[] data);
        byte[] UnprotectDataForCurrentMachine(byte[] data);
    }

    [Guid("A0D27311-D7A2-4E09-AF30-5950B461B8ED")]
    [ProgId("Belvevik.Integra.Local.Tools.ProtectData")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IProtectData))]
    [ComVisible(true)]
    public class ProtectData : IProtectData
    {
        /// <summary>
        /// Protect and Unprotect must be given the same entropy. Data protected with other entropy
        /// fails to decrypt here and comes back empty.
        /// </summary>
        private readonly byte[] _aditionalEntropy = {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        [ComVisible(true)]
        public string ProtectDataForCurrentMachine(string data)
        {
            return Convert.ToBase64String(ProtectDataForCurrentMachine(Encoding.UTF8.GetBytes(data)));
        }

        [ComVisible(false)]
        public byte[] ProtectDataForCurrentMachine(byte[] data)
        {
            try
            {
                // LocalMachine scope lets any process on this machine decrypt the result, but the
                // result cannot be decrypted on another machine.
                return ProtectedData.Protect(data, _aditionalEntropy, DataProtectionScope.LocalMachine);
            }
            catch (CryptographicException)
            {
                // Failure is reported as an empty array rather than an exception, so callers must
                // check the length.
                return new byte[0];
            }
        }

        [ComVisible(true)]
        public string UnprotectDataForCurrentMachine(string data)
        {
            // Invalid Base64 raises FormatException here, outside the decrypt's catch. A failed
            // decrypt gives empty bytes and so an empty string.
            return Encoding.UTF8.GetString(UnprotectDataForCurrentMachine(Convert.FromBase64String(data)));
        }

        [ComVisible(false)]
        public byte[] UnprotectDataForCurrentMachine(byte[] data)
        {
            try
            {
                return ProtectedData.Unprotect(data, _aditionalEntropy, DataProtectionScope.LocalMachine);
            }
            catch (CryptographicException)
            {
                return new byte[0];
            }
        }
    }
}
