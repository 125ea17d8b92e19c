/*
 * Reads one flag from the routine parameter table GPSPARAM.BTR. The record for program GPS020600
 * and the given user holds a parameter string, and the method returns true only when its eighth
 * character is "1".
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
    public class FeriasTabelaParametrosRepository : IFeriasTabelaParametrosRepository
    {
        private const string ARQUIVOBTRGPSPARAM = "GPSPARAM.BTR";
        private const string DICIONARIOTEMPLATEGPSPARAM = "GPSPARAM.DIR";

        private readonly IContextManager _contextManager;
        private readonly IOptionsBuilders _iOptionsBuilders;

        public FeriasTabelaParametrosRepository(IContextManager contextManager, IOptionsBuilders iOptionsBuilders)
        {
            _contextManager = contextManager;
            _iOptionsBuilders = iOptionsBuilders;
        }


        /// <summary>
        /// All three inputs are required; an empty one throws ArgumentNullException before the file
        /// is opened.
        /// </summary>
        public bool GetIndicadorDeduzFaltasHoras(string diretorioGps, string diretorioTemplate, string usuarioGap)
        {
            if (string.IsNullOrEmpty(diretorioGps))
            {
                throw new ArgumentNullException(nameof(diretorioGps), "Diretório da proemp não foi preenchido.");
            }

            if (string.IsNullOrEmpty(diretorioTemplate))
            {
                throw new ArgumentNullException(nameof(diretorioTemplate), "Diretório do TemplateBTR não foi preenchido.");
            }

            if (string.IsNullOrEmpty(usuarioGap))
            {
                throw new ArgumentNullException(nameof(usuarioGap), "Usuário GAP não preenchido.");
            }

            var diretorioGpsUtilizar = diretorioGps + "\\GPS\\";
            var diretorioTemplateUtilizar = diretorioTemplate + "\\TemplateBTR\\";

            // Only the first record matching program and user is read.
            var view = BtrManager
                .Initialize(_iOptionsBuilders.CreateBtrOption(ARQUIVOBTRGPSPARAM, diretorioGpsUtilizar, diretorioTemplateUtilizar, DICIONARIOTEMPLATEGPSPARAM)
                , _contextManager).CreateIfNotExists()
                .Select<TabelaParametrosRotinaViewModel>()
                .Where(f => f.ProgramaNumero, BtrOperator.Equal, "GPS020600", FieldDefinition.BtrVariant)
                .And(f => f.UsuarioCodigo, BtrOperator.Equal, usuarioGap, FieldDefinition.BtrVariant)
                .Get().FirstOrDefault();

            // A missing record or a null parameter string becomes empty, which returns false
            // below.
            var paramentro = view?.ProgramasParametros ?? string.Empty;

            // A string shorter than eight characters cannot hold the flag, so it also gives false.
            if (string.IsNullOrEmpty(paramentro) || paramentro.Length < 8)
                return false;

            // Index 7 is the eighth character. For example, "00000001" gives true, while
            // "00000000" or "00000002" give false.
            return paramentro.Substring(7, 1) == "1";
        }
    }
}
