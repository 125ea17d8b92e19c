/*
 * Three independent flags that choose which services a health check covers: API, receiver and
 * sender.
 */
namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.Health
{
    public class IntegraServicesCheckVM
    {
        public bool CheckApi { get; set; }
        public bool CheckReceiver { get; set; }
        public bool CheckSender { get; set; }
    }
}
