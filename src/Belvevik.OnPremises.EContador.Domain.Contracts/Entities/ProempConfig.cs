/*
 * Connection settings for one Proemp instance and its paired BelvevikWin instance, each with an
 * address and a logical address.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.Entities
{
    public class ProempConfig
    {
        public int ProempConfigId { get; set; }

        public string Proemp { get; set; }

        public string Endereco { get; set; }

        public string EnderecoLogicoProemp { get; set; }

        public string BelvevikWin { get; set; }

        public string EnderecoLogicoBelvevikWin { get; set; }
    }
}
