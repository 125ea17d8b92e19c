/*
 * Declares one method that takes a file path and returns that file's content as a Base64 string.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.Resources.ArquivoBase64
{
    public interface IArquivoBase64
    {
        string RetornarArquivoBase64(string caminhoArquivo);
    }

}
