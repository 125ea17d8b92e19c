/*
 * Reads localized messages from the embedded resources, with one static property per resource key.
 */
using System.Resources;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Resources
{
    /// <summary>
    /// Mensagens da integração de cadastros (IntegracaoCadastroResource.resx).
    /// </summary>
    public static class IntegracaoCadastroResource
    {
        /// <summary>
        /// The manifest name must match the embedded resource's full name, or the first GetString
        /// throws MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager("Belvevik.OnPremises.EContador.Domain.Contracts.Resources.IntegracaoCadastroResource", typeof(IntegracaoCadastroResource).Assembly);

        /// <summary>
        /// Each property looks its text up on every read under its own name through nameof, so
        /// renaming a property changes the key; an absent key returns null.
        /// </summary>
        public static string MessageTamanhoChave => ResourceManager.GetString(nameof(MessageTamanhoChave));
        public static string MessageVetor => ResourceManager.GetString(nameof(MessageVetor));
        public static string MessageConteudoVazio => ResourceManager.GetString(nameof(MessageConteudoVazio));
        public static string MessageConteudoDescriptadoInvalido => ResourceManager.GetString(nameof(MessageConteudoDescriptadoInvalido));
        public static string ProempCodigoRequired => ResourceManager.GetString(nameof(ProempCodigoRequired));
        public static string ProempCodigoMaximumLength => ResourceManager.GetString(nameof(ProempCodigoMaximumLength));
    }
}
