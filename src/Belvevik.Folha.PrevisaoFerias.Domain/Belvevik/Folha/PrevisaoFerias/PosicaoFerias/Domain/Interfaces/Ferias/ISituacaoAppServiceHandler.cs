/*
 * Contract deciding an acquisition period's status from either the month count or the period
 * dates, plus the balance, lost days and lost-period flag. It can also recheck a status against a
 * reference date and the period end.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias
{
    public interface ISituacaoAppServiceHandler
    {
        SituacaoFerias RetornarSituacao(int avos, double saldo, double diasPerdido, bool perdeuPeriodo);
        SituacaoFerias RetornarSituacao(DateTime inicio, DateTime fim, double saldo, double diasPerdido, bool perdeuPeriodo);
        SituacaoFerias ValidarFeriasSituacao(SituacaoFerias situacao, DateTime dataRefencia, DateTime periodoFim);
    }
}
