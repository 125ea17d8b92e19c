/*
 * Looks up an occurrence code in GPSTABOCO and answers two questions from its official GFIP code.
 * Both public methods go through GetModel, which needs both folders and a non-empty code;
 * otherwise, or on a read error, it records a notification and returns null, which both methods
 * turn into false.
 */
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Belvevik.Folha.Afastamento.Domain.Entities.Enums;
using Belvevik.Folha.Afastamento.Domain.Entities.Repositories;
using Belvevik.Folha.Afastamento.Domain.Errors;
using Belvevik.Folha.Afastamento.Infra.Data.Interfaces.Repositories;
using System;
using System.Linq;

namespace Belvevik.Folha.Afastamento.Infra.Data.Implementations.Repositories
{
    public class GpsTabOcoRepository : IGpsTabOcoRepository
    {
        public string DiretorioGps { get; set; }
        public string DiretorioTemplate { get; set; }

        private readonly IContextManager _contextManager;
        private readonly INotificacaoErrosService _notificacaoErrosService;

        public GpsTabOcoRepository(IContextManager contextManager, INotificacaoErrosService notificacaoErrosService)
        {
            _contextManager = contextManager;
            _notificacaoErrosService = notificacaoErrosService;
        }

        /// <summary>
        /// Parâmetro HSC - 520/N-288: a ocorrência entra no cálculo quando tem código oficial GFIP.
        /// </summary>
        public bool RetornarConsideraOcorrencia(string codigo)
        {
            // A null or empty code is reported as an error and answers false, as does a code
            // absent from the table or a row with a blank GFIP code.
            var model = GetModel(codigo);

            return model != null && !string.IsNullOrWhiteSpace(model.GfipCodigoOficial);
        }

        /// <summary>
        /// Auxílio doença, desemprego involuntário ou seguro desemprego pelo código oficial GFIP da ocorrência.
        /// </summary>
        public bool RetonarOcorrenciaAuxilioSeguro(string codigo)
        {
            // A missing row short-circuits the whole chain to null instead of calling Trim.
            var gfip = GetModel(codigo)?.GfipCodigoOficial.Trim();

            // The code is wrapped in dots so it matches only a whole dot-delimited entry of
            // Constantes.OcorrenciaSeguroAuxilio; for example ".A." is not found inside ".BA.".
            return !string.IsNullOrEmpty(gfip) && Constantes.OcorrenciaSeguroAuxilio.Contains("." + gfip + ".");
        }

        /// <summary>
        /// Exact match on OcorrenciaCodigo; the first matching row is returned.
        /// </summary>
        private GpsTabOcoViewModel GetModel(string codigo)
        {
            try
            {
                if (string.IsNullOrEmpty(DiretorioGps) || string.IsNullOrEmpty(DiretorioTemplate) || string.IsNullOrEmpty(codigo))
                {
                    throw new ArgumentException(MensagensRC.ParametrosInvalidos);
                }

                var options = new BtrOptions
                {
                    FileName = "GPSTABOCO.BTR",
                    Path = DiretorioGps,
                    PathConfig = DiretorioTemplate,
                    Template = "GPSTABOCO.DIR"
                };

                return BtrManager.Initialize(options, _contextManager)
                        .CreateIfNotExists()
                        .Select<GpsTabOcoViewModel>()
                        .Where(w => w.OcorrenciaCodigo, BtrOperator.Equal, codigo, FieldDefinition.E_STRING)
                        .GetAsync()
                        .FirstOrDefault();
            }
            catch (Exception ex)
            {
                _notificacaoErrosService.Adicionar(this.GetType().Name + "-Get()", ex.Message);

                return null;
            }
        }
    }
}
