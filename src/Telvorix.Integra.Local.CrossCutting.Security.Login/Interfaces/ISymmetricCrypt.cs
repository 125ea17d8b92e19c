/*
 * Contract for string encryption and decryption with a key and IV supplied by the caller.
 */
namespace Telvorix.Integra.Local.CrossCutting.Security.Login.Interfaces
{
    public interface ISymmetricCrypt
    {
        string Encrypt(string plainText, string key, string iv);
        string Decrypt(string encryptedText, string key, string iv);
    }
}
