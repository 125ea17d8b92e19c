/*
 * Carries one record of payroll parameters. It has twelve monthly day counts per group (working
 * and non-working days, monthly-paid and hourly-paid staff, transport-voucher weekdays and
 * Saturdays), and each group ends with a string total. After these come settings stored as ints
 * and event codes stored as strings. RetornarProporcionalidade is the only behaviour: it turns the
 * salary type, the CalculoProporcionalMensalistas setting and a competence date into a
 * ProporcionalidadeViewModel. For a per-class salary type it reads one of the MensalistaDias month
 * fields by name. Nothing is validated on assignment.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Enums;
using Belvevik.Folha.Afastamento.Domain.Entities.Patronal;
using Belvevik.Folha.Afastamento.Domain.Extensions;
using System;

namespace Belvevik.Folha.Afastamento.Domain.Entities.Repositories
{
    /// <summary>
    /// Any caller can write every property, so RetornarProporcionalidade reads whatever values are
    /// present at call time.
    /// </summary>
    public class GpsDiasViewModel
    {

        public string InclusaoData { get; set; } = string.Empty;
        public string InclusaoHora { get; set; } = string.Empty;
        public string InclusaoOperador { get; set; } = string.Empty;
        public string RegistroCodigo { get; set; } = string.Empty;
        /// <summary>
        /// Month fields are plain ints with no range check, so zero or negative counts pass through
        /// unchanged.
        /// </summary>
        public int DiasUteisJaneiro { get; set; }
        public int DiasUteisFevereiro { get; set; }
        public int DiasUteisMarco { get; set; }
        public int DiasUteisAbril { get; set; }
        public int DiasUteisMaio { get; set; }
        public int DiasUteisJunho { get; set; }
        public int DiasUteisJulho { get; set; }
        public int DiasUteisAgosto { get; set; }
        public int DiasUteisSetembro { get; set; }
        public int DiasUteisOutubro { get; set; }
        public int DiasUteisNovembro { get; set; }
        public int DiasUteisDezembro { get; set; }
        /// <summary>
        /// The yearly total is a string kept apart from the int month fields and is not recomputed
        /// from them here.
        /// </summary>
        public string DiasUteisQtde { get; set; } = string.Empty;
        public int DiasInuteisJaneiro { get; set; }
        public int DiasInuteisFevereiro { get; set; }
        public int DiasInuteisMarco { get; set; }
        public int DiasInuteisAbril { get; set; }
        public int DiasInuteisMaio { get; set; }
        public int DiasInuteisJunho { get; set; }
        public int DiasInuteisJulho { get; set; }
        public int DiasInuteisAgosto { get; set; }
        public int DiasInuteisSetembro { get; set; }
        public int DiasInuteisOutubro { get; set; }
        public int DiasInuteisNovembro { get; set; }
        public int DiasInuteisDezembro { get; set; }
        public string DiasInuteisQtde { get; set; } = string.Empty;
        /// <summary>
        /// These twelve names must stay exactly "MensalistaDias" plus the capitalized pt-BR month
        /// abbreviation, because RetornarProporcionalidade finds them by reflection. If one is
        /// renamed, GetProperty returns null and the GetValue call throws for that month.
        /// </summary>
        public int MensalistaDiasJan { get; set; }
        public int MensalistaDiasFev { get; set; }
        public int MensalistaDiasMar { get; set; }
        public int MensalistaDiasAbr { get; set; }
        public int MensalistaDiasMai { get; set; }
        public int MensalistaDiasJun { get; set; }
        public int MensalistaDiasJul { get; set; }
        public int MensalistaDiasAgo { get; set; }
        public int MensalistaDiasSet { get; set; }
        public int MensalistaDiasOut { get; set; }
        public int MensalistaDiasNov { get; set; }
        public int MensalistaDiasDez { get; set; }
        public string MensalistaQtdeDias { get; set; } = string.Empty;
        public int HoristaDiasJaneiro { get; set; }
        public int HoristaDiasFevereiro { get; set; }
        public int HoristaDiasMarco { get; set; }
        public int HoristaDiasAbril { get; set; }
        public int HoristaDiasMaio { get; set; }
        public int HoristaDiasJunho { get; set; }
        public int HoristaDiasJulho { get; set; }
        public int HoristaDiasAgosto { get; set; }
        public int HoristaDiasSetembro { get; set; }
        public int HoristaDiasOutubro { get; set; }
        public int HoristaDiasNovembro { get; set; }
        public int HoristaDiasDezembro { get; set; }
        public string HoristaQtdeDias { get; set; } = string.Empty;
        /// <summary>
        /// Transport-voucher counts keep weekdays and Saturdays in separate month series, each with
        /// its own string total.
        /// </summary>
        public int ValeTranspUteisJan { get; set; }
        public int ValeTranspUteisFev { get; set; }
        public int ValeTranspUteisMar { get; set; }
        public int ValeTranspUteisAbr { get; set; }
        public int ValeTranspUteisMai { get; set; }
        public int ValeTranspUteisJun { get; set; }
        public int ValeTranspUteisJul { get; set; }
        public int ValeTranspUteisAgo { get; set; }
        public int ValeTranspUteisSet { get; set; }
        public int ValeTranspUteisOut { get; set; }
        public int ValeTranspUteisNov { get; set; }
        public int ValeTranspUteisDez { get; set; }
        public string ValeTranspQtdeDiasUteis { get; set; } = string.Empty;
        public int ValeTranspSabJan { get; set; }
        public int ValeTranspSabFev { get; set; }
        public int ValeTranspSabMar { get; set; }
        public int ValeTranspSabAbr { get; set; }
        public int ValeTranspSabMai { get; set; }
        public int ValeTranspSabJun { get; set; }
        public int ValeTranspSabJul { get; set; }
        public int ValeTranspSabAgo { get; set; }
        public int ValeTranspSabSet { get; set; }
        public int ValeTranspSabOut { get; set; }
        public int ValeTranspSabNov { get; set; }
        public int ValeTranspSabDez { get; set; }
        public string ValeTranspQtdeSabado { get; set; } = string.Empty;
        public string CompetenciaAtiva { get; set; } = string.Empty;
        public int RemuneracaoProporcionalCalcular { get; set; }
        public int ValeTransporteProporcional { get; set; }
        public int OrdenaEventosEmissaoRecibo { get; set; }
        public int ReciboModelo { get; set; }
        public int ReciboOrdemEmissao { get; set; }
        public int ReciboImprimirLogo { get; set; }
        public int FeriasParticionadas { get; set; }
        public int FeriasPartAdto13Sal { get; set; }
        public int FeriasPartInss { get; set; }
        public int FeriasConsideraQtdeDiasSaldoSalario { get; set; }
        public int FeriasPartIrrf { get; set; }
        public string FeriasLiq13SalEvento { get; set; } = string.Empty;
        public int ReciboInibeImpFuncCond2 { get; set; }
        public int SalFamBaseHorasEfetTrabalhadas { get; set; }
        public int ContrSocialTetoFaturamento { get; set; }
        public int FeriasLiberaDsrJuntoSalario { get; set; }
        public int ContrSocialInibeCalcMeioPorc { get; set; }
        public string IrrfDeduzEvento102 { get; set; } = string.Empty;
        public int ImprimeCompetExtenso { get; set; }
        public int ConsideraAdcPericul { get; set; }
        public int ConsideraAdcInsalub { get; set; }
        public int ConsideraAdcNoturno { get; set; }
        public int MaiorRemunMediaHoras { get; set; }
        public int AdcNotFIchaFinanceira { get; set; }
        public int ConsiderarFaltasHoras { get; set; }
        /// <summary>
        /// Compared against Constantes.ProporcialCalendario and Constantes.ProporcialTrintaFixos in
        /// RetornarProporcionalidade; any other value leaves the fixed-days default in place.
        /// </summary>
        public int CalculoProporcionalMensalistas { get; set; }
        public int PagaUmdiaQuandoFeriasTrintaDias { get; set; }
        public string EventoDsrComissao { get; set; } = string.Empty;
        public int CalcularRescisaoRegraHomolognet { get; set; }
        public string DefineOrdemMensagem { get; set; } = string.Empty;
        public string MensagensSistema { get; set; } = string.Empty;
        public string OrdemImpressao { get; set; } = string.Empty;
        public string EventoAuxDoenca { get; set; } = string.Empty;
        public string EventoAcidTrabalho { get; set; } = string.Empty;
        public string EventosFixosCompoAdiantamento { get; set; } = string.Empty;
        public string EventoLicencaMaternAdocProvento { get; set; } = string.Empty;
        public string EventoLicencaMaternAdocDesconto { get; set; } = string.Empty;
        public string EventoBasePatronal { get; set; } = string.Empty;
        public string EventoAtestadoMedico { get; set; } = string.Empty;

        /// <summary>
        /// Chooses how many days a month counts for proportional pay. The checks run in order: the
        /// per-class salary type first, then the CalculoProporcionalMensalistas setting, otherwise
        /// the default.
        /// </summary>
        public ProporcionalidadeViewModel RetornarProporcionalidade(SalarioTipo salarioTipo, DateTime competencia)
        {
            // The default result is the fixed-days rule, returned unchanged when no branch below
            // matches.
            var retorno = new ProporcionalidadeViewModel
            {  
                ProporcionalFixoTritaDias = true,
                UltimoDiasProporcionalidade = Domain.Entities.Enums.Constantes.ProporcialTrintaDiasFixo
            };

            // Salary type takes precedence over the setting: a per-class employee uses the stored
            // monthly count even when CalculoProporcionalMensalistas selects calendar days.
            if (salarioTipo == SalarioTipo.AulistaProfessor)
            {
                var type = GetType();
                // Builds the property name from the competence month; for example, a March
                // competence gives "Mar" through NomeMesAbreviado and reads MensalistaDiasMar.
                var propertyName = "MensalistaDias" + competencia.NomeMesAbreviado();
                // Marks the calendar flag, and UltimoDiasProporcionalidade then comes from the
                // MensalistaDias field rather than the default.
                retorno.ProporcionalCalendario = true;
                // GetValue returns the int boxed as object, and the cast unboxes it into
                // UltimoDiasProporcionalidade.
                retorno.UltimoDiasProporcionalidade = (int)type.GetProperty(propertyName).GetValue(this);
            }
            else if(CalculoProporcionalMensalistas == Domain.Entities.Enums.Constantes.ProporcialCalendario)
            {
                // In calendar mode without the per-class salary type, the month length comes from
                // the competence date itself, not from any stored field.
                retorno.ProporcionalCalendario = true;
                // Uses the real length of the competence month, for example 29 for February 2024
                // and 31 for March.
                retorno.UltimoDiasProporcionalidade = competencia.UltimoDiaMes();
            }
            else if (CalculoProporcionalMensalistas == Domain.Entities.Enums.Constantes.ProporcialTrintaFixos)
            {
                // Sets the same values as the initializer, so this branch and an unmatched setting
                // give identical results.
                retorno.ProporcionalFixoTritaDias = true;
                retorno.UltimoDiasProporcionalidade = Domain.Entities.Enums.Constantes.ProporcialTrintaDiasFixo;
            }

            return retorno;
        }
    }
}
