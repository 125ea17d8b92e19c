/*
 * Reads the GPSPROCORRENCIAS Btrieve file for the company folder and returns its first record, or
 * null when the file has none. No filter is applied, so whichever record the select yields first
 * is used. The services layer takes that record's OcorrenciaCodigo13 as the suspension occurrence
 * code. Paths are built the same way as in the other repositories and checked by the options
 * builder before BtrManager opens the file.
 */
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Repositories;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.Builder;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.Interfaces.Repositories;
using System;
using System.Linq;
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Interfaces;

namespace Belvevik.Folha.MedidasProvisorias.Infra.Data.Implementations
{
    public class GpsProOcorrenciasRepository : IGpsProOcorrenciasRepository
    {
        /// <summary>
        /// Data file name, looked up under the "\GPS\" folder.
        /// </summary>
        private const string ARQUIVODIRGPROOCORRENCIAS = "GPSPROCORRENCIAS.BTR";
        /// <summary>
        /// Template dictionary name, which must exist under "\TemplateBTR\" or the options builder
        /// throws.
        /// </summary>
        private const string DICIONARIOTEMPLATEPROOCORRENCIAS = "GPSPROCORRENCIAS.DIR";
        private readonly IContextManager _contextManager;
        private readonly IOptionsBuilders _iOptionsBuilders;

        public GpsProOcorrenciasRepository(IContextManager contextManager, IOptionsBuilders iOptionsBuilders)
        {
            _contextManager = contextManager;
            _iOptionsBuilders = iOptionsBuilders;
        }

        public GpsProOcorrenciasViewModel GetProOcorrencias(ParametrosViewModel parametro)
        {
            if (parametro == null)
            {
                // A null parameters object throws here. That is why
                // RetornarDesconsideraPeriodoSuspensao throws on null instead of returning false.
                throw new ArgumentNullException(string.Empty, "Objeto de parametros não foi preenchido.");
            }
            // Both suffixes end with a separator because the options builder appends the template
            // file name by plain concatenation.
            var temDiretorioGps = parametro.DiretorioProEmp + "\\GPS\\";
            var temDiretorioTemplete = parametro.DiretorioTempletes + "\\TemplateBTR\\";

            // Unlike GpsFunc04Repository, CreateIfNotExists and Select get no file name argument
            // here. The file name travels only inside the options passed to Initialize.
            var proOcorrenciaEntity = BtrManager.Initialize(_iOptionsBuilders.CreateBtrOption(ARQUIVODIRGPROOCORRENCIAS,
                                                                                              temDiretorioGps,
                                                                                              temDiretorioTemplete,
                                                                                              DICIONARIOTEMPLATEPROOCORRENCIAS),
                                                            _contextManager)
                                                .CreateIfNotExists()
                                                .Select<GpsProOcorrenciasViewModel>()
                                                .GetAsync();

            // Returns null for an empty file. The services layer then answers false or returns an
            // empty sequence.
            return proOcorrenciaEntity.FirstOrDefault();
        }
    }
}
