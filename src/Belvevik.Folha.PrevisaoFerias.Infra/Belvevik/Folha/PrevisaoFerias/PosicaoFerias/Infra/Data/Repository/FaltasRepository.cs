/*
 * Reads absence quantities from yearly GPSVM files, one file per year, and turns the single
 * matching record of each year into twelve monthly entries. The year overload builds the file
 * name, returns nothing for years whose file is absent, and queries through BtrManager by company,
 * employee and item code. It then hands the record to ConvertBtr. The period overload calls the
 * year overload once per calendar year in the range, merges the results and keeps only months
 * whose competence date lies within the period.
 */
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Entities.ViewModel;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Enums;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Domain.Extensions.Helpers;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Builder;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Interfaces;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;

namespace Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.Data.Repository
{
    public class FaltasRepository : IFaltasRepository
    {
        private const string ARQUIVOBTRGPSVMAAAA = "GPSVMAAAA.BTR";
        private const string DICIONARIOTEMPLATEGPSVMAAAA = "GPSVMAAAA.DIR";

        private readonly IContextManager _contextManager;
        private readonly IOptionsBuilders _iOptionsBuilders;

        public FaltasRepository(IContextManager contextManager, IOptionsBuilders iOptionsBuilders)
        {
            _contextManager = contextManager;
            _iOptionsBuilders = iOptionsBuilders;
        }

        /// <summary>
        /// The result is lazy: Union and Where are chained on each pass and only evaluated when the
        /// caller enumerates, though each year's query runs during the loop. Example: 2022-03-15 to
        /// 2023-06-10 reads 2022 first and the loop adds 2023. Each Competencia is the first of its
        /// month, so March 2022 is dropped and June 2023 is kept.
        /// </summary>
        public IEnumerable<FaltasViewModel> RetornarFaltas(string diretorioGps, string diretorioTemplate, string empresa, string funcionario, FaltasTipo tipo, DateTime periodoInicio, DateTime periodoFim)
        {

            var resultado = RetornarFaltas(diretorioGps, diretorioTemplate, empresa, funcionario, tipo, periodoInicio.Year);


            // If periodoFim falls in an earlier year than periodoInicio, the body never runs and
            // the first year's entries come back unfiltered.
            for (DateTime i = periodoInicio; i.Year <= periodoFim.Year; i = i.AddYears(1))
            {
                IEnumerable<FaltasViewModel> result2;
                // The starting year was already read above, so its pass only adds an empty list
                // before the filter.
                if (periodoInicio.Year == i.Year)
                {
                    result2 = new List<FaltasViewModel>();
                }
                else
                {
                    result2 = RetornarFaltas(diretorioGps, diretorioTemplate, empresa, funcionario, tipo, i.Year);
                }

                resultado = resultado.Union(result2).Where(f => f.Competencia >= periodoInicio && f.Competencia <= periodoFim);
            }

            return resultado;
        }

        public IEnumerable<FaltasViewModel> RetornarFaltas(string diretorioGps, string diretorioTemplate, string empresa, string funcionario, FaltasTipo tipo, int ano)
        {
            // The enum value becomes the three-digit item code, e.g. 7 gives "007". The year
            // replaces AAAA, so 2023 gives GPSVM2023.BTR.
            var indice = (int)tipo;
            var arquivoBtrGpsvmaaaa = ARQUIVOBTRGPSVMAAAA.Replace("AAAA", ano.ToString("D4", CultureInfo.InvariantCulture));

            if (string.IsNullOrEmpty(diretorioGps))
            {
                throw new ArgumentNullException(nameof(diretorioGps), "Diretório da proemp não foi preenchido.");
            }

            if (string.IsNullOrEmpty(diretorioTemplate))
            {
                throw new ArgumentNullException(nameof(diretorioTemplate), "Diretório do TemplateBTR não foi preenchido.");
            }

            var caminhoDiretorioGps = diretorioGps + "\\GPS\\";
            var caminhoDiretorioTemplate = diretorioTemplate + "\\TemplateBTR\\";
            var caminhoCompletoBtrGpsvmaaaaBtr = caminhoDiretorioGps + "\\" + arquivoBtrGpsvmaaaa;

            // A missing yearly file is not an error; that year yields no entries.
            if (!File.Exists(caminhoCompletoBtrGpsvmaaaaBtr))
            {
                return new List<FaltasViewModel>();
            }

            var options = _iOptionsBuilders.CreateBtrOption(arquivoBtrGpsvmaaaa,
                                                             caminhoDiretorioGps,
                                                             caminhoDiretorioTemplate,
                                                             DICIONARIOTEMPLATEGPSVMAAAA);

            // Only the first matching record is used; if none matches, ConvertBtr receives null
            // and yields nothing.
            var valorMensal = BtrManager.Initialize(options, _contextManager)
                                        .CreateIfNotExists(options.FileName)
                                        .UseKeys()
                                        .Select<ValorMensalViewModel>(options.FileName)
                                        .Where(v => v.EmpresaCodigo, BtrOperator.Equal, empresa)
                                        .And(v => v.FuncionarioCodigo, BtrOperator.Equal, funcionario, FieldDefinition.BtrVariant)
                                        .And(v => v.Item, BtrOperator.Equal, indice.ToString("D3"), FieldDefinition.BtrVariant)
                                        .GetAsync(c =>
                                        {
                                            // Each record is stamped with the requested year
                                            // because ConvertBtr builds the competence dates from
                                            // Ano.
                                            c.Ano = ano.ToString("D4");
                                            return c;
                                        }).FirstOrDefault();


            return ConvertBtr(valorMensal);
        }

        /// <summary>
        /// Iterator method: nothing runs until enumerated. Reflection reads ItemValores01 to
        /// ItemValores12 as decimal and pairs each with the first day of that month, e.g. Ano
        /// "2023" with "04" parses to 2023-04-01.
        /// </summary>
        public IEnumerable<FaltasViewModel> ConvertBtr(ValorMensalViewModel valorMensal)
        {
            var numeroMeses = new List<string>()
            {
                "01","02","03","04","05","06","07","08","09","10","11","12"
            };


            if (valorMensal != null)
            {
                var type = typeof(ValorMensalViewModel);
                foreach (var mes in numeroMeses)
                {
                    yield return new FaltasViewModel
                    {
                        Quantidade = (decimal)type.GetProperty("ItemValores" + mes).GetValue(valorMensal),
                        Competencia = DateTime.ParseExact(valorMensal.Ano + mes, "yyyyMM", new CultureInfo("pt-BR"))
                    };
                }
            }
        }
    }
}
