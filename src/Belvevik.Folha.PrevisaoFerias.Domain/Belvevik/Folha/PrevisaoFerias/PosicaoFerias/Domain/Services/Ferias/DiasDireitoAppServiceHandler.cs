/*
 * Works out how many vacation days an acquisition period entitles the employee to, as avos (months
 * counted) multiplied by 2.5. It first asks the suspension handler whether the period contains a
 * suspension. If not, it uses the plain avos calculator over the dates. If it does, it uses the
 * suspension-aware calculator, passing a flag that survives only when the plain count already
 * reaches 30 days. Each calculation stores its avos in AvosCalculado, so that property reflects
 * the last calculation run on this instance.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Avos;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.Ferias;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Services.Ferias
{
    public class DiasDireitoAppServiceHandler : IDiasDireitoAppServiceHandler
    {
        public DiasDireitoAppServiceHandler(IAvosAppServiceHandler avosAppServiceHandler,
                                            IAvosComSuspensaoAppServiceHandler avosComSuspensaoAppServiceHandler,
                                            IPeriodoComSuspensaoAppServiceHandler periodoComSuspensaoAppServiceHandler)
        {
            _avosAppServiceHandler = avosAppServiceHandler;
            _avosComSuspensaoAppServiceHandle = avosComSuspensaoAppServiceHandler;
            _periodoComSuspensaoAppServiceHandler = periodoComSuspensaoAppServiceHandler;
        }

        /// <summary>
        /// Set by both calculation methods as a side effect. It must be read after the
        /// CalcularDiasDireito call whose avos are wanted, because a later call on the same
        /// instance overwrites it.
        /// </summary>
        public int AvosCalculado { get; private set; }

        public double CalcularDiasDireito(string diretorioGps,
                                          string diretorioTemplate, string empresaCodigo,
                                          string funcionarioCodigo, DateTime periodoAquisitivoInicio,
                                          DateTime periodoAquisitivoFim, bool suspensaoGeraNovoPeriodoFim)
        {
            var possuiSuspensao = _periodoComSuspensaoAppServiceHandler.PossuiSuspensao(
                                                                        diretorioGps,
                                                                        diretorioTemplate,
                                                                        empresaCodigo,
                                                                        funcionarioCodigo,
                                                                        periodoAquisitivoInicio,
                                                                        periodoAquisitivoFim);

            var suspensaoGeraNovoPeriodoFimAux = suspensaoGeraNovoPeriodoFim;

            if (possuiSuspensao)
            {
                // Keeps the caller's request for a new period end only if the period without
                // suspension would already give full entitlement: 12 avos × 2.5 = 30 days, while
                // 11 avos give 27.5 and clear the flag. This check also overwrites AvosCalculado,
                // but the suspended calculation below sets it again.
                if (suspensaoGeraNovoPeriodoFimAux)
                {
                    suspensaoGeraNovoPeriodoFimAux =
                        CalcularDiasDireitoPeriodoNormal(periodoAquisitivoInicio,
                                                         periodoAquisitivoFim) >= 30;
                }

                return CalcularDiasDireitoPeriodoSuspenso(diretorioGps,
                                                          diretorioTemplate, empresaCodigo,
                                                          funcionarioCodigo, periodoAquisitivoInicio,
                                                          periodoAquisitivoFim, suspensaoGeraNovoPeriodoFimAux);
            }
            else
            {
                return CalcularDiasDireitoPeriodoNormal(periodoAquisitivoInicio, periodoAquisitivoFim);
            }
        }

        /// <summary>
        /// Convenience overload that never asks for a new period end when a suspension is found.
        /// </summary>
        public double CalcularDiasDireito(string diretorioGps,
                                         string diretorioTemplate, string empresaCodigo,
                                         string funcionarioCodigo, DateTime periodoAquisitivoInicio,
                                         DateTime periodoAquisitivoFim)
        {
            return CalcularDiasDireito(diretorioGps, diretorioTemplate, empresaCodigo, funcionarioCodigo, periodoAquisitivoInicio, periodoAquisitivoFim, false);
        }

        public double CalcularDiasDireitoPeriodoNormal(DateTime periodoAquisitivoInicio,
                                                       DateTime periodoAquisitivoFim)
        {
            AvosCalculado = _avosAppServiceHandler.Calcular(periodoAquisitivoInicio, periodoAquisitivoFim);
            // Example: 7 avos give 7 × 2.5 = 17.5 days, and 12 avos give 30 days.
            return AvosCalculado * FatorPorAvo;
        }

        public double CalcularDiasDireitoPeriodoSuspenso(string diretorioGps,
                                                         string diretorioTemplate,
                                                         string empresaCodigo,
                                                         string funcionarioCodigo,
                                                         DateTime periodoAquisitivoInicio,
                                                         DateTime periodoAquisitivoFim,
                                                         bool suspensaoGeraNovoPeriodoFim)
        {
            // The suspension-aware calculator needs the directories and the employee to look up
            // the suspension, unlike the plain calculator, which uses only the two dates.
            AvosCalculado = _avosComSuspensaoAppServiceHandle.Calcular(diretorioGps,
                                                                       diretorioTemplate,
                                                                       empresaCodigo,
                                                                       funcionarioCodigo,
                                                                       periodoAquisitivoInicio,
                                                                       periodoAquisitivoFim,
                                                                       suspensaoGeraNovoPeriodoFim);

            return AvosCalculado * FatorPorAvo;
        }

        private const double FatorPorAvo = 2.5;
        private readonly IAvosAppServiceHandler _avosAppServiceHandler;
        private readonly IAvosComSuspensaoAppServiceHandler _avosComSuspensaoAppServiceHandle;
        private readonly IPeriodoComSuspensaoAppServiceHandler _periodoComSuspensaoAppServiceHandler;
    }
}
