/*
 * Outcome of an operation: a success flag plus key-value detail strings.
 */
using System.Collections.Generic;

namespace Telvorix.Core.Domain.Models
{
    public class SimpleResult
    {
        public bool Success { get; set; }

        public Dictionary<string, string> Info { get; set; }

    }
}
