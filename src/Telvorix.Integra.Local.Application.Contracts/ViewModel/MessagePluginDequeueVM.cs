using System;
using System.Collections.Generic;
using System.Threading;

using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    /// <summary>
    /// Settings for plugin dequeuing. DefaultThreadsNumber is a byte (0 to 255), and a default
    /// CancellationToken can never be cancelled.
    /// </summary>
    public class MessagePluginDequeueVM
    {
        /// <summary>
        /// JwtTokenOptions is held by reference and is not copied here.
        /// </summary>
        public JwtTokenOptions JwtTokenOptions { get; set; }

        /// <summary>
        /// Url para enviar NúmeroCol para criar fila do ADM Desktop
        /// </summary>
        public Uri AdmEndpoint { get; set; }

        /// <summary>
        /// Lista de diretórios dos plugins que serão processados
        /// </summary>
        public IEnumerable<string> PluginPaths { get; set; }

        /// <summary>
        /// Quantidade padrão de threads
        /// </summary>
        public byte DefaultThreadsNumber { get; set; }

        /// <summary>
        /// Um token que pode ser utilizado para parar a query
        /// </summary>
        public CancellationToken CancellationToken { get; set; }
    }
}
