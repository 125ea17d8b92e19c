/*
 * Payload for sending messages through the API: token options, the target and Adm endpoints, the
 * NumeroCol value and the posted items, each a MessageSendItemApiPayloadModel.
 */
using System;
using System.Collections.Generic;

using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Domain.Contracts.Model.API
{
    public class MessageSendApiPayloadModel
    {
        public JwtTokenOptions JwtTokenOptions { get; set; }

        public Uri Endpoint { get; set; }

        public Uri AdmEndpoint { get; set; }

        public string NumeroCol { get; set; }

        public IEnumerable<MessageSendItemApiPayloadModel> Posts { get; set; }
    }
}
