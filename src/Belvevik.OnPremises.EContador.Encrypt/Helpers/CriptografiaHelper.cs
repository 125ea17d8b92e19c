/*
 * Encrypts text into an uppercase hexadecimal string and decrypts such strings back, using a
 * Rijndael instance built from a caller-supplied key and IV given as text. Both public methods
 * first check their input and build the cipher through CriarInstanciaRijndael. They then stream
 * the text through a CryptoStream, and the hex helpers convert between the cipher bytes and the
 * string form. Encryption rethrows failures unless the input was blank, while decryption catches
 * every failure and hands back its input unchanged.
 */
using Belvevik.OnPremises.EContador.Encrypt.Resources;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Belvevik.OnPremises.EContador.Encrypt.Helpers
{
    /// <summary>
    /// Métodos para criptografar/descriptografar.
    /// Encoding: UTF-8
    /// </summary>
    public static class CriptografiaHelper
    {
        /// <summary>
        /// Each key and IV character becomes one byte, so a key of 16, 24 or 32 characters yields a
        /// 128, 192 or 256-bit key, and the 16-character IV fills one block of the default 128-bit
        /// block size.
        /// </summary>
        private static Rijndael CriarInstanciaRijndael(string chave, string vetorInicializacao)
        {
            if (chave == null || chave.Length != 16 && chave.Length != 24 && chave.Length != 32)
            {
                throw new Exception(EncryptResource.MessageTamanhoChaveCriptografia);
            }
            if (vetorInicializacao == null || vetorInicializacao.Length != 16)
            {
                throw new Exception(EncryptResource.MessageTamanhoVetorInicializacao);
            }
            var rijndael = Rijndael.Create();
            rijndael.Key = Encoding.ASCII.GetBytes(chave); ;
            rijndael.IV = Encoding.ASCII.GetBytes(vetorInicializacao);
            return rijndael;
        }
        /// <summary>
        /// Criptografar string.
        /// </summary>
        /// <param name="chave">Chave de criptografia.</param>
        /// <param name="vetorInicializacao">Vetor de inicialização.</param>
        /// <param name="textoNormal">Texto a ser criptografado.</param>
        /// <returns>Texto encriptado.</returns>
        public static string Criptografar(string chave, string vetorInicializacao, string textoNormal)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(textoNormal))
                {
                    // A null, empty or whitespace text reaches the catch below, which returns it
                    // unchanged instead of rethrowing.
                    throw new Exception(EncryptResource.MessageConteudoVazio);
                }
                using (var rijndael = CriarInstanciaRijndael(chave, vetorInicializacao))
                {
                    var encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);
                    using (var memory = new MemoryStream())
                    {
                        using (var crypto = new CryptoStream(memory, encryptor, CryptoStreamMode.Write))
                        {
                            // Disposing the writer and then the CryptoStream flushes the text and
                            // the final padded block into memory, so the bytes are read only after
                            // both have closed.
                            using (var writer = new StreamWriter(crypto))
                            {
                                writer.Write(textoNormal);
                            }
                        }
                        return ArrayBytesToHexString(memory.ToArray());
                    }
                }
            }
            catch (Exception)
            {
                if (string.IsNullOrWhiteSpace(textoNormal))
                {
                    return textoNormal;
                }
                throw;
            }
        }
        /// <summary>
        /// Each byte becomes two uppercase hex digits, so {10, 255} gives "0AFF" and the result is
        /// always twice the cipher length.
        /// </summary>
        private static string ArrayBytesToHexString(byte[] conteudo)
        {
            try
            {
                return string.Concat(Array.ConvertAll(conteudo, b => b.ToString("X2")));
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Descriptografar string.
        /// </summary>
        /// <param name="chave">Chave de criptografia.</param>
        /// <param name="vetorInicializacao">Vetor de inicialização.</param>
        /// <param name="textoEncriptado">Texto a ser descriptografado.</param>
        /// <returns>Texto normal.</returns>
        public static string Decriptar(string chave, string vetorInicializacao, string textoEncriptado)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(textoEncriptado))
                {
                    throw new Exception(EncryptResource.MessageConteudoVazio);
                }
                // Every byte takes two hex digits, so an odd length cannot be valid ciphertext;
                // like every other failure here, it makes the method return the input as it came.
                if (textoEncriptado.Length % 2 != 0)
                {
                    throw new Exception(EncryptResource.MessageConteudoInvalido);
                }
                using (var rijndael = CriarInstanciaRijndael(chave, vetorInicializacao))
                {
                    var decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);
                    string CodigoNormal = null;
                    using (var memory = new MemoryStream(HexStringToArrayBytes(textoEncriptado)))
                    {
                        using (var crypto = new CryptoStream(memory, decryptor, CryptoStreamMode.Read))
                        {
                            using (var reader = new StreamReader(crypto))
                            {
                                CodigoNormal = reader.ReadToEnd();
                            }
                        }
                    }
                    return CodigoNormal;
                }
            }
            catch (Exception)
            {
                // Any value that cannot be decoded or decrypted passes through unchanged, so
                // callers cannot tell failure from success by the result alone.
                return textoEncriptado;
            }
        }
        private static byte[] HexStringToArrayBytes(string conteudo)
        {
            try
            {
                // Reads the string in two-character pairs, so "0AFF" gives a count of 2 and the
                // bytes 0x0A and 0xFF; a single non-hex pair makes the whole result an empty
                // array.
                int count = conteudo.Length / 2;
                var byteConteudo = new byte[count];
                for (var x = 0; x < count; x++)
                {
                    byteConteudo[x] = Convert.ToByte(conteudo.Substring(x * 2, 2), 16);
                }
                return byteConteudo;
            }
            catch (Exception)
            {
                return new byte[0];
            }
        }
    }
}
