using Belvevik.OnPremises.EContador.Encrypt.Resources;

namespace Belvevik.OnPremises.EContador.Encrypt.Helpers
{
    /// <summary>
    /// Chave e Vetor de inicialização para criptografia.
    /// </summary>
    public static class ParamEncrypt
    {
        /// <summary>
        /// Read from resources; encrypted settings need this same key and vector.
        /// </summary>
        public static string Chave { get => EncryptResource.ParametroChave; }
        public static string Vetor { get => EncryptResource.ParametroVetor; }
    }
}
