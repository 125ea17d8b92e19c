/*
 * Reads one weekly work schedule for a company and schedule code from Btrieve files and turns it
 * into a Horarios view model. The schedule record is found by matching both codes. If its Monday
 * schedule code is set, a second file is searched by that code, and the times found there replace
 * the record's own clock times. The day-type fields then become per-day weekly rest flags.
 * Failures are logged and never thrown, so callers always get a Horarios object, even if it is
 * only partly filled.
 */
using Belvevik.OnPremises.EContador.Domain.Contracts.Loggers;
using Belvevik.OnPremises.EContador.Domain.Contracts.Repositories.Btrieve;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Btrieve;
using Belvevik.OnPremises.EContador.Domain.Contracts.ViewModel.Funcionarios;
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Telvorix.Core.Data.BtrieveClient.Factory.Interfaces.Search;
using System;
using System.Linq;

namespace Belvevik.OnPremises.EContador.Infra.Data.Btrieve
{
    /// <summary>
    /// Stateless between calls: each lookup opens its files again through the shared context
    /// manager.
    /// </summary>
    public class GpsJornSemanalRepository : IGpsJornSemanalRepository
    {
        private readonly ILogging _logging;
        private readonly IContextManager _contextManager;

        public GpsJornSemanalRepository(ILogging logging, IContextManager contextManager)
        {
            _logging = logging;
            _contextManager = contextManager;
        }

        /// <summary>
        /// dirP holds the Btrieve templates and dirG the data. For example, a dirG of C:\Dados
        /// resolves the data folder to C:\Dados\GPS\.
        /// </summary>
        public Horarios RetornarHorario(string dirP, string dirG, string empresaCodigo, string jornadaCodigo)
        {
            var retorno = new Horarios();
            // One empty Complementare entry is added before any lookup, so it is present even when
            // every read fails.
            retorno.Complementares.Add(new Complementare());
            try
            {
                var gpsJornSemanalOpcoes = new BtrOptions()
                {
                    FileName = "GPSJORNSEMANAL.BTR",
                    PathConfig = dirP + @"\TemplateBTR\",
                    Path = dirG + @"\GPS\",
                    Template = "GPSJORNSEMANAL.DIR"
                };

                var gpsJornSemanalRecord = BtrManager
                    .Initialize(gpsJornSemanalOpcoes, _contextManager)
                    .CreateIfNotExists(gpsJornSemanalOpcoes.FileName)
                    .Select<GpsJornSemanalModel>(gpsJornSemanalOpcoes.FileName)
                    .Where(w => w.EmpresaCodigo, BtrOperator.Equal, empresaCodigo, FieldDefinition.Binary)
                    .And(a => a.JornadaCodigo, BtrOperator.Equal, jornadaCodigo, FieldDefinition.Binary)
                    .Get(record =>
                    {
                        // With no Monday schedule code, the times come from the weekly record
                        // itself and no second file is opened.
                        if (string.IsNullOrEmpty(record.HorariosSegunda))
                        {
                            return record;
                        }

                        try
                        {
                            var gpsHorarOpcoes = new BtrOptions()
                            {
                                FileName = "GPSHORAR.BTR",
                                PathConfig = dirP + @"\TemplateBTR\",
                                Path = dirG + @"\GPS\",
                                Template = "GPSHORAR.DIR"
                            };

                            // Only the Monday code picks the times used for the whole week. If
                            // nothing matches, an empty model replaces them, so the copied times
                            // become default values.
                            var gpsHorarRecord = BtrManager
                                .Initialize(gpsHorarOpcoes, _contextManager)
                                .CreateIfNotExists(gpsHorarOpcoes.FileName)
                                .Select<GpsJornSemanalModel>(gpsHorarOpcoes.FileName)
                                .Where(w => w.HorarioCodigo, BtrOperator.Equal, record.HorariosSegunda, FieldDefinition.Binary)
                                .Get().FirstOrDefault() ?? new GpsJornSemanalModel();

                            record.HorarioCodigo = gpsHorarRecord.HorarioCodigo;
                            record.Entrada = gpsHorarRecord.Entrada;
                            record.RetornoAlmoco = gpsHorarRecord.RetornoAlmoco;
                            record.SaidaAlmoco = gpsHorarRecord.SaidaAlmoco;
                            record.Saida = gpsHorarRecord.Saida;
                        }
                        catch (Exception exception)
                        {
                            // The inner failure is only logged, so the record keeps any fields
                            // copied before the exception. The rest flags are still built from it.
                            _logging.TrackException($"{GetType().Name}-GpsJornSemanalGet", exception);
                        }
                        
                        return record;
                    }).FirstOrDefault() ?? new GpsJornSemanalModel();

                retorno.Entrada = gpsJornSemanalRecord.Entrada;
                // The time of leaving for lunch fills the lunch start.
                retorno.InicioAlmoco = gpsJornSemanalRecord.SaidaAlmoco;
                retorno.RetornoAlmoco = gpsJornSemanalRecord.RetornoAlmoco;
                retorno.Saida = gpsJornSemanalRecord.Saida;
                // Only the exact string "1" sets a day to true. Null, empty or any other value
                // gives false.
                retorno.DescansoSemanal.Segunda = gpsJornSemanalRecord.TipoSegunda == "1";
                retorno.DescansoSemanal.Terca = gpsJornSemanalRecord.TipoTerca == "1";
                retorno.DescansoSemanal.Quarta = gpsJornSemanalRecord.TipoQuarta == "1";
                retorno.DescansoSemanal.Quinta = gpsJornSemanalRecord.TipoQuinta == "1";
                retorno.DescansoSemanal.Sexta = gpsJornSemanalRecord.TipoSexta == "1";
                retorno.DescansoSemanal.Sabado = gpsJornSemanalRecord.TipoSabado == "1";
                retorno.DescansoSemanal.Domingo = gpsJornSemanalRecord.TipoDomingo == "1";
            }
            catch (Exception exception)
            {
                // An exception here is logged under the class name alone. The model is returned
                // with whatever fields were set before the failure.
                _logging.TrackException(GetType().Name, exception);
            }

            return retorno;
        }        
    }
}
