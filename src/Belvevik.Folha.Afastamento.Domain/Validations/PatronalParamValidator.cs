/*
 * Validates a PatronalParam: Proemp, BelvevikWin, EmpresaCodigo and FuncionarioCodigo must be
 * non-empty, both competências must parse as yyyyMM (null or a month such as 13 fails), and the
 * initial one may not come after the final.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Patronal;
using FluentValidation;
using System;
using System.Globalization;

namespace Belvevik.Folha.Afastamento.Domain.Validations
{
    public class PatronalParamValidator : AbstractValidator<PatronalParam>
    {
        public PatronalParamValidator()
        {
            RuleFor(r => r.Proemp).NotEmpty();
            RuleFor(r => r.BelvevikWin).NotEmpty();
            RuleFor(r => r.EmpresaCodigo).NotEmpty();
            RuleFor(r => r.FuncionarioCodigo).NotEmpty();
            RuleFor(r => r.CompetenciaInicial).Must(Competencia);
            RuleFor(r => r.CompetenciaFinal).Must(Competencia);
            // Ordinal comparison of two yyyyMM strings follows calendar order, e.g. "202312"
            // against "202401" is negative and passes.
            RuleFor(r => r).Must(r => string.CompareOrdinal(r.CompetenciaInicial, r.CompetenciaFinal) <= 0);
        }

        private static bool Competencia(string competencia) =>
            DateTime.TryParseExact(competencia, "yyyyMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
    }
}
