/*
 * Holds a path, a name and a LastTrigger time, which stays DateTime.MinValue until assigned.
 */
using System;

namespace Telvorix.AnalirLight.Data.Models
{
    public class fileWatcherEventData
    {
        public string FullPath { get; set; }
        public string Nome { get; set; }
        public DateTime LastTrigger { get; set; }
    }
}
