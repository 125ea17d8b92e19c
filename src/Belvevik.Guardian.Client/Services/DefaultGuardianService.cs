using System;
using Belvevik.Guardian.Contracts.Interfaces.Builders;
using Belvevik.Guardian.Contracts.Interfaces.Services;
using Belvevik.Guardian.Contracts.Roots;

namespace Belvevik.Guardian.Client.Services
{
    /// <summary>
    /// Serviço usado quando o programa não tem um GuardianService próprio: só executa os agentes
    /// </summary>
    public class DefaultGuardianService : GuardianService
    {
        public DefaultGuardianService(IGuardianLogging logging, IGuardianThreadBuilder guardianThreadBuilder, Func<string, string> config)
            : base(logging, guardianThreadBuilder, config)
        {
        }
    }
}
