/*
 * Validates a PerdaFeriasParam: Proemp, BelvevikWin, EmpresaCodigo and FuncionarioCodigo must be
 * non-empty, and PeriodoInicial must not be later than PeriodoFinal.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.PerdaFerias;
using FluentValidation;

namespace Belvevik.Folha.Afastamento.Domain.Validations
{
    public class PerdaFeriasParamValidator : AbstractValidator<PerdaFeriasParam>
    {
        public PerdaFeriasParamValidator()
        {
            RuleFor(r => r.Proemp).NotEmpty();
            RuleFor(r => r.BelvevikWin).NotEmpty();
            RuleFor(r => r.EmpresaCodigo).NotEmpty();
            RuleFor(r => r.FuncionarioCodigo).NotEmpty();
            RuleFor(r => r.PeriodoInicial).LessThanOrEqualTo(r => r.PeriodoFinal);
        }
    }
}
