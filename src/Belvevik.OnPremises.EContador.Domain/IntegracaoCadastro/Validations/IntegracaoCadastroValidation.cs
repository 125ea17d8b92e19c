/*
 * Validates an IntegracaoCadastroCommand with FluentValidation rules. The constructor registers no
 * rules, so the ProempCodigo rule applies only after ValidateProempCodigo has been called on the
 * instance.
 */
using Belvevik.OnPremises.EContador.Domain.IntegracaoCadastro.Commands;
using Telvorix.Core.Domain.Messages;
using Belvevik.OnPremises.EContador.Domain.Contracts.Validations;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources;
using FluentValidation;

namespace Belvevik.OnPremises.EContador.Domain.IntegracaoCadastro.Validations
{
    public class IntegracaoCadastroValidation : Validator<IntegracaoCadastroCommand>
    {
        public IntegracaoCadastroValidation(IBusHandler bus) : base(bus)
        {

        }
        public void ValidateProempCodigo()
        {
            // A null, empty or whitespace-only code fails NotEmpty. "12345" fails the
            // four-character limit, while "1234" passes.
            RuleFor(c => c.ProempCodigo)
                .NotEmpty().WithMessage(IntegracaoCadastroResource.ProempCodigoRequired)
                .MaximumLength(4).WithMessage(IntegracaoCadastroResource.ProempCodigoMaximumLength);           
        }
    }
}
