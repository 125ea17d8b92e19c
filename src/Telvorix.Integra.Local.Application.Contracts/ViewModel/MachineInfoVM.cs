/*
 * Describes one machine: ETag and machine ids, an uploaded flag, a name and its installation ids.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MachineInfoVM
    {
        public Guid ETag { get; set; }
        public Guid MachineGuid { get; set; }
        public bool Uploaded { get; set; }
        public string Name { get; set; }
        public IEnumerable<Guid> Installations { get; set; }
        /// <summary>
        /// Stored as a byte, so the thread count can only range from 0 to 255.
        /// </summary>
        public byte PluginThreads { get; set; }
    }
}
