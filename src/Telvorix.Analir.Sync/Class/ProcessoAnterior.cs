/*
 * Runs one sync pass when constructed. It updates the local data folder from the configured server
 * folder, then applies the cpf repair to the year's default local folder, which can differ from
 * the configured local folder.
 */
using AnalirSync.Class;
using System.Configuration;

namespace Telvorix.Analir.Sync.Class
{
    public class Processo
    {
        public Processo(bool modoTeste, string anoExercicio)
        {
            string pastasQueDevemSerAtualizados = ConfigurationManager.AppSettings["pastasQueDevemSerAtualizados"];
            string caminho_Pasta_Dados = ConfigurationManager.AppSettings["caminhoPastaDados"];

            ArquivoLocal.AtualizarArquivosLocal(pastasQueDevemSerAtualizados, caminho_Pasta_Dados, anoExercicio);

            // Confuguração do Xml cpf errado - 27/05/2020
            var caminhoLocalDefault = ArquivoLocal.ObterEnderecoLocal(string.Empty, anoExercicio);
            ArquivoXml.CorrigirXmlTagCpf(caminhoLocalDefault, anoExercicio);
        }
    }
}
