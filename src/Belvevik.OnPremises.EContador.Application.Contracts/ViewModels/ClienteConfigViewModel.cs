/*
 * Carries a client's configuration as four integer properties: Id, CodigoCliente, CodigoCrm and
 * Cnpj, with no logic.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;

namespace Belvevik.OnPremises.EContador.Application.Contracts.ViewModels
{
    public class ClienteConfigViewModel
    {
        public int Id { get; set; }
        public int CodigoCliente { get; set; }
        public int CodigoCrm { get; set; }
        public int Cnpj { get; set; }

    }
}
