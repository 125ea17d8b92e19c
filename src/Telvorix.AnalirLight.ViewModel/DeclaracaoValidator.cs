/*
 * Validates a DeclaracaoArquivoDetail with FluentValidation rules on the whole object. The rules
 * require a positive exercise year, a file name of at least 11 characters and an 11-character Cpf.
 * A last rule checks that the Cpf matches the start of the file name.
 */
using System.Linq;
using FluentValidation;
using Telvorix.AnalirLight.Contracts.Core;
using Telvorix.AnalirLight.Resources;
using Telvorix.AnalirLight.ViewModel.Validation;

namespace Telvorix.AnalirLight.ViewModel
{
    public class DeclaracaoValidator : Validator<DeclaracaoArquivoDetail>
    {
        public DeclaracaoValidator()
            : base(new SelectiveDataAnnotationValidatorStrategy<DeclaracaoArquivoDetail>())
        {
            RuleFor(p => p).Must((p => { return p.AnoExercicio > 0; })).WithMessage(MessageResources.msgAnoExercicio);
            RuleFor(p => p).Must((p => { return (!string.IsNullOrEmpty(p.ArquivoNome)) && p.ArquivoNome.Length >= 11; })).WithMessage(MessageResources.msgFileNome);
            RuleFor(p => p).Must((p => { return (!string.IsNullOrEmpty(p.Cpf)) && p.Cpf.Length == 11; })).WithMessage(MessageResources.msgDeclaranteCpf);
            // The When guard repeats the null and length checks, so compareFileNameCPF runs only
            // when Substring(0, 11) cannot go out of range. If the guard fails, only the earlier
            // rules report.
            RuleFor(p => p).Must((p => compareFileNameCPF(p))).When((p =>
            {
                return p != null && !string.IsNullOrEmpty(p.ArquivoNome) && p.ArquivoNome.Length >= 11 && !string.IsNullOrEmpty(p.Cpf) && p.Cpf.Length == 11;
            }), FluentValidation.ApplyConditionTo.AllValidators).WithMessage(MessageResources.msgDeclaranteCpfWithFileName);
        }
        /// <summary>
        /// With a hyphen, the trimmed text before the first '-' must equal Cpf, so
        /// "12345678901-x.DEC" gives "12345678901". Without a hyphen, the first 11 characters are
        /// trimmed and compared, so a name padded with spaces cannot match.
        /// </summary>
        private bool compareFileNameCPF(DeclaracaoArquivoDetail p)
        {
            if (p.ArquivoNome.Contains("-"))
            {
                string CpfInArquivo = p.ArquivoNome.Split('-').First().Trim();
                return CpfInArquivo.Equals(p.Cpf);
            }
            else
                return (p.ArquivoNome).Substring(0, 11).Trim().Equals(p.Cpf);
        }

    }
}
