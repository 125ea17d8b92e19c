/*
 * Fixed identity for the Integra Local receiver: a constant Guid parsed once into a static field,
 * plus a display name.
 */
using System;

namespace Telvorix.Integra.Local.Domain.Contracts.Enum
{
    public static class ServicoReceiver
    {
        private static Guid integraReceiverId = new Guid("22FEB073-9659-487B-8F96-8D9873AA8F2E");
        public static Guid IntegraReceiverId => integraReceiverId;
        public static string IntegraReceiverName => "Receiver do Integra Local";
    }
}
