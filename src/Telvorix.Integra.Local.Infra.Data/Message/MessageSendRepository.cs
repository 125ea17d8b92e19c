/*
 * Sends a batch of message posts to a server and turns the response into one result per post. Send
 * first runs the machine-info upload step, then reads the machine info, and passes both the
 * payload and that info to Post. Post builds the upload model, compressing data where needed, and
 * sends it with retries. An OK response maps the server's own items, a BadRequest carrying errors
 * fails every post with the same text, and any other outcome throws. All async work is waited on
 * synchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Telvorix.Core.Data.Compression.Contracts;
using Telvorix.Core.Domain.Interfaces.Security;
using Telvorix.Core.Infra.Http;
using Telvorix.Integra.Helper;
using Telvorix.Integra.Helper.ViewModel;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError;
using Telvorix.Integra.Local.Domain.Contracts.CrossCutting.Log;
using Telvorix.Integra.Local.Domain.Contracts.Model.API;
using Telvorix.Integra.Local.Domain.Contracts.Model;
using Telvorix.Integra.Local.Domain.Contracts.Repository;

namespace Telvorix.Integra.Local.Infra.Data.Message
{
    public class MessageSendRepository : IMessageSendRepository
    {
        private readonly IIntegraLogger _logger;
        private readonly IJwtTokenManager _jwtTokenManager;
        private readonly IGZipCompression _gzipCompression;
        private readonly IMachineInfoRepository _machineInfoRepository;

        public MessageSendRepository(IIntegraLogger logger, IJwtTokenManager jwtTokenManager, IGZipCompression gzipCompression, IMachineInfoRepository machineInfoRepository)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _jwtTokenManager = jwtTokenManager ?? throw new ArgumentNullException(nameof(jwtTokenManager));
            _gzipCompression = gzipCompression ?? throw new ArgumentNullException(nameof(gzipCompression));
            _machineInfoRepository = machineInfoRepository ?? throw new ArgumentNullException(nameof(machineInfoRepository));
        }

        public IEnumerable<MessageBatchItemResultModel> Send(MessageSendApiPayloadModel payload)
        {
            if (payload == null)
                throw new ArgumentNullException(nameof(payload));

            // Runs before GetInfo and is blocked on, so the machine info read on the next line
            // comes after this step has finished.
            _machineInfoRepository.UploadIfRequiredAsync(payload.AdmEndpoint, payload.NumeroCol, payload.JwtTokenOptions).GetAwaiter().GetResult();
            var machineInfo = _machineInfoRepository.GetInfo();

            // Posts is enumerated here and again in Post and in the result branches, so it should
            // be a collection that can be enumerated more than once.
            _logger.Info(GetType().Name, $"Enviando {payload.Posts.Count()} mensagem(s) para o servidor...");
            var result = Post(payload, machineInfo);

            #region OK
            // The Select is lazy: the mapping only runs when the caller enumerates the returned
            // sequence.
            if (result.StatusCode == HttpStatusCode.OK)
                return result.GetData().Select(r => new MessageBatchItemResultModel()
                {
                    Protocol = r.Protocolo,
                    Success = r.Success,
                    ErrorMessage = r.ErrorMessage
                });
            #endregion
            #region BAD REQUEST
            else if (result.StatusCode == HttpStatusCode.BadRequest && result.GetErrors().Any())
            {
                // Every post gets the same message, made by joining all error messages with
                // newlines; GetErrors is called again for each post inside the lambda.
                return payload.Posts.Select(p => new MessageBatchItemResultModel()
                {
                    Protocol = p.Protocolo,
                    Success = false,
                    ErrorMessage = string.Join("\n", result.GetErrors().Select(error => error.Message))
                });
            }
            #endregion
            #region ERRO
            else throw new IntegraException($"Falha ao enviar mensagens para o servidor ({result.StatusCode}). (protocolos: {string.Join(",", payload.Posts.Select(p => p.Protocolo))})");
            #endregion
        }

        private SenderResult<IEnumerable<PostItemResultVM>> Post(MessageSendApiPayloadModel payload, MachineInfoModel machineInfo)
        {
            // A post with a null or empty Compressao has its Data gzip-compressed and is labelled
            // "gzip". A post that already names a scheme keeps its Data as given.
            var payloadVM = new PostUploadVM()
            {
                Numerocol = payload.NumeroCol,
                MaquinaGuid = machineInfo.MachineGuid,
                Posts = payload.Posts.Select(m => new PostItemVM()
                {
                    Protocolo = m.Protocolo,
                    OfertaGuid = m.OfertaGuid,
                    SistemaDestinoGuid = m.SistemaDestinoGuid,
                    Propriedades = m.Propriedades,
                    Agrupador = m.Agrupador,
                    Compressao = string.IsNullOrEmpty(m.Compressao) ? "gzip" : m.Compressao,
                    Data = string.IsNullOrEmpty(m.Compressao) ? _gzipCompression.Compress(m.Data, true) : m.Data,
                }).ToArray(),
            };

            // The model is built once, outside the retried delegate, so retries resend the same
            // compressed data without compressing it again.
            return HttpRetryHelper.Execute(() =>
            {
                // The target address is the payload endpoint plus "/upload", so an endpoint "E"
                // becomes "E/upload".
                return Sender.Upload(new SenderOptions($"{payload.Endpoint}/upload", payload.JwtTokenOptions, _jwtTokenManager), payloadVM).GetAwaiter().GetResult();
            });
        }
    }
}
