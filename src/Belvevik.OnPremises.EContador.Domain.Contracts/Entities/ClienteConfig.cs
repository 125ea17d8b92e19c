/*
 * Data holder linking a client code and a CRM code to a CNPJ, which is held as a number.
 */
namespace Belvevik.OnPremises.EContador.Domain.Contracts.Entities
{
   public  class ClienteConfig
    {
        public int ClienteConfigId{ get; set; }
        public int CodigoCliente { get; set; }
        public int CodigoCrm { get; set; }
        public long Cnpj { get; set; }
    }
}
