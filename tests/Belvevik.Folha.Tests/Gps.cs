/*
 * Builds a throwaway company layout under the temp folder and fills it with record files for
 * tests. The constructor creates the GPS and TRI folders under proemp and the TemplateBTR folder
 * under win. Each Gravar call writes a field dictionary, derived from the row type's public
 * properties, into TemplateBTR, then passes the rows to the record-file client. Gravar returns the
 * same instance so calls chain. The static Servico resolves an application service from an
 * injector registered the way the folha services are, and Dispose removes the whole tree.
 */
using Belvevik.Folha.Afastamento.Application.Implementations;
using Belvevik.Folha.Afastamento.Application.Interfaces;
using Belvevik.Folha.MedidasProvisorias.Application.Implementations;
using Belvevik.Folha.MedidasProvisorias.Application.Interfaces;
using Belvevik.Folha.MedidasProvisorias.Domain.Implementations.Mp936;
using Belvevik.Folha.MedidasProvisorias.Domain.Implementations.Mp936.Resources;
using Belvevik.Folha.MedidasProvisorias.Domain.Implementations.Mp936.Services;
using Belvevik.Folha.MedidasProvisorias.Domain.Implementations.Mp936.Validations;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936.Resources;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936.Services;
using Belvevik.Folha.MedidasProvisorias.Domain.Interfaces.Mp936.Validations;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.Builder;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.ConcreteBuilder;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.Implementations;
using Belvevik.Folha.MedidasProvisorias.Infra.Data.Interfaces.Repositories;
using Belvevik.Folha.PrevisaoFerias.PosicaoFerias.Infra.CrossCutting;
using SimpleInjector;
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Telvorix.Core.Data.BtrieveClient;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;
using Telvorix.Core.Infra.CrossCutting.IoC;

namespace Belvevik.Folha.Tests
{
    /// <summary>
    /// Pastas de uma empresa (Proemp\GPS, Proemp\TRI) e da BelvevikWin (TemplateBTR) num diretório temporário;
    /// os registros são gravados em arquivos btrieve pelo cliente, com o dicionário tirado das propriedades da linha.
    /// </summary>
    internal sealed class Gps : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own root, so tests running at the same time
        /// never share files.
        /// </summary>
        private readonly string _raiz = Path.Combine(Path.GetTempPath(), "folha-" + Guid.NewGuid().ToString("N"));

        public Gps()
        {
            // Gravar writes the data into proemp\<pasta> and the dictionary into TemplateBTR, so
            // these folders must exist before the first call; creating Template also creates win.
            Directory.CreateDirectory(Path.Combine(Proemp, "GPS"));
            Directory.CreateDirectory(Path.Combine(Proemp, "TRI"));
            Directory.CreateDirectory(Template);
        }

        public string Proemp => Path.Combine(_raiz, "proemp");
        public string BelvevikWin => Path.Combine(_raiz, "win");
        private string Template => Path.Combine(BelvevikWin, "TemplateBTR");

        /// <summary>
        /// Shortcut for the GPS folder, with the first property as the key.
        /// </summary>
        public Gps Gravar<T>(string arquivo, string dicionario, params T[] linhas) where T : class, new() => Gravar("GPS", arquivo, dicionario, linhas);

        public Gps Gravar<T>(string pasta, string arquivo, string dicionario, params T[] linhas) where T : class, new() => Gravar(pasta, arquivo, dicionario, null, linhas);

        public Gps Gravar<T>(string pasta, string arquivo, string dicionario, string chave, params T[] linhas) where T : class, new()
        {
            // Every property becomes a 20-character field, laid out one after another from
            // position 1. For example, a Func04 row with 7 properties gets BufferSize 140,
            // positions 1, 21, ..., 121 and orders 1 to 7.
            var campos = typeof(T).GetProperties();
            var dir = new BtrFile { FileName = dicionario, BufferSize = (short)(campos.Length * 20), PageSize = 4096, NumberKeys = 1 };
            dir.Fields.AddRange(campos.Select((c, i) => new BtrField { Field = c.Name, FieldName = c.Name, Size = 20, Position = (short)(i * 20 + 1), Order = i + 1 }));
            // There is one index, on chave, or on the first property when chave is null.
            // Duplicates are allowed so rows may share a key, and a composite key such as
            // EmpresaCodigo+FuncionarioCodigo+Item is passed as one string.
            dir.Index.Add(new BtrIndex { Order = 1, Field = chave ?? campos[0].Name, Duplicate = true, Modificable = true });
            // The dictionary is written before the client is initialized, because the options
            // below point PathConfig at TemplateBTR and Template at this file name. Writing the
            // same dictionary name again, as for the two GPSVM files, replaces the file.
            using (var stream = File.Create(Path.Combine(Template, dicionario)))
                new XmlSerializer(typeof(BtrFile)).Serialize(stream, dir);

            var options = new BtrOptions { FileName = arquivo, Path = Path.Combine(Proemp, pasta), PathConfig = Template + "/", Template = dicionario };
            // CreateIfNotExists is called before Save. An empty array, as for the calendars,
            // passes no rows to Save.
            BtrManager.Initialize(options, new ContextManager()).CreateIfNotExists().Save(linhas);
            return this;
        }

        /// <summary>
        /// Os serviços da posição de férias registrados como o EContador os registra (045 AddFolhaPosicaoFerias).
        /// </summary>
        public static T Servico<T>() where T : class =>
            CoreInjector.Init(new CoreInjectorOptions { Scope = Lifestyle.Singleton })
                .Register<IInformacaoMedidaProvisoria936, InformacaoMedidaProvisoria936Service>()
                .Register<IInformacaoMedidaProvisoria936AppService, InformacaoMedidaProvisoria936AppService>()
                .Register<IServicesMedidaProvisoria936, ServicesMedidaProvisoria936>()
                .Register<IGpsFunc04Repository, GpsFunc04Repository>()
                .Register<IGpsProOcorrenciasRepository, GpsProOcorrenciasRepository>()
                .Register<IGpsTabocoRepository, GpsTabocoRepository>()
                .Register<IValidationsMedidaProvisoria936, ValidationsMedidaProvisoria936>()
                .Register<IResourcesCalculos, ResourcesCalculos>()
                .Register<IOptionsBuilders, OptionsConcreteBuilder>()
                .AddPosicaoFerias()
                .Register<IAfastamentoAppService, AfastamentoAppService>()
                .GetService<T>();

        public void Dispose()
        {
            // An IOException, such as one from a file still held open, is swallowed so a failed
            // cleanup doesn't fail the test.
            try { Directory.Delete(_raiz, true); } catch (IOException) { }
        }
    }
}
