/*
 * Loads the single parameter record of the occurrence table GPSPROCORRENCIAS.BTR, identified by
 * the fixed code 00001, after checking that both directories are filled.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Builder;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Interfaces;
using System;
using System.Linq;
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Repository
{
    public class TabelaParametrosOcorrenciaRepository : ITabelaParametrosOcorrenciasRepository
    {
        private const string ARQUIVOBTRPROOCORRENCIAS = "GPSPROCORRENCIAS.BTR";
        private const string DICIONARIOTEMPLATEPROOCORRENCIAS = "GPSPROCORRENCIAS.DIR";
        /// <summary>
        /// Key of the only record this repository reads; the table is read as one settings row.
        /// </summary>
        private const string REGISTROCODIGO = "00001";


        private readonly IContextManager _contextManager;
        private readonly IOptionsBuilders _iOptionsBuilders;

        public TabelaParametrosOcorrenciaRepository(IContextManager contextManager, IOptionsBuilders iOptionsBuilders)
        {
            _contextManager = contextManager;
            _iOptionsBuilders = iOptionsBuilders;
        }

        /// <summary>
        /// Returns null when no record carries the code, so callers receive null rather than an
        /// exception for a missing row.
        /// </summary>
        public TabelaParametrosOcorrenciaViewModel RetornarTabelaParametros(string diretorioGps, string diretorioTemplate)
        {
            if (string.IsNullOrEmpty(diretorioGps))
            {
                throw new ArgumentNullException(nameof(diretorioGps), "Diretório da proemp não foi preenchido.");
            }

            if (string.IsNullOrEmpty(diretorioTemplate))
            {
                throw new ArgumentNullException(nameof(diretorioTemplate), "Diretório do TemplateBTR não foi preenchido.");
            }

            // Fixed subfolders are appended to both base directories: data under GPS and
            // dictionary templates under TemplateBTR. OptionsConcreteBuilder then checks that
            // these exist and that the dictionary file is in the template folder.
            var diretorioGpsUtilizar = diretorioGps + "\\GPS\\";
            var diretorioTemplateUtilizar = diretorioTemplate + "\\TemplateBTR\\";

            return BtrManager
                .Initialize(_iOptionsBuilders.CreateBtrOption(ARQUIVOBTRPROOCORRENCIAS, diretorioGpsUtilizar, diretorioTemplateUtilizar, DICIONARIOTEMPLATEPROOCORRENCIAS), _contextManager)
                    .CreateIfNotExists()
                    .Select<TabelaParametrosOcorrenciaViewModel>()
                    .Where(o => o.RegistroUnicoCodigo, BtrOperator.Equal, REGISTROCODIGO, FieldDefinition.BtrVariant)
                    .Get().FirstOrDefault();
        }
    }
}
