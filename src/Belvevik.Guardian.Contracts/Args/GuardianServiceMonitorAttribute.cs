using System;

namespace Belvevik.Guardian.Contracts.Args
{
    /// <summary>
    /// Attribute para mapear Servico que ira monitorar
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GuardianServiceMonitorAttribute : Attribute
    {
        /// <summary>
        /// Nome do serviço que deseja realizar o Monitoramento
        /// </summary>
        public GuardianServiceMonitorAttribute(string name)
        {
            // Name of the service to monitor. The attribute applies only to classes.
            Name = name;
        }

        /// <summary>
        /// Nome
        /// </summary>
        public string Name { get; }
    }
}
