/*
 * Abstract base for plugin handlers; deriving from MarshalByRefObject lets the host call a handler
 * across an application domain boundary through a proxy instead of a copy.
 */
using System;

namespace Telvorix.Integra.Local.Receiver.Plugin
{
    /// <summary>
    /// Handler base para execução de um plugin
    /// </summary>
    public abstract class ReceiverActionPluginHandler : MarshalByRefObject, IReceiverActionPluginHandler
    {
        #region ## PUBLIC METHODS ##

        public abstract void Initialize(ReceiverActionPluginPayloadMetadata metadata);
        /// <summary>
        /// ReceiverActionPluginResult.ForSuccess and ForError build the result this method returns.
        /// </summary>
        public abstract ReceiverActionPluginResult Execute(ReceiverActionPluginPayload payload);
        public abstract void Finalize(ReceiverActionPluginPayloadMetadata metadata);

        #endregion
    }
}
