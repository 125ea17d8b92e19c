/*
 * Contract turning an existing vacation record into a position row for an employee.
 * RetornarPeriodoAquisitivoComFerias also takes a concession limit and a reference date, while
 * PopularFerias builds the row from the record, company and employee alone.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Enums;
using System;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Interfaces.PeriodoAquisitivo
{
    public interface IPeriodoAquisitivoComFeriasAppServiceHandler
    {
        FeriasPosicaoViewModel RetornarPeriodoAquisitivoComFerias(string diretorioGps, string diretorioTemplate, string usuarioGap,
                                                                  FeriasViewModel ferias, EmpresaViewModel empresa, FeriasPosicaoFuncionarioViewModel funcionario,
                                                                  ConcessaoLimite concessaoLimite, DateTime dataReferencia);

        FeriasPosicaoViewModel PopularFerias(string diretorioGps, string diretorioTemplate, string usuarioGap, FeriasViewModel ferias, EmpresaViewModel empresa,
                                             FeriasPosicaoFuncionarioViewModel funcionario);
    }
}
