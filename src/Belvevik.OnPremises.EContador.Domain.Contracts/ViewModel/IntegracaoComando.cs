/*
 * Holds an integration command's id, description, an int MyProperty and its StatusIntegracao
 * status.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Enums;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel
{
    public class IntegracaoComando
    {
        public int Id { get; set; }
       
        public string Descricao { get; set; }

        public int MyProperty { get; set; }

        public StatusIntegracao Status { get; set; }
    }
}
