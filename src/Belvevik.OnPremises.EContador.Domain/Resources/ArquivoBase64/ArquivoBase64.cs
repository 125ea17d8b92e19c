/*
 * Reads a whole file and returns its bytes Base64-encoded, or returns an empty string when
 * File.Exists is false, for example for a missing or null path; the content is encoded whatever
 * the file type.
 */
using System;
using System.IO;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources.ArquivoBase64;

namespace Belvevik.OnPremises.EContador.Domain.Resources.ArquivoBase64
{
    public class ArquivoBase64 : IArquivoBase64
    {
        public string RetornarArquivoBase64(string caminhoArquivo)
        {
            if (File.Exists(caminhoArquivo))
                return ConvertArquivoPdfToBase64(caminhoArquivo);
            return string.Empty;
        }

        private string ConvertArquivoPdfToBase64(string caminhoArquivo)
        {
            Byte[] bytes = File.ReadAllBytes(caminhoArquivo);
            String file = Convert.ToBase64String(bytes);

            return file;
        }


    }
}
