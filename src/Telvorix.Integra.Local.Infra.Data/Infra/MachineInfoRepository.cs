/*
 * Builds and caches a description of this machine: its GUID, upload flag, name, registered
 * installation GUIDs and plugin thread count, read mostly from a subkey in the 32-bit view of
 * HKLM. GetInfo rebuilds the cached model under a lock once it is older than the expiry interval,
 * stamping each rebuild with a fresh ETag. Handle uses that ETag to decide when to rebuild its
 * view model. Creating the machine GUID and uploading the machine record are serialized across
 * processes with machine-wide named mutexes, and both recheck the registry after acquiring them.
 * UploadIfRequiredAsync posts the record to the administration endpoint and then records the
 * upload in the registry.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Telvorix.Core.Domain.Models;
using Telvorix.Integra.Local.Application.Contracts.ViewModel;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;
using Telvorix.Core.Infra.Http;
using System.Net.Sockets;
using Telvorix.Core.Infra.Http.Contracts;
using Telvorix.Core.Domain.Interfaces.Security;
using Telvorix.Core.Domain.Interfaces.Queries;
using System.Globalization;

namespace Telvorix.Integra.Local.Infra.Data.Infra
{
    public class MachineInfoRepository : IMachineInfoRepository, IQueryHandler<MachineInfoQueryVM, MachineInfoVM>
    {
        /// <summary>
        /// Cache lifetime in seconds; one minute gives 60.
        /// </summary>
        private readonly int _cacheExpirationInterval = Convert.ToInt32(TimeSpan.FromMinutes(1).TotalSeconds);
        /// <summary>
        /// Resolved against HKLM in the 32-bit registry view by every reader here, so on 64-bit
        /// Windows it lands under the WOW6432Node branch.
        /// </summary>
        private readonly string _registrySubKeyPath = "SOFTWARE\\Telvorix.Integra.Local\\";
        private readonly string _registryIdKey = "machine_guid";
        private readonly string _registryUploadedKey = "machine_uploaded";
        private readonly string _pluginThreadsKey = "plugin_threads";
        /// <summary>
        /// Serializes rebuilds of _machineInfo and _lastCacheUpdateDateTime, so concurrent callers
        /// in this process refresh the cache only once.
        /// </summary>
        private readonly object _machineInfoLock = new object();
        private readonly IAppHttpClient _appHttpClient;
        private readonly IJwtTokenManager _jwtTokenManager;
        private readonly IIntegraLogger _logger;
        private readonly IDateTimeRepository _dateTimeRepository;
        /// <summary>
        /// UTC time of the last rebuild. IsCacheExpired reads it only after _machineInfo is set, so
        /// its initial default never decides anything.
        /// </summary>
        private DateTime _lastCacheUpdateDateTime;
        private MachineInfoModel _machineInfo;
        /// <summary>
        /// Last view model returned by Handle, reused while the model's ETag is unchanged.
        /// </summary>
        private MachineInfoVM _machineInfoVM;

        public MachineInfoRepository(
            IAppHttpClient appHttpClient,
            IJwtTokenManager jwtTokenManager,
            IIntegraLogger logger,
            IDateTimeRepository dateTimeRepository)
        {
            _appHttpClient = appHttpClient ?? throw new ArgumentNullException(nameof(appHttpClient));
            _jwtTokenManager = jwtTokenManager ?? throw new ArgumentNullException(nameof(jwtTokenManager));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _dateTimeRepository = dateTimeRepository ?? throw new ArgumentNullException(nameof(dateTimeRepository));
        }

        /// <summary>
        /// Returns the cached model, rebuilding it when it is absent or expired. The check is
        /// repeated inside the lock so threads that waited while another thread rebuilt do not
        /// rebuild again. An exception from the registry reads propagates and leaves the previous
        /// model in place, because the field is assigned only after the new model is fully built.
        /// </summary>
        public MachineInfoModel GetInfo()
        {
            if (_machineInfo == null || IsCacheExpired())
            {
                lock (_machineInfoLock)
                {
                    if (_machineInfo == null || IsCacheExpired())
                    {
                        // Each rebuild gets a new ETag even if nothing read has changed, which
                        // makes Handle build a new view model once per rebuild.
                        _machineInfo = new MachineInfoModel
                        {
                            ETag = Guid.NewGuid(),
                            MachineGuid = GetMachineGuid(),
                            Uploaded = GetMachineUploadedFlag(),
                            Name = Environment.MachineName,
                            Installations = GetMachineInstallations(),
                            PluginThreads = GetPluginThreads()
                        };

                        // Stamped after the model is built, so the 60 seconds count from the end
                        // of the registry reads.
                        _lastCacheUpdateDateTime = DateTime.UtcNow;
                    }
                }
            }

            return _machineInfo;
        }

        /// <summary>
        /// Answers from GetInfo; the query object itself is not read. A refresh in GetInfo changes
        /// the ETag and triggers a new view model; otherwise the same instance is returned.
        /// </summary>
        public MachineInfoVM Handle(MachineInfoQueryVM query)
        {
            MachineInfoModel machineInfo = GetInfo();
            if (_machineInfoVM == null || machineInfo.ETag != _machineInfoVM.ETag)
            {
                _machineInfoVM = new MachineInfoVM()
                {
                    ETag = machineInfo.ETag,
                    Installations = machineInfo.Installations,
                    MachineGuid = machineInfo.MachineGuid,
                    Name = machineInfo.Name,
                    PluginThreads = machineInfo.PluginThreads,
                    Uploaded = machineInfo.Uploaded
                };
            }

            return _machineInfoVM;
        }

        /// <summary>
        /// The cached Uploaded flag can be up to about a minute old, so it serves only as a quick
        /// check. UploadProccessSafe re-reads the registry before uploading.
        /// </summary>
        public async Task UploadIfRequiredAsync(Uri admEndpoint, string numeroCol, JwtTokenOptions jwtTokenOptions)
        {
            if (!GetInfo().Uploaded)
            {
                await UploadProccessSafe(admEndpoint, numeroCol, jwtTokenOptions).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reads the GUID from the registry, creating one through SetMachineGuidProccessSafe when
        /// the value is missing or empty. The subkey is opened writable because that call may write
        /// to it. A stored value that is not a GUID makes the Guid constructor throw
        /// FormatException.
        /// </summary>
        private Guid GetMachineGuid()
        {
            using (var regBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var subRegKey = regBase.OpenSubKey(_registrySubKeyPath, true))
            {
                string guid = (string)subRegKey.GetValue(_registryIdKey, string.Empty);
                if (string.IsNullOrEmpty(guid))
                {
                    guid = SetMachineGuidProccessSafe(subRegKey);
                }

                return new Guid(guid);
            }
        }

        /// <summary>
        /// Only the exact text "1", after trimming whitespace, counts as uploaded. A missing value
        /// gives false.
        /// </summary>
        private bool GetMachineUploadedFlag()
        {
            using (var regBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var subRegKey = regBase.OpenSubKey(_registrySubKeyPath, true))
            {
                string registryValue = ((string)subRegKey.GetValue(_registryUploadedKey, string.Empty)).Trim();
                return registryValue == "1";
            }
        }

        /// <summary>
        /// Collects installation GUIDs from the values of the Installations subkey, opened
        /// read-only. A missing subkey, or any named value that is not a GUID, aborts with
        /// IntegraException rather than returning a partial list. A subkey with no values gives an
        /// empty list.
        /// </summary>
        private IEnumerable<Guid> GetMachineInstallations()
        {
            var result = new List<Guid>();
            string subRegKey = "SOFTWARE\\Telvorix.Integra.Local\\Installations\\";
            using (var regBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var regSubKey = regBase.OpenSubKey(subRegKey))
            {
                if (regBase == null)
                {
                    throw new IntegraException("GetMachineInstallations: Falha ao abrir chave base LocalMachine (Registry32).");
                }

                if (regSubKey == null)
                {
                    throw new IntegraException($"GetPluginDirectories: Falha ao abrir sub-chave '{subRegKey}'.");
                }

                // Skips the key's unnamed default value.
                foreach (var valueName in regSubKey.GetValueNames().Where((v) => !string.IsNullOrEmpty(v)))
                {
                    string regValue = (string)regSubKey.GetValue(valueName);
                    _logger.Debug(GetType().Name, $"GetMachineInstallations: Chave '{valueName}' encontrada com valor '{regValue}'.");

                    if (Guid.TryParse(regValue, out Guid installationId))
                    {
                        result.Add(installationId);
                    }
                    else
                    {
                        throw new IntegraException($"GetMachineInstallations: Valor inválido encontrado na chave '{valueName}'. Valor encontrado: '{regValue}'.");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A missing value reads as "0". Parsing uses the invariant culture, and text that is not a
        /// whole number from 0 to 255 throws FormatException or OverflowException.
        /// </summary>
        private byte GetPluginThreads()
        {
            using (var regBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var subRegKey = regBase.OpenSubKey(_registrySubKeyPath, true))
            {
                return byte.Parse((string)subRegKey.GetValue(_pluginThreadsKey, "0"), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Uploads at most once per machine. A named mutex in the Global namespace serializes this
        /// across processes and sessions, and WaitOne(-1) waits without timeout. The registry flag
        /// is written only after Upload returns, and Upload throws on a non-success response, so a
        /// failed upload leaves the flag unset and a later call retries. The mutex is released and
        /// disposed in finally whether or not the upload succeeded.
        /// </summary>
        private async Task UploadProccessSafe(Uri admEndpoint, string numeroCol, JwtTokenOptions jwtTokenOptions)
        {
            _logger.Info(GetType().Name, "Iniciando mutex de sincronização para upload de dados da instação...");
            var mutex = new System.Threading.Mutex(false, $"Global\\Telvorix.Integra.Local.{GetType().Name}.UploadProccessSafe");
            try
            {
                _logger.Info(GetType().Name, "Aguardando mutex para escrever fazer upload de dados da máquina...");
                mutex.WaitOne(-1);

                _logger.Info(GetType().Name, "Verificando se outro processo já fez o upload de dados da máquina...");
                MachineInfoModel machineInfo = GetInfo();
                // The model may come from the cache, so its flag is overwritten with the current
                // registry value before deciding.
                machineInfo.Uploaded = GetMachineUploadedFlag(); // Verifica o valor atualizado do registro para garantir que outro processo não tenha feito o upload enquanto aguardava o mutex.
                if (!machineInfo.Uploaded)
                {
                    // Blocks until Upload completes, so the registry write below follows a
                    // successful post.
                    Upload(admEndpoint, numeroCol, jwtTokenOptions, machineInfo).GetAwaiter().GetResult();
                    using (var regBase = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
                    using (var subRegKey = regBase.OpenSubKey(_registrySubKeyPath, true))
                    {
                        subRegKey.SetValue(_registryUploadedKey, "1");
                    }

                    // Atualiza o valor em memória para que o flag seja gravado no cache corretamente.
                    machineInfo.Uploaded = true;
                }
                else
                {
                    _logger.Info(GetType().Name, "Pulando upload de dados de instação pois o mesmo foi executado por outro serviço.");
                }
            }
            catch (Exception e)
            {
                _logger.Error(GetType().Name, "Falha ao fazer o upload de dados da máquina.", e);
                throw;
            }
            finally
            {
                mutex.ReleaseMutex();
                mutex.Dispose();
            }
        }

        /// <summary>
        /// Posts the machine record as JSON to "/Maquina" appended to the text of admEndpoint. An
        /// endpoint ending in "/api" targets ".../api/Maquina", while one already ending in a slash
        /// produces a doubled slash.
        /// </summary>
        private async Task Upload(Uri admEndpoint, string numeroCol, JwtTokenOptions jwtTokenOptions, MachineInfoModel info)
        {
            string accessToken = await _jwtTokenManager
                .GetToken(jwtTokenOptions)
                .ConfigureAwait(false);

            // disponibilidadeAPartirDe is set to seven days before the date from
            // IDateTimeRepository.GetToday. ativo and exibeNoMonitoramento are always sent as
            // true.
            var body = JsonConvert.SerializeObject(new
            {
                id = info.MachineGuid,
                numeroCol,
                nome = info.Name,
                ativo = true,
                disponibilidadeAPartirDe = _dateTimeRepository.GetToday().AddDays(-7),
                exibeNoMonitoramento = true,
                instalacoes = info.Installations
            });

            var endpoint = new Uri($"{admEndpoint}/Maquina");
            // The lambda builds a new request and content on each call, because an
            // HttpRequestMessage cannot be sent twice if Execute invokes it more than once.
            // EnsureSuccessStatusCode applies to the response Execute returns.
            HttpRetryHelper.Execute(() =>
            {
                using (var req = new HttpRequestMessage(HttpMethod.Post, endpoint))
                using (HttpContent httpContent = new StringContent(body, Encoding.UTF8, "application/json"))
                {
                    req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                    req.Content = httpContent;
                    return _appHttpClient.Instance.SendAsync(req).GetAwaiter().GetResult();
                }
            }).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Called from GetMachineGuid with the writable subkey when no GUID was found. The value is
        /// re-read under a Global named mutex, so when several processes start at once only the
        /// first writes a new GUID and the rest return that one. The mutex is released in finally,
        /// including when the read or the write throws.
        /// </summary>
        private string SetMachineGuidProccessSafe(RegistryKey regSubKey)
        {
            _logger.Info(GetType().Name, "Iniciando mutex de sincronização para gravação do GUID de máquina...");
            var mutex = new System.Threading.Mutex(false, $"Global\\Telvorix.Integra.Local.{GetType().Name}.SetMachineGuidProccessSafe");
            try
            {
                _logger.Info(GetType().Name, "Aguardando mutex para escrever GUID de máquina...");
                mutex.WaitOne(-1);

                _logger.Info(GetType().Name, "Verificando se outro processo já gravou o GUID de máquina...");
                string newGuid = (string)regSubKey.GetValue(_registryIdKey);
                if (string.IsNullOrEmpty(newGuid))
                {
                    newGuid = Guid.NewGuid().ToString();
                    _logger.Info(GetType().Name, $"Gravando do GUID de máquina (${newGuid})...");
                    regSubKey.SetValue(_registryIdKey, newGuid);
                }
                else
                {
                    _logger.Info(GetType().Name, $"Utilizando GUID de máquina existente ({newGuid}).");
                }

                return newGuid;
            }
            catch (Exception e)
            {
                _logger.Error(GetType().Name, $"Falha ao gravar valor da chave de registro {regSubKey.Name}.", e);
                throw;
            }
            finally
            {
                mutex.ReleaseMutex();
                mutex.Dispose();
            }
        }

        /// <summary>
        /// True once more than 60 seconds have passed since the last rebuild: at exactly 60 seconds
        /// the cache is still valid, at 61 it has expired.
        /// </summary>
        private bool IsCacheExpired()
        {
            return DateTime.UtcNow.Subtract(_lastCacheUpdateDateTime).TotalSeconds > _cacheExpirationInterval;
        }
    }
}
