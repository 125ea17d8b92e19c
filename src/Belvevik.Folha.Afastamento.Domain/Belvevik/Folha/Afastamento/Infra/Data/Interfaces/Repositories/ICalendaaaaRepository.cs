/*
 * Holiday lookup by competência, plus the two directory paths the lookup depends on.
 */
using Belvevik.Folha.Afastamento.Domain.Entities.Repositories;
using System;
using System.Collections.Generic;

namespace Belvevik.Folha.Afastamento.Infra.Data.Interfaces.Repositories
{
    public interface ICalendaaaaRepository
    {
        /// <summary>
        /// The result is shaped for ICalendarioService.RetornarQtdFeriados, which takes this
        /// view-model type as its holiday list.
        /// </summary>
        IEnumerable<CalendaaaaViewModel> RetornarFeriados(DateTime competencia);

        IEnumerable<CalendaaaaViewModel> RetornarFeriadosNacionais(DateTime competencia);

        string DiretorioTri { get; set; }

        string DiretorioTemplate { get; set; }
    }
}
