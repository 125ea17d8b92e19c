/*
 * One plugin initialization: the plugin, the grouper, its start time and its duration as a double.
 */
using System;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class PluginInitializeTelemetryVM
    {
        public string Plugin { get; set; }
        public string Grouper { get; set; }
        public DateTime StartDateTime { get; set; }
        public double Duration { get; set; }
    }
}
