/*
 * Input for running plugins over a set of messages: token options, Adm endpoint, a thread ceiling,
 * plugin paths to load, the messages themselves and a cancellation token for the run.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class MessagePluginExecutorModel
    {
        public JwtTokenOptions JwtTokenOptions { get; set; }

        public Uri AdmEndpoint { get; set; }

        public int ThreadsMax { get; set; }

        public IEnumerable<string> PluginPaths { get; set; }

        public IEnumerable<MessageModel> Messages { get; set; }

        public CancellationToken CancellationToken { get; set; }
    }
}
