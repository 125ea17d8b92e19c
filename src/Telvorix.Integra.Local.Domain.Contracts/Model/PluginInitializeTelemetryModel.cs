/*
 * Timing sample for one plugin initialization: plugin, grouper, start time and a Duration as a
 * double.
 */
using System;

namespace Telvorix.Integra.Local.Domain.Contracts.Model
{
    public class PluginInitializeTelemetryModel
    {
        public string Plugin { get; set; }

        public string Grouper { get; set; }

        public DateTime StartDateTime { get; set; }

        public double Duration { get; set; }
    }
}
