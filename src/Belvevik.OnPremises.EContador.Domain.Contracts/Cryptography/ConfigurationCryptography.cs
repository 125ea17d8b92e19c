/*
 * Reads a value from the application's appSettings and, when it holds hex-encoded Rijndael
 * ciphertext, returns the decrypted text using the key and IV from ParamEncrypt.
 * GetConfigCriptografado drives the flow. Decriptografar builds a decryptor through
 * CriarInstanciaRijndael, turns the hex into bytes with HexStringToArrayBytes, and reads the
 * plaintext through a CryptoStream. A failure at any step hands back the stored text unchanged, so
 * plain values pass through. An empty result falls back to the setting's name.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Cryptography.Interfaces;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources;
using Belvevik.OnPremises.EContador.Encrypt.Helpers;
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Cryptography
{
    public class ConfigurationCryptography : IConfigurationCryptography
    {
        /// <summary>
        /// TamanhoChave2 is the width of one hex pair. TamanhoChave16 serves both as the IV length
        /// and as the radix for hex parsing.
        /// </summary>
        private const int TamanhoChave2 = 2;
        private const int TamanhoChave16 = 16;
        private const int TamanhoChave24 = 24;
        private const int TamanhoChave32 = 32;

        /// <summary>
        /// A missing or blank setting makes Decriptografar return that null or blank text, so
        /// GetConfigCriptografado("X") then returns "X" itself.
        /// </summary>
        public string GetConfigCriptografado(string name)
        {
            var criptografioConfig = this.Decriptografar(ParamEncrypt.Chave,
                                        ParamEncrypt.Vetor,
                                        ConfigurationManager.AppSettings[name]);

            if (string.IsNullOrWhiteSpace(criptografioConfig))
                return name;

            return criptografioConfig;
        }

        private Rijndael CriarInstanciaRijndael(string chave, string vetorInicializacao)
        {
            // Length is counted in characters, and ASCII gives one byte per character, so 16, 24
            // or 32 characters match the 128, 192 and 256-bit key sizes.
            if (chave == null || (chave.Length != TamanhoChave16 && chave.Length != TamanhoChave24 && chave.Length != TamanhoChave32))
                throw new Exception(IntegracaoCadastroResource.MessageTamanhoChave);

            if (vetorInicializacao == null || vetorInicializacao.Length != TamanhoChave16)
                throw new Exception(IntegracaoCadastroResource.MessageVetor);

            var rinjndaelManaged = Rijndael.Create();

            rinjndaelManaged.Key = System.Text.Encoding.ASCII.GetBytes(chave);
            rinjndaelManaged.IV = System.Text.Encoding.ASCII.GetBytes(vetorInicializacao);

            return rinjndaelManaged;
        }

        /// <summary>
        /// Returns plaintext on success. Any exception raised by validation or decryption is
        /// caught, and the input is returned as-is.
        /// </summary>
        private string Decriptografar(string chave, string vetorInicializacao, string textoEncriptado)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(textoEncriptado))
                    throw new Exception(IntegracaoCadastroResource.MessageConteudoVazio);

                // Each byte takes two hex digits, so an odd length such as 5 cannot be ciphertext
                // and comes back unchanged through the catch.
                if (textoEncriptado.Length % TamanhoChave2 != 0)
                    throw new Exception(IntegracaoCadastroResource.MessageConteudoDescriptadoInvalido);

                using (var rijndael = CriarInstanciaRijndael(chave, vetorInicializacao))
                {
                    var decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);
                    string textoDismatched = string.Empty;

                    using (MemoryStream memoryStream = new MemoryStream(HexStringToArrayBytes(textoEncriptado)))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader streamReader = new StreamReader(cryptoStream))
                            {
                                textoDismatched = streamReader.ReadToEnd();
                            }
                        }
                    }

                    return textoDismatched;
                }
            }
            catch (Exception)
            {
                return textoEncriptado;
            }
        }

        private byte[] HexStringToArrayBytes(string conteudo)
        {
            try
            {
                // For example, "0aff" has length 4, which gives 2 bytes: 0x0A and 0xFF.
                int numeroBytes = conteudo.Length / 2;

                var buffer = new byte[numeroBytes];

                for (int index = 0; index < numeroBytes; index++)
                {
                    buffer[index] = Convert.ToByte(conteudo.Substring(index * TamanhoChave2, TamanhoChave2), TamanhoChave16);
                }

                return buffer;
            }
            catch (Exception)
            {
                // A non-hex pair makes Convert.ToByte throw, and the whole result becomes an empty
                // array instead.
                return new byte[] { };
            }

        }
    }
}
