/*
 * Validation rules for a vacation integration record. Company and employee codes are zero-padded
 * before their length checks, and the integrator id must be positive. A null record yields one
 * failure instead of running the rules.
 */
using FluentValidation;

using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.AgendamentoFerias;

using Belvevik.OnPremises.EContador.Domain.Contracts.Resources;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Validations
{
    public class IntegracaoFeriasValidator : AbstractValidator<IntegracaoFerias>
    {
        private const int MaximoEmpresaCodigo = 4;

        private const int MaximoFuncionarioCodigo = 5;

        public IntegracaoFeriasValidator()
        {
            // PropertyName is set because the rule reads a method result. Example: "5" pads to
            // "0005" and passes, while a five-digit company code fails.
            RuleFor(x => x.EmpresaCodigo.IncluirZerosEsquerda(MaximoEmpresaCodigo))
                .Configure(c => { c.PropertyName = "EmpresaCodigo"; })
                .Length(1, MaximoEmpresaCodigo)
                .WithMessage($"O campo EmpresaCodigo deve ter entre 1 e {MaximoEmpresaCodigo} caracteres.");

            RuleFor(x => x.FuncionarioCodigo.IncluirZerosEsquerda(MaximoFuncionarioCodigo))
                .Configure(c => { c.PropertyName = "FuncionarioCodigo"; })
                .Length(1, MaximoFuncionarioCodigo)
                .WithMessage($"O campo FuncionarioCodigo deve ter entre 1 e {MaximoFuncionarioCodigo} caracteres.");

            // A zero or negative id fails, so an unset default of 0 is rejected.
            RuleFor(x => x.FeriasIntegradorId)
                .GreaterThan(0)
                .WithMessage("O Id de integração de férias é obrigatório.");
        }

        /// <summary>
        /// For a null context or instance it returns a failure keyed "IntegracaoFerias", so callers
        /// get an ordinary invalid result.
        /// </summary>
        public override FluentValidation.Results.ValidationResult Validate(ValidationContext<IntegracaoFerias> context)
        {
            if (context == null || context.InstanceToValidate == null)
            {
                var msg = new System.Collections.Generic.List<FluentValidation.Results.ValidationFailure>
                {
                    new FluentValidation.Results.ValidationFailure("IntegracaoFerias",
                        "O parâmetro não pode ser nulo.")
                };

                return new FluentValidation.Results.ValidationResult(msg);
            }

            return base.Validate(context);
        }
    }
}
