/*
 * Looks up a row of the GPSTABOCO occurrence table by occurrence code. The services layer uses it
 * to read the flag that decides whether a suspension period is disregarded. As in the other
 * repositories, the paths come from the parameters object with "\GPS\" and "\TemplateBTR\"
 * appended. The options builder checks them before BtrManager opens the file through the shared
 * context manager. The first matching record is returned, or null when none matches.
 */
using System;
using System.Linq;
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Parametros;
using Belvevik.Folha.MedidasProvisorias.Domain.Entities.Repositories;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.Builder;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.Interfaces.Repositories;

namespace Belvevik.Folha.MedidasProvisorias.Infra.Data.Implementations
{
    public class GpsTabocoRepository : IGpsTabocoRepository
    {
        /// <summary>
        /// Data file name, looked up under the "\GPS\" folder.
        /// </summary>
        private const string ARQUIVODIRGTABOCO = "GPSTABOCO.BTR";
        /// <summary>
        /// Template dictionary name, which must exist under "\TemplateBTR\" or the options builder
        /// throws.
        /// </summary>
        private const string DICIONARIOTEMPLATETABOCO = "GPSTABOCO.DIR";
        private readonly IContextManager _contextManager;
        private readonly IOptionsBuilders _iOptionsBuilders;

        public GpsTabocoRepository(IContextManager contextManager, IOptionsBuilders iOptionsBuilders)
        {
            _contextManager = contextManager;
            _iOptionsBuilders = iOptionsBuilders;
        }

        /// <summary>
        /// Callers pass a non-empty code, because RetornarConsiderarCodigoSuspensao returns false
        /// before calling here when the code is empty.
        /// </summary>
        public GpsTabocoViewModel GetTabelaOcorrencias(ParametrosViewModel parametros, string codigoOcorrencia)
        {
            if (parametros == null)
            {
                // A null parameters object throws before any path is built or file opened.
                throw new ArgumentNullException(string.Empty, "Objeto de parametros não foi preenchido.");
            }

            // For example, DiretorioProEmp "E" and DiretorioTempletes "T" give "E\GPS\" and
            // "T\TemplateBTR\".
            var temDiretorioGps = parametros.DiretorioProEmp + "\\GPS\\";
            var temDiretorioTemplete = parametros.DiretorioTempletes + "\\TemplateBTR\\";

            // The variable is named proOcorrenciaEntity but holds occurrence table rows. The
            // single filter is an Equal string comparison on OcorrenciaCodigo.
            var proOcorrenciaEntity = BtrManager.Initialize(_iOptionsBuilders.CreateBtrOption(ARQUIVODIRGTABOCO,
                                                                                              temDiretorioGps,
                                                                                              temDiretorioTemplete,
                                                                                              DICIONARIOTEMPLATETABOCO),
                                                            _contextManager)
                                                .CreateIfNotExists()
                                                .Select<GpsTabocoViewModel>()
                                                .Where(w => w.OcorrenciaCodigo, BtrOperator.Equal, codigoOcorrencia, FieldDefinition.E_STRING)
                                                .GetAsync();

            // Only the first match is used, even if the table holds several rows with the same
            // code. An empty result gives null, which the services layer treats as false.
            return proOcorrenciaEntity.FirstOrDefault();
        }
    }
}
