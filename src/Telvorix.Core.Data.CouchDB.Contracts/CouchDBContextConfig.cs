/*
 * Plain settings holder for a CouchDB context: the server Uri (Servidor), a TimeSpan timeout, an
 * authentication switch and a Base64-encoded authentication string.
 */
using System;

namespace Telvorix.Core.Data.CouchDB.Contracts
{
    public class CouchDBContextConfig
    {
        #region Propriedades

        public Uri Servidor { get; set; }

        public TimeSpan Timeout { get; set; }

        public bool EnableAuthentication { get; set; }

        public string Base64EncodedAuthenticationString { get; set; }

        #endregion
    }
}
