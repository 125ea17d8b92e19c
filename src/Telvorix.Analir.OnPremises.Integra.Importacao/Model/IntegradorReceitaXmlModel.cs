/*
 * Carries the import request that Handler reads from the payload's JSON: taxpayer identity,
 * exercise year, XML content and section lists, plus the protocol whose third dot-separated
 * segment Handler returns as the document id.
 */
using System.Collections.Generic;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model
{
    public class IntegradorReceitaXmlModel
    {
        /// <summary>
        /// Both constructors create the three collections, so they stay non-null when the JSON
        /// omits them.
        /// </summary>
        public IntegradorReceitaXmlModel() {

            Referencia = new Dictionary<string, List<string>>();
            NoRaizItem = new List<string>();
            ForcaSecao = new List<string>();
        }

        public IntegradorReceitaXmlModel(string numeroCol, string cpfContribuinte, int anoExercicio, string nomeContribuinte)
        {
            Referencia = new Dictionary<string, List<string>>();
            NoRaizItem = new List<string>();
            ForcaSecao = new List<string>();
            NumeroCol = numeroCol;
            CpfContribuinte = cpfContribuinte;
            AnoExercicio = anoExercicio;
            NomeContribuinte = nomeContribuinte;
        }

        public string NomeContribuinte { get; set; }
        public string NumeroCol { get; set; }
        public string CpfContribuinte { get; set; }
        public int AnoExercicio { get; set; }
        public List<string> NoRaizItem { get; set; }
        public string XmlItem { get; set; }
        public Dictionary<string, List<string>> Referencia { get; set; }
        public List<string> ForcaSecao { get; set; }
        public string ProtocoloDocumento { get; set; }

    }
}
