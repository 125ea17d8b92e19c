using System;
using System.IO;
using Telvorix.Integra.Local.Receiver.Plugin;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Tests
{
    /// <summary>
    /// Loads a plug-in the way the Receiver does (004 MessagePluginExecutorHandler): its own AppDomain on the plug-in
    /// folder with <c>&lt;Plugin&gt;.dll.config</c> as configuration, <c>&lt;Plugin&gt;.Handler</c> created across it.
    /// </summary>
    public sealed class PluginHost : IDisposable
    {
        private readonly AppDomain _domain;
        private readonly ReceiverActionPluginHandler _handler;
        private readonly string _plugin;

        public PluginHost(string pluginDir, string plugin)
        {
            _plugin = plugin;
            var file = new FileInfo(Path.Combine(pluginDir, plugin + ".dll"));
            _domain = AppDomain.CreateDomain(plugin + "_" + Guid.NewGuid(), null, new AppDomainSetup
            {
                ApplicationBase = file.DirectoryName,
                PrivateBinPath = plugin + "_bin",
                DisallowBindingRedirects = false,
                DisallowCodeDownload = true,
                ConfigurationFile = file.FullName + ".config"
            });
            _handler = (ReceiverActionPluginHandler)_domain.CreateInstanceFromAndUnwrap(file.FullName, plugin + ".Handler");
        }

        /// <summary>Copies the plug-in's build output (dll, .dll.config, dependencies) into <paramref name="pluginDir"/>.</summary>
        public static void Deploy(string buildDir, string pluginDir, string plugin)
        {
            Directory.CreateDirectory(pluginDir);
            foreach (var name in new[] { plugin + ".dll", plugin + ".dll.config", "Telvorix.Integra.Local.Receiver.Plugin.dll", "Newtonsoft.Json.dll" })
                if (File.Exists(Path.Combine(buildDir, name)))
                    File.Copy(Path.Combine(buildDir, name), Path.Combine(pluginDir, name), true);
        }

        public ReceiverActionPluginResult Run(byte[] data)
        {
            var metadata = new ReceiverActionPluginPayloadMetadata { Plugin = _plugin, Protocolo = Guid.NewGuid(), Agrupador = "teste" };
            _handler.Initialize(metadata);
            try
            {
                return _handler.Execute(new ReceiverActionPluginPayload(data, metadata));
            }
            finally
            {
                _handler.Finalize(metadata);
            }
        }

        public void Dispose() => AppDomain.Unload(_domain);
    }
}
