/*
 * Builds the BtrOptions that tell BtrManager which Btrieve data file to open and where its
 * template dictionary lives. Before building them it checks that both folders and the template
 * file exist on disk. The repositories call it on every query, so each read repeats these
 * file-system checks.
 */
using System;
using System.IO;
using Telvorix.Core.Data.BtrieveClient.Config;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.Builder;

namespace Belvevik.Folha.MedidasProvisorias.Infra.Data.ConcreteBuilder
{
    public class OptionsConcreteBuilder : IOptionsBuilders
    {
        /// <summary>
        /// Mapping: arquivoDirG becomes FileName, diretorioGps becomes Path, diretorioTemplate
        /// becomes PathConfig and arquivoDirTemplete becomes Template. The data file itself is not
        /// checked. The repositories pass it to CreateIfNotExists afterwards.
        /// </summary>
        public BtrOptions CreateBtrOption(string arquivoDirG,
                                          string diretorioGps,
                                          string diretorioTemplate,
                                          string arquivoDirTemplete)
        {
            ValidarParametros(diretorioGps, diretorioTemplate, arquivoDirTemplete);

            return new BtrOptions
            {
                FileName = arquivoDirG,
                Path = diretorioGps,
                PathConfig = diretorioTemplate,
                Template = arquivoDirTemplete
            };
        }

        /// <summary>
        /// The checks run in this order and the first failure throws. A missing folder or file also
        /// raises ArgumentNullException, with a message telling which one failed.
        /// </summary>
        private void ValidarParametros(string diretorioGps, string diretorioTemplate, string arquivoDirTemplete)
        {
            if (string.IsNullOrEmpty(diretorioGps))
            {
                throw new ArgumentNullException(string.Empty, "Diretório DirG não preenchido.");
            }
            if (!Directory.Exists(diretorioGps))
            {
                throw new ArgumentNullException(string.Empty, "Diretório DirG não localizado.");
            }
            if (string.IsNullOrEmpty(diretorioTemplate))
            {
                throw new ArgumentNullException(string.Empty, "Diretório Template não preenchido.");
            }
            if (!Directory.Exists(diretorioTemplate))
            {
                throw new ArgumentNullException(string.Empty, "Diretório Template não localizado.");
            }
            // The path is plain string concatenation, so diretorioTemplate must already end with a
            // separator. For example, a DiretorioTempletes of "T" reaches here as
            // "T\TemplateBTR\", and the check then looks for "T\TemplateBTR\GPSFUNC04.DIR".
            if (!File.Exists(diretorioTemplate + arquivoDirTemplete))
            {
                throw new ArgumentNullException(string.Empty, "Diretório Template não existe.");
            }
        }
    }
}
