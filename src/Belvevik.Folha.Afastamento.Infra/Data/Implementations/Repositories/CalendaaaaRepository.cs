/*
 * Reads the holiday days of one month from a per-year Btrieve calendar file and returns them
 * sorted by day, with each flagged when it falls on a Sunday. Both methods need DiretorioTri and
 * DiretorioTemplate set beforehand, and they differ only in the file and template they open. Any
 * error, including unset directories, is sent to the shared notification service, and the method
 * returns an empty list instead of throwing.
 */
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Belvevik.Folha.Afastamento.Domain.Entities.Repositories;
using Belvevik.Folha.Afastamento.Domain.Errors;
using Belvevik.Folha.Afastamento.Infra.Data.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvevik.Folha.Afastamento.Infra.Data.Implementations.Repositories
{
    public class CalendaaaaRepository : ICalendaaaaRepository
    {
        /// <summary>
        /// Both directories must be non-empty before either method is called; otherwise the call
        /// yields an empty result and a notification.
        /// </summary>
        public string DiretorioTri { get; set; }
        public string DiretorioTemplate { get; set; }

        private readonly IContextManager _contextManager;
        private readonly INotificacaoErrosService _notificacaoErrosService;

        public CalendaaaaRepository(IContextManager contextManager, INotificacaoErrosService notificacaoErrosService)
        {
            _contextManager = contextManager;
            _notificacaoErrosService = notificacaoErrosService;
        }

        /// <summary>
        /// The year of competencia picks the file and its month filters the records, so the day
        /// part of the date is ignored.
        /// </summary>
        public IEnumerable<CalendaaaaViewModel> RetornarFeriados(DateTime competencia)
        {
            var model = new List<CalendaaaaViewModel>();

            try
            {
                // Throwing here, inside the try, makes unset directories follow the same path as
                // read errors: a notification and an empty result.
                if (string.IsNullOrEmpty(DiretorioTri) || string.IsNullOrEmpty(DiretorioTemplate))
                {
                    throw new ArgumentException(MensagensRC.ParametrosInvalidos);
                }

                // For a competencia in year N, the file opened is CALENDN.BTR inside DiretorioTri.
                var options = new BtrOptions
                {
                    FileName = $"CALEND{competencia.Year}.BTR",
                    Path = DiretorioTri,
                    PathConfig = DiretorioTemplate,
                    Template = "CALENDAAAA.DIR"
                };

                // Mes is compared as unpadded text, so March matches "3", not "03"; only records
                // with Feriado equal to "S" are kept.
                model.AddRange(BtrManager.Initialize(options, _contextManager)
                        .CreateIfNotExists()
                        .Select<CalendaaaaViewModel>()
                        .Where(w => w.Mes, BtrOperator.Equal, competencia.Month.ToString(), FieldDefinition.ALPHANUMERIC)
                        .And(a => a.Feriado, BtrOperator.Equal, "S", FieldDefinition.DEFINABLE)
                        .GetAsync(record =>
                        {
                            // If DiaMes is not a valid day of that month, for example 31 in April,
                            // the DateTime constructor throws and the whole result is dropped,
                            // because AddRange never receives the list.
                            record.FeriadoDomingo = new DateTime(competencia.Year, competencia.Month, record.DiaMes).DayOfWeek == DayOfWeek.Sunday;
                            return record;
                        }).ToList());

                // Records sharing a DiaMes keep their read order, since OrderBy is a stable sort.
                return model.OrderBy(o => o.DiaMes);
            }
            catch (Exception ex)
            {
                // The error key is always the class name plus "-Get()", whichever of the two
                // methods failed.
                _notificacaoErrosService.Adicionar(this.GetType().Name + "-Get()", ex.Message);
                return model;
            }
        }

        /// <summary>
        /// Same query and Sunday flag as RetornarFeriados, but read from CALEN.BTR for year N with
        /// the CALEAAAA.DIR template.
        /// </summary>
        public IEnumerable<CalendaaaaViewModel> RetornarFeriadosNacionais(DateTime competencia)
        {
            var model = new List<CalendaaaaViewModel>();

            try
            {
                if (string.IsNullOrEmpty(DiretorioTri) || string.IsNullOrEmpty(DiretorioTemplate))
                {
                    throw new ArgumentException(MensagensRC.ParametrosInvalidos);
                }

                var options = new BtrOptions
                {
                    FileName = $"CALE{competencia.Year}.BTR",
                    Path = DiretorioTri,
                    PathConfig = DiretorioTemplate,
                    Template = "CALEAAAA.DIR"
                };

                model.AddRange(BtrManager.Initialize(options, _contextManager)
                        .CreateIfNotExists()
                        .Select<CalendaaaaViewModel>()
                        .Where(w => w.Mes, BtrOperator.Equal, competencia.Month.ToString(), FieldDefinition.ALPHANUMERIC)
                        .And(a => a.Feriado, BtrOperator.Equal, "S", FieldDefinition.DEFINABLE)
                        .GetAsync(record =>
                        {
                            record.FeriadoDomingo = new DateTime(competencia.Year, competencia.Month, record.DiaMes).DayOfWeek == DayOfWeek.Sunday;
                            return record;
                        }).ToList());

                return model.OrderBy(o => o.DiaMes);
            }
            catch (Exception ex)
            {
                // At this point model is still empty, because an exception stops the code before
                // or during the AddRange argument.
                _notificacaoErrosService.Adicionar(this.GetType().Name + "-Get()", ex.Message);
                return model;
            }
        }
    }
}
