/*
 * Holds the import outcome that Handler fills in and serializes as JSON back to the server, plus a
 * smaller workflow model with three of the same fields.
 */
namespace Telvorix.Analir.OnPremises.Integra.Importacao.Model
{
    public class RetornoPlugin
    {
        public bool Success { get; set; }

        /// <summary>
        /// Written only through SetMessage.
        /// </summary>
        public string Message { get; private set; }
        public void SetMessage(string message) => Message = message;

        public int StatusWorkFlow { get; set; }

        public int StatusCheckListDocumentoId { get; set; }

        public string DocumentoGuid { get; set; }

        public string MensagemErro { get; set; }

    }

    public class DocumentoWorkFlowModel
    {
        public int StatusWorkFlow { get; set; }

        public string DocumentoGuid { get; set; }

        public string MensagemErro { get; set; }
    }
}
