using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;

namespace Telvorix.Integra.Local.Infra.Data.Message
{
    /// <summary>
    /// Each instance is stored as one UTF-8 JSON file named message_temp_{guid}.json in the
    /// wkb-integra-local folder under CommonApplicationData, so it survives process restarts.
    /// </summary>
    public class MessageTempRepository : IMessageTempRepository
    {
        /// <summary>
        /// Prefixo dos arquivos gerados pelo <see cref="MessageTempRepository.Create"/>
        /// </summary>
        private const string FileNamePrefix = "message_temp_";
        private readonly IIntegraLogger _logger;
        /// <summary>
        /// The pattern accepts only the prefix followed by a hyphenated 36-character Guid and
        /// ".json" at the end of the path. Other files that still match the "message_temp_*.json"
        /// search pattern are ignored. The [\\/] alternative covers the literal backslash that
        /// GetTempFileName uses.
        /// </summary>
        private readonly Regex _idRegex = new Regex(@"[\\/]message_temp_(?<token>[0-9a-fA-F]{8}\-[0-9a-fA-F]{4}\-[0-9a-fA-F]{4}\-[0-9a-fA-F]{4}\-[0-9a-fA-F]{12})\.json$");

        public MessageTempRepository(IIntegraLogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Cria um arquivo temporário (para ficar persistido em disco em múltiplas execuções) do que é considerado o
        /// RESULTADO do processamento da mensagem atual (<paramref name="model"/>).
        /// </summary>
        /// <param name="model">O model para conter os dados do resultado do processamento da mensagem atual.</param>
        /// <returns>O <see cref="Guid"/> para identificar o arquivo de forma única.</returns>
        public Guid CreateForResult(MessageTempResultModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            var content = JsonConvert.SerializeObject(model);
            // Create logs and swallows write failures, so the Id returned here may have no file
            // behind it.
            Create(model.Id, content, $@"resultado da mensagem {model.MessageId}");

            return model.Id;
        }

        /// <summary>
        /// Cria um arquivo temporário (para ficar persistido em disco em múltiplas execuções) do que pode conter vários
        /// identificadores de mensagens a serem processadas por um mesmo plugin de recebimento.
        /// </summary>
        /// <remarks>
        /// O processamento de várias mensagens 'action' de uma vez foi inventada para aumentar o desempenho dos
        /// processamentos dos plugins de envio, por isso optou-se por um arquivo temporário em vez de ficar na thread,
        /// pois com vários <see cref="IMessageReceiver"/>s em paralelo pode-se estourar a RAM.
        /// </remarks>
        /// <param name="model">O model para conter os dados de um <em>processamento em batch/em lote de mensagens</em>.</param>
        /// <returns>O <see cref="Guid"/> para identificar o arquivo de forma única.</returns>
        public Guid CreateForBatchIds(MessageTempBatchModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            var content = JsonConvert.SerializeObject(model);
            Create(model.Id, content, "batch de processamento");

            return model.Id;
        }

        /// <summary>
        /// Apaga o arquivo temporário de token <paramref name="token"/>.
        /// </summary>
        /// <param name="token">O identificador único do arquivo temporário a ser apagado.</param>
        public void Delete(Guid token)
        {
            // Guid.Empty stands for "no file", so nothing is touched on disk.
            if (token == Guid.Empty)
            {
                return;
            }

            var path = GetTempFileName(token);
            try
            {
                _logger.Debug(GetType().Name, $"Apagando arquivo temporário de batch '{path}'...");
                // File.Delete does not throw for a missing file, and any other failure is only
                // logged, so callers never see a delete error.
                File.Delete(path);
            }
            catch (Exception e)
            {
                _logger.Error(GetType().Name, $"Falha ao apagar arquivo temporário de batch '{path}'.", e);
            }
        }

        /// <summary>
        /// Atualiza o arquivo temporário com o mesmo <see cref="Guid"/> que já exista em disco
        /// para conter os dados diferentes de <paramref name="model"/>.
        /// </summary>
        /// <remarks>
        /// O processamento de várias mensagens 'action' de uma vez foi inventada para aumentar o desempenho dos
        /// processamentos dos plugins de envio, por isso optou-se por um arquivo temporário em vez de ficar na thread,
        /// pois com vários <see cref="IMessageReceiver"/>s em paralelo pode-se estourar a RAM.
        /// </remarks>
        /// <param name="model">O model para conter os dados de um <em>processamento em batch/em lote de mensagens</em>.</param>
        public void Update(MessageTempBaseModel model)
        {
            if (model == null)
            {
                return;
            }

            var token = model.Id;
            var content = JsonConvert.SerializeObject(model);
            var path = GetTempFileName(token);

            try
            {
                _logger.Debug(GetType().Name, $"Atualizando o arquivo temporário '{path}' (batch de processamento)...");

                // Update never creates a file. If the file was already deleted, the new content is
                // silently dropped.
                if (File.Exists(path))
                {
                    File.WriteAllText(path, content, Encoding.UTF8);
                    _logger.Debug(GetType().Name, $"Arquivo temporário '{path}' atualizado com sucesso (batch de processamento).");
                }
            }
            catch (Exception e)
            {
                _logger.Error(GetType().Name, $"Falha ao atualizar arquivo temporário '{path}' (batch de processamento)...", e);
            }
        }

        /// <summary>
        /// Informa todos os identificadores temporários que estão com <paramref name="age"/> ou mais de idade
        /// </summary>
        /// <remarks>
        /// <paramref name="age"/> SEMPRE deve ser ABSOLUTO
        /// </remarks>
        /// <param name="age">A idade dos identificadores temporários a 'pescar'. Sempre ABSOLUTO.</param>
        /// <returns>Uma coleção com os identificadores temporários.</returns>
        public IEnumerable<Guid> GetIdsWithAge(TimeSpan age)
        {
            // A negative age would move the cutoff into the future and select files that are still
            // fresh. For example, with age = 1h, a file created at 10:00 is returned only after
            // 11:00. Both sides use local time.
            return GetIdByCondition(f => File.GetCreationTime(f).Add(age) < DateTime.Now);
        }

        /// <summary>
        /// Informa todos os identificadores temporários que são da sessão anterior.
        /// </summary>
        /// <returns>Uma coleção com os identificadores temporários.</returns>
        public IEnumerable<Guid> GetIdsPreviousSession()
        {
            // The && short-circuits, so the session check reads the file only when RetryCount
            // passes. Each check reads and parses the file on its own. Invalid JSON in any
            // matching file makes the whole call throw.
            return GetIdByCondition(f => IsRetryCountValid(f) && IsPreviousSession(f));
        }

        /// <summary>
        /// Obtém o conteúdo do arquivo temporário do token <paramref name="token"/>.
        /// </summary>
        /// <param name="token">O identificador único do arquivo temporário a ser lido.</param>
        /// <returns>O conteúdo do arquivo temporário</returns>
        public MessageTempBaseModel GetContent(Guid token)
        {
            // Unlike Delete and Update, a missing or unreadable file throws here instead of being
            // logged.
            var path = GetTempFileName(token);
            var content = File.ReadAllText(path, Encoding.UTF8);
            var jsonObject = JObject.Parse(content);
            // The type is detected from the raw JObject first, because the base model alone cannot
            // tell which derived type to deserialize.
            if (jsonObject.TryGetValue("ContentType", out var contentType))
            {
                var value = contentType.Value<string>();
                
                if (value == MessageTempResultModel.ContentTypeValue)
                {
                    return JsonConvert.DeserializeObject<MessageTempResultModel>(content);
                }
                if (value == MessageTempBatchModel.ContentTypeValue)
                {
                    return JsonConvert.DeserializeObject<MessageTempBatchModel>(content);
                }

                throw new IntegraException($"Tipo '{value}' não reconhecido.");
            }

            throw new IntegraException("Propriedade 'ContentType' não encontrada.");
        }

        #region Métodos estáticos

        /// <summary>
        /// Obtém o caminho do arquivo temporário de token <paramref name="token"/>.
        /// </summary>
        /// <param name="token">O identificador único do arquivo temporário.</param>
        /// <returns>O nome do arquivo qualificado (com caminho).</returns>
        private static string GetTempFileName(Guid token) 
            => $@"{GetDirectory()}\{FileNamePrefix}{token}.json";

        private static string GetDirectory() => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\wkb-integra-local";

        #endregion

        private void Create(Guid token, string content, string trace)
        {
            var path = GetTempFileName(token);
            try
            {
                _logger.Debug(GetType().Name, $"Criando arquivo temporário '{path}' ({trace})...");

                // CreateDirectory does nothing when the folder already exists. It is required
                // before the first write on a new machine.
                Directory.CreateDirectory(GetDirectory());
                // An existing file with the same Guid is overwritten.
                File.WriteAllText(path, content, Encoding.UTF8);
            }
            catch (Exception e)
            {
                _logger.Error(GetType().Name, $"Falha ao gravar arquivo temporário '{path}' ({trace})...", e);
            }
        }

        private IEnumerable<Guid> GetIdByCondition(Func<string, bool> isValidCondition)
        {
            // Before the first Create the folder does not exist. Returning an empty list avoids
            // DirectoryNotFoundException from GetFiles.
            if (!Directory.Exists(GetDirectory()))
            {
                return new List<Guid>();
            }

            // ToList runs the regex and the condition once, now, rather than each time the caller
            // enumerates.
            return Directory.GetFiles(GetDirectory(), $"{FileNamePrefix}*.json")
                .Where(f => _idRegex.Match(f).Success && isValidCondition(f))
                .Select(f => new Guid(_idRegex.Match(f).Groups["token"].Value))
                .ToList();
        }

        private bool IsRetryCountValid(string filePath)
        {
            var content = File.ReadAllText(filePath);
            var jsonObject = JsonConvert.DeserializeObject<JObject>(content);
            if (jsonObject.TryGetValue("RetryCount", out var retryCount))
            {
                // Only a JSON integer from 0 to 3 (or below) qualifies. A missing value, a string
                // like "2", a float, or 4 and above excludes the file.
                if (retryCount.Type is JTokenType.Integer
                    && retryCount.ToObject<int>() <= 3)
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsPreviousSession(string filePath)
        {
            var content = File.ReadAllText(filePath);
            var jsonObject = JsonConvert.DeserializeObject<JObject>(content);
            if (jsonObject.TryGetValue("GuidCurrentSession", out var guidCurrentSession))
            {
                // A file without GuidCurrentSession is never treated as belonging to a previous
                // session.
                return !GuidInitializationGenerator.IsCurrentSession(guidCurrentSession.ToObject<Guid>());
            }
            return false;
        }
    }
}
