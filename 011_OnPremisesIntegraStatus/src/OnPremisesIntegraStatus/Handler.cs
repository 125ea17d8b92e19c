using Telvorix.Integra.Local.Receiver.Plugin;

namespace Telvorix.Analir.OnPremises.Integra.Status{
    public class Handler : ReceiverActionPluginHandler{
    }
}
