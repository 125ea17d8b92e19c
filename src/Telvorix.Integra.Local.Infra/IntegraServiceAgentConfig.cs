using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Telvorix.Core.Domain.Models;

namespace Telvorix.Integra.Local.Infra
{
    /// <summary>
    /// Configurações comuns aos serviços do Integra (base dos AppConfig dos programas): CouchDB, autenticação no
    /// servidor de identidade, diretório e número do colaborador Belvevik e pastas de plugins.
    /// </summary>
    public class IntegraServiceAgentConfig
    {
        private const string CouchDbServerDefault = "http://127.0.0.1:5984/";
        private const string InstallationsSubKey = @"SOFTWARE\Telvorix.Integra.Local\Installations";
        private const string BelvevikDirSubKey = @"SOFTWARE\WOW6432Node\Belvevik\DIR_P";

        private static IntegraServiceAgentConfig _instance;

        /// <summary>
        /// A configuração do programa em execução: o AppConfig criado por último (ou uma só com as chaves comuns).
        /// </summary>
        public static IntegraServiceAgentConfig Instance => _instance ?? new IntegraServiceAgentConfig();

        protected IntegraServiceAgentConfig()
        {
            _instance = this;
            JwtTokenOptions = new JwtTokenOptions
            {
                Address = AuthTokenAddress,
                ClientId = ConfigurationManagerHelper.Initialize("ClientId", string.Empty),
                ClientSecret = ClientSecret,
                Scope = ConfigurationManagerHelper.Initialize("Scope", string.Empty),
                GrantType = ConfigurationManagerHelper.Initialize("GrantType", JwtTokenGrantType.ClientCredentials),
                RedirectUri = AuthRedirectAddress
            };
        }

        public string BelvevikDiretorio { get; } = ConfigurationManagerHelper.Initialize("BelvevikDiretorio", string.Empty) is var dir && dir.Length > 0 ? dir : ReadBelvevikDiretorio();

        public string BelvevikNumeroCol { get; } = ConfigurationManagerHelper.Initialize("BelvevikNumeroCol", string.Empty);

        public Uri CouchDbServer { get; } = ConfigurationManagerHelper.Initialize("CouchDbServer", new Uri(CouchDbServerDefault));

        public bool EnableAuthentication { get; } = ConfigurationManagerHelper.Initialize("EnableAuthentication", false);

        public string AuthTokenAddress { get; } = ConfigurationManagerHelper.Initialize("AuthTokenAddress", string.Empty);

        public string AuthRedirectAddress { get; } = ConfigurationManagerHelper.Initialize("AuthRedirectAddress", string.Empty);

        public string ClientSecret { get; } = ConfigurationManagerHelper.Initialize("ClientSecret", string.Empty);

        /// <summary>
        /// Opções do token: um só objeto por programa, pois o refresh token e o redirect são gravados nele.
        /// </summary>
        public JwtTokenOptions JwtTokenOptions { get; }

        /// <summary>
        /// Pastas de plugins: as da chave PluginDir (separadas por ';') e, por instalação registrada em
        /// HKLM\SOFTWARE\Telvorix.Integra.Local\Installations, a pasta dada no valor (quando é uma pasta).
        /// </summary>
        public IEnumerable<string> GetPluginDirectories()
        {
            var directories = ConfigurationManagerHelper.Initialize("PluginDir", string.Empty)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(d => d.Trim())
                .Where(d => d.Length > 0)
                .ToList();

            try
            {
                using (var regBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (var regSubKey = regBase.OpenSubKey(InstallationsSubKey))
                {
                    if (regSubKey != null)
                    {
                        directories.AddRange(regSubKey.GetValueNames()
                            .Select(name => regSubKey.GetValue(name) as string)
                            .Where(value => !string.IsNullOrEmpty(value) && Directory.Exists(value)));
                    }
                }
            }
            catch (Exception e) when (e is System.Security.SecurityException || e is UnauthorizedAccessException || e is IOException)
            {
                IntegraLogger.Instance.Error(nameof(GetPluginDirectories), $"Falha ao abrir sub-chave '{InstallationsSubKey}'.", e);
            }

            return directories.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        private static string ReadBelvevikDiretorio()
        {
            try
            {
                using (var regBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (var regSubKey = regBase.OpenSubKey(BelvevikDirSubKey))
                {
                    return regSubKey == null
                        ? string.Empty
                        : (regSubKey.GetValue("UNC") as string) ?? (regSubKey.GetValue(string.Empty) as string) ?? string.Empty;
                }
            }
            catch (Exception e) when (e is System.Security.SecurityException || e is UnauthorizedAccessException || e is IOException)
            {
                return string.Empty;
            }
        }
    }
}
