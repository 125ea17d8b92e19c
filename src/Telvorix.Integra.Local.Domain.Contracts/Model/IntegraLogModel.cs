/*
 * Base for log entries with a subclass-defined Key; DateTime defaults to local time at
 * construction.
 */
namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public abstract class IntegraLogModel
    {
        public abstract string Key { get; set; }

        public string Message { get; set; }

        public System.DateTime DateTime { get; set; } = System.DateTime.Now;
    }
}
