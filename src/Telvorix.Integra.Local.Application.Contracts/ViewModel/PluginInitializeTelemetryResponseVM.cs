/*
 * Summary of plugin initialization telemetry: a name, a Since time, the number of initializations,
 * the shortest and longest recorded runs, and a history of individual runs.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class PluginInitializeTelemetryResponseVM
    {
        public string Name { get; set; }
        public DateTime Since { get; set; }
        
        public long InitializeCount { get; set; }
        public PluginInitializeTelemetryVM DurationMin { get; set; }
        public PluginInitializeTelemetryVM DurationMax { get; set; }
    
        public IEnumerable<PluginInitializeTelemetryVM> History { get; set; }
    }
}
