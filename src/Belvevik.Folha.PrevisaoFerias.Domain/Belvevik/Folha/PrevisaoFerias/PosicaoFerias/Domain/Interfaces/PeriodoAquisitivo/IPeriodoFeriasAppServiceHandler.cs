/*
 * Declares three methods that each produce a single FeriasPosicaoViewModel for an employee, judged
 * against a reference date and a ConcessaoLimite value. RetornarFeriasVencida and
 * RetornarFeriasAVencer have the same inputs, while RetornarPeriodo also starts from a given
 * FeriasViewModel.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Enums;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.PeriodoAquisitivo
{
    public interface IPeriodoFeriasAppServiceHandler
    {
        FeriasPosicaoViewModel RetornarFeriasVencida(string diretorioGps, string diretorioTemplate, string usuarioGap, EmpresaViewModel empresa, FeriasPosicaoFuncionarioViewModel funcionario, ConcessaoLimite concessaoLimite, DateTime dataReferencia);

        FeriasPosicaoViewModel RetornarFeriasAVencer(string diretorioGps, string diretorioTemplate, string usuarioGap, EmpresaViewModel empresa,
                                                    FeriasPosicaoFuncionarioViewModel funcionario, ConcessaoLimite concessaoLimite, DateTime dataReferencia);

        /// <summary>
        /// This is the only method here that receives an existing FeriasViewModel. The other two
        /// get no vacation record and work from the employee and reference date alone.
        /// </summary>
        FeriasPosicaoViewModel RetornarPeriodo(string diretorioGps, string diretorioTemplate, string usuarioGap, FeriasViewModel ferias, EmpresaViewModel empresa,
                                                FeriasPosicaoFuncionarioViewModel funcionario, ConcessaoLimite concessaoLimite, DateTime dataReferencia);
    }
}
