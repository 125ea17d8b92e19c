/*
 * Holds raw byte content in a public field, not a property.
 */
namespace Telvorix.AnalirLight.Data.Models
{
    public class DeclaracaoArquivoModel
    {
        public byte[] ArquivoContent;
    }
}
