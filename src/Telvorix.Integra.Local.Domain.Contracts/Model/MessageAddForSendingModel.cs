/*
 * Input for queuing one outgoing message: token options and Adm endpoint, an optional Protocol,
 * offer and system Guids, grouping text, free-form Properties and raw Data bytes.
 */
using System;

using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessageAddForSendingModel
    {
        public JwtTokenOptions JwtTokenOptions { get; set; }

        public Uri AdmEndpoint { get; set; }

        public Guid? Protocol { get; set; }

        public Guid Offer { get; set; }

        public string Grouper { get; set; }

        public Guid System { get; set; }

        public object Properties { get; set; }

        public byte[] Data { get; set; }
    }
}
