/*
 * Entry point for an employee's vacation position: it rejects missing directory and user strings,
 * passes the request to the acquisition-period handler and materialises the result into a list.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.Parametros;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.PeriodoAquisitivo;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Implementations.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Implementations.PosicaoFerias
{
    public class PosicaoFeriasAppService : IPosicaoFerias
    {
        private readonly IPeriodoAquisitivoAppServiceHandler _iPeriodoAquisitivoAppServiceHandler;
        public PosicaoFeriasAppService(IPeriodoAquisitivoAppServiceHandler iPeriodoAquisitivoAppServiceHandler)
        {
            _iPeriodoAquisitivoAppServiceHandler = iPeriodoAquisitivoAppServiceHandler;
        }
        public IEnumerable<FeriasPosicaoViewModel> GetFeriasPosicao(string diretorioGps, string diretorioTemplate, string usuarioGap, EmpresaViewModel empresa, FeriasPosicaoFuncionarioViewModel funcionario, FeriasPosicaoParameter parameter)
        {
            // Runs eagerly, before the lazy handler; empresa, funcionario and parameter are not
            // checked here.
            ValidarParametros(diretorioGps, diretorioTemplate, usuarioGap);

            // ToList enumerates the handler's iterator now, so its null-parameter exception and
            // all handler calls happen inside this method rather than when the caller reads the
            // list.
            return _iPeriodoAquisitivoAppServiceHandler.RetornarPeriodoAquisitivo(diretorioGps, diretorioTemplate, usuarioGap, empresa, funcionario, parameter).ToList();
        }
        /// <summary>
        /// Checks usuarioGap, then diretorioTemplate, then diretorioGps, and throws for the first
        /// one that is null or empty. Whitespace-only strings pass.
        /// </summary>
        private void ValidarParametros(string diretorioGps, string diretorioTemplate, string usuarioGap)
        {
            if (string.IsNullOrEmpty(usuarioGap))
            {
                throw new ArgumentNullException("usuarioGap", "Usuário GAP não preenchido");
            }
            if (string.IsNullOrEmpty(diretorioTemplate))
            {
                throw new ArgumentNullException("diretorioTemplate", "Diretório da BelvevikWin não foi preenchido.");
            }
            if (string.IsNullOrEmpty(diretorioGps))
            {
                throw new ArgumentNullException("diretorioGps", "Diretório da proemp não foi preenchido.");
            }
        }
    }
}
