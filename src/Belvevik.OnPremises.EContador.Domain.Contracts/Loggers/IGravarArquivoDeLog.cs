/*
 * Writes a log message to a file at the path given.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.Loggers
{
    public interface IGravarArquivoDeLog
    {
        void CriarArquivoDeLog(string mensagem, string filePath);
    }
}
