/*
 * Contract computing the concession date from the period end, the remaining balance and the chosen
 * concession limit.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Enums;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias
{
    public interface IConcessaoAppServiceHandler
    {
        DateTime RetornarConcessao(DateTime periodoAquisitivoFim, double saldo, ConcessaoLimite concessaoLimite);
    }
}
