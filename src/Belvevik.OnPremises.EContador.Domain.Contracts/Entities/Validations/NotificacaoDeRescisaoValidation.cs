/*
 * FluentValidation rules for a termination notice. Company and employee codes are zero-padded
 * before their length checks, so digit-only codes are judged by their padded width. Document,
 * notice type and issuer must each be 1 to 100 characters.
 */
using FluentValidation;
using Belvevik.OnPremises.EContador.Domain.Contracts.Entities.NotificacaoDeRecisao;
using Belvevik.OnPremises.EContador.Domain.Contracts.Resources;

namespace Belvevik.OnPremises.EContador.Domain.Contracts.Entities.Validations
{
    public class NotificacaoDeRescisaoValidation : AbstractValidator<IntegracaoNotificacaoDeRescisao>
    {
        private const int MaximoEmpresaCodigo = 4;
        private const int MaximoFuncionarioCodigo = 5;
        private const int MaximoCaracteres = 100;

        public NotificacaoDeRescisaoValidation()
        {
            // The rule targets a method call rather than a property, so PropertyName is set by
            // hand to keep failures keyed by field name. Example: "12" pads to "0012" and passes,
            // while "12345" stays five digits and fails the 4-character limit. An empty code comes
            // back unchanged and fails the 1-character minimum.
            RuleFor(notificacao => notificacao.EmpresaCodigo.IncluirZerosEsquerda(MaximoEmpresaCodigo))
                .Configure(c => { c.PropertyName = "EmpresaCodigo"; })
                .Length(1, MaximoEmpresaCodigo)
                .WithMessage($" O campo EmpresaCodigo deve ter entre 1 e {MaximoEmpresaCodigo} caracteres. ");

            RuleFor(notificacao => notificacao.FuncionarioCodigo.IncluirZerosEsquerda(MaximoFuncionarioCodigo))
                .Configure(c => { c.PropertyName = "FuncionarioCodigo"; })
                .Length(1, MaximoFuncionarioCodigo)
                .WithMessage($" O campo FuncionarioCodigo deve ter entre 1 e {MaximoFuncionarioCodigo} caracteres. ");

            RuleFor(notificacao => notificacao.Documento)
                .Length(1, MaximoCaracteres)
                .WithMessage($" O campo documento deve ter entre 1 e {MaximoCaracteres} caracteres. ");

            RuleFor(notificacao => notificacao.TipoAviso)
                .Length(1, MaximoCaracteres)
                .WithMessage($" O campo TipoAviso deve ter entre 1 e {MaximoCaracteres} caracteres. ");

            RuleFor(notificacao => notificacao.Emissor)
                .Length(1, MaximoCaracteres)
                .WithMessage($" O campo Emissor deve ter entre 1 e {MaximoCaracteres} caracteres. ");
        }
    }
}
