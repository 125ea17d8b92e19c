/*
 * Keeps an HTTP status and raw response body and parses the body only on request. GetErrors reads
 * an ErrorResult from 400 responses, and GetData unwraps Data.Value of a SucessResult from 200
 * responses.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Telvorix.Core.Domain.ValueObjects;

namespace Telvorix.Integra.Helper.ViewModel
{
    internal class SucessResult<TResult>
    {
        public SucessResult()
        {
        }

        public bool Success { get; set; }
        public Result<TResult> Data { get; set; }
    }

    public class SenderResult<TResult>
    {
        public SenderResult(HttpStatusCode statusCode, string content)
        {
            StatusCode = statusCode;
            Content = content;
        }

        public HttpStatusCode StatusCode { get; }
        public string Content { get; }

        public IEnumerable<ErrorMessage> GetErrors()
        {
            // Any other status, a blank body or JSON that fails to parse gives an empty sequence
            // instead of an exception.
            if (StatusCode == HttpStatusCode.BadRequest && !string.IsNullOrWhiteSpace(Content))
            {
                try
                {
                    return JsonConvert.DeserializeObject<ErrorResult>(Content).Errors;
                }
                catch
                {
                    return Enumerable.Empty<ErrorMessage>();
                }
            }
            return Enumerable.Empty<ErrorMessage>();
        }

        public TResult GetData()
        {
            // Any other status, a blank body, or a parse failure gives default(TResult). A missing
            // Data object also lands in the catch, so for the IEnumerable used by Sender, null
            // covers every failure case.
            if (StatusCode == HttpStatusCode.OK && !string.IsNullOrWhiteSpace(Content))
            {
                try
                {
                    return JsonConvert.DeserializeObject<SucessResult<TResult>>(Content).Data.Value;
                }
                catch
                {
                    return default(TResult);
                }
            }
            return default(TResult);
        }
    }
}
