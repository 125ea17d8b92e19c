/*
 * Per-item outcome, used as the payload type that SenderResult.GetData returns for Upload and
 * Download.
 */
using System;

namespace Telvorix.Integra.Helper.ViewModel
{
    public class PostItemResultVM
    {
        public PostItemResultVM()
        {
        }

        public Guid PostGuid { get; set; }
        public Guid Protocolo { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}
