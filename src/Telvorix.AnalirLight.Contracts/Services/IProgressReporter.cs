/*
 * Exposes a report object of a new-constructible type and signals progress.
 */
namespace Telvorix.AnalirLight.Contracts.Services
{
    public interface IProgressReporter<TReport>
       where TReport : class, new()
    {
        TReport Report { get; }
        void ReportProgress();
    }
}
