/*
 * Takes the path of an executable, reads four appSettings entries from its configuration file,
 * encrypts each one with the key and IV from ParamEncrypt, and writes the hex result back into the
 * same entry. Each read and each write opens the configuration afresh from disk, so every step
 * sees the previous save.
 */
using Belvevik.OnPremises.EContador.Encrypt.Helpers;
using Belvevik.OnPremises.EContador.Encrypt.Resources;
using System;
using System.Configuration;
using System.IO;

namespace Belvevik.OnPremises.EContador.Encrypt
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // Without an existing path, the program prints a message and exits before args[0] is
            // used to open any configuration.
            if (args.Length == 0)
            {
                Console.Write(EncryptResource.MessageExecutavelNaoInformado);
                Environment.Exit(0);
            }
            if (!File.Exists(args[0]))
            {
                Console.Write($"{EncryptResource.MessageExecutavelNaoEncontrado} {args[0]}");
                Environment.Exit(0);
            }
            // A missing or blank setting is read as an empty string, which Criptografar returns
            // unchanged, so the entry ends up present with an empty value; running the tool again
            // encrypts the stored hex text once more.
            AddOrUpdateAppSettings(args[0], EncryptResource.KeyContasTokenClientId, CriptografiaHelper.Criptografar(ParamEncrypt.Chave, ParamEncrypt.Vetor, GetAppSettings(args[0], EncryptResource.KeyContasTokenClientId)));
            AddOrUpdateAppSettings(args[0], EncryptResource.KeyContasTokenClientSecret, CriptografiaHelper.Criptografar(ParamEncrypt.Chave, ParamEncrypt.Vetor, GetAppSettings(args[0], EncryptResource.KeyContasTokenClientSecret)));
            AddOrUpdateAppSettings(args[0], EncryptResource.KeyUserPervasive, CriptografiaHelper.Criptografar(ParamEncrypt.Chave, ParamEncrypt.Vetor, GetAppSettings(args[0], EncryptResource.KeyUserPervasive)));
            AddOrUpdateAppSettings(args[0], EncryptResource.KeyPasswordPervasive, CriptografiaHelper.Criptografar(ParamEncrypt.Chave, ParamEncrypt.Vetor, GetAppSettings(args[0], EncryptResource.KeyPasswordPervasive)));
        }
        private static string GetAppSettings(string file, string key)
        {
            var settings = ConfigurationManager.OpenExeConfiguration(file).AppSettings.Settings;
            return settings[key] == null ? string.Empty : settings[key].Value;
        }
        private static void AddOrUpdateAppSettings(string file, string key, string value)
        {
            var config = ConfigurationManager.OpenExeConfiguration(file);
            var settings = config.AppSettings.Settings;
            if (settings[key] == null)
            {
                settings.Add(key, value);
            }
            else
            {
                settings[key].Value = value;
            }
            // Saves only the modified settings, then refreshes the section so the in-process
            // configuration cache does not keep the old value.
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
        }
    }
}
