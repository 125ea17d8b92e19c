using System;
using System.Linq;
using Microsoft.Win32;

namespace Telvorix.AnalirLight.Core
{
    public static class Utils
    {
        private static readonly string[] UninstallKeys =
        {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\IRPF",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\IRPF"
        };

        /// <summary>
        /// The folder that holds the Receita's IRPF{anoBase} program: the parent of the InstallLocation
        /// that its installer writes under the Uninstall key of the machine registry. Empty when not installed.
        /// </summary>
        public static string GetInstallationPath(string anoBase)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
            {
                foreach (var key in UninstallKeys)
                {
                    using (var subKey = baseKey.OpenSubKey(key + anoBase))
                    {
                        var location = subKey?.GetValue("InstallLocation")?.ToString().TrimEnd('\\');
                        if (string.IsNullOrEmpty(location))
                            continue;
                        var parts = location.Split('\\');
                        return string.Join("\\", parts.Take(parts.Length - 1));
                    }
                }
            }
            return string.Empty;
        }
    }
}
