/*
 * Batch-level settings for adding messages to send: JWT token options and the admin endpoint Uri.
 */
using System;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    using Telvorix.Core.Domain.Models;

    public class MessageAddForSendingConfigVM
    {
        public JwtTokenOptions JwtTokenOptions { get; set; }

        public Uri AdmEndpoint { get; set; }
    }
}
