using System.Collections.Generic;

namespace Telvorix.Core.Data.BtrieveClient.Metadata
{
    /// <summary>
    /// Resultado de uma gravação: as chaves gravadas e as que falharam, com o status do btrieve.
    /// </summary>
    public class ExecuteResult
    {
        public ExecuteResult(int expected)
        {
            Expected = expected;
            Success = new List<string>();
            Errors = new Dictionary<string, BtrException>();
        }

        public int Expected { get; }

        public IList<string> Success { get; }

        public IDictionary<string, BtrException> Errors { get; }

        public void AddSuccess(string key) => Success.Add(key);

        public void AddError(BtrException exception, string key) => Errors[key] = exception;
    }

    public class UpdateResult : ExecuteResult
    {
        public UpdateResult(int expected) : base(expected)
        {
        }
    }
}
