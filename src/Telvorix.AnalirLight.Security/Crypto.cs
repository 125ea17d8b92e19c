using System.Security.Cryptography;

namespace Telvorix.AnalirLight.Security
{
    /// <summary>
    /// DPAPI protection bound to the Windows user that runs the program.
    /// </summary>
    public static class Crypto
    {
        public static byte[] ProtectDataForCurrentLoggedUser(byte[] data)
        {
            return ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser);
        }

        /// <returns>null when the data was not protected for this user</returns>
        public static byte[] UnprotectDataForCurrentLoggedUser(byte[] data)
        {
            try
            {
                return ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }
    }
}
