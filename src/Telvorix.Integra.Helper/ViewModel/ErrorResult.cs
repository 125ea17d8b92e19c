/*
 * Shape of a bad-request body, which SenderResult.GetErrors deserializes to reach the error list.
 */
using System.Collections.Generic;
using Telvorix.Core.Domain.ValueObjects;

namespace Telvorix.Integra.Helper.ViewModel
{
    internal class ErrorResult
    {
        public ErrorResult()
        {
        }

        public bool Success { get; set; }
        public ICollection<ErrorMessage> Errors { get; set; }
    }
}
