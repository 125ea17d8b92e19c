/*
 * Batch send input: token options, target and Adm endpoints, the NumeroCol value and the full
 * message records to send.
 */
using System;
using System.Collections.Generic;

using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageSendModel
    {
        public JwtTokenOptions JwtTokenOptions { get; set; }

        public Uri Endpoint { get; set; }

        public Uri AdmEndpoint { get; set; }

        public string NumeroCol { get; set; }

        public IEnumerable<MessageModel> Messages { get; set; }
    }
}
