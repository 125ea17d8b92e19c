/*
 * Finds the install folder of a program for a given exercise year by reading the InstallLocation
 * value of uninstall registry keys under HKEY_LOCAL_MACHINE. GetInstallationPath picks the keys
 * for the year and tries them in list order until one gives a path. GetKeyRegistry reads one key
 * and strips the last segment of its path.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Utils
{
    public static class RegeditReader
        {
        /// <summary>
        /// Each year has three keys, the first outside WOW6432Node and the other two inside it;
        /// their order here sets the lookup order.
        /// </summary>
        private static List<Tuple<int, string>> regeditPaths = new List<Tuple<int, string>>()
        {
            new Tuple<int, string>(2023, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\6908-8355-8468-2086"),
            new Tuple<int, string>(2023, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\6908-8355-8468-2086"),
            new Tuple<int, string>(2023, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\IRPF2023"),
            new Tuple<int, string>(2024, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\1993-5415-4207-7595"),
            new Tuple<int, string>(2024, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\1993-5415-4207-7595"),
            new Tuple<int, string>(2024, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\IRPF2024"),
            new Tuple<int, string>(2025, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\7532-1603-4425-5818"),
            new Tuple<int, string>(2025, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\7532-1603-4425-5818"),
            new Tuple<int, string>(2025, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\IRPF2025"),
        };

        public static string GetInstallationPath(int ano)
        {
            string path = string.Empty;

            // Years up to 2023 all use the 2023 keys, so 2021 looks up 2023; a year with no
            // entries, such as 2026, returns an empty string.
            if (ano <= 2023)
            {
                ano = 2023;
            }
            foreach (var item in regeditPaths)
            {
                if (ano == item.Item1)
                {
                    path = GetKeyRegistry(item.Item2);
                    if (!string.IsNullOrEmpty(path))
                        return path;
                }
            }

            return path;
        }

        private static string GetKeyRegistry(string pathRegistry)
        {
            // Uses the 64-bit view on a 64-bit system, so each listed path is read as written
            // rather than redirected into WOW6432Node.
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, (Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32)))
            {
                using (var subKey = baseKey.OpenSubKey(pathRegistry))
                {
                    if (subKey != null && subKey.GetValue("InstallLocation") != null)
                    {
                        // Drops the last backslash-separated part: "C:\A\B" gives "C:\A", while
                        // "C:\A\B\" with a trailing backslash gives "C:\A\B".
                        var appPath = subKey.GetValue("InstallLocation").ToString().Split('\\');
                        var path = string.Join("\\", appPath.Take(appPath.Length - 1));

                        return path;
                    }
                }
            }
            return string.Empty;
        }
    }
}
